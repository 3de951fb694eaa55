/*
 * Checks an uploaded OFX bank statement against the bank account chosen on the page, shows its
 * transactions in a grid and, on request, stores them and reconciles them with the account's
 * recorded movements. Both toolbar buttons run the same checks in ProcessarArquivoExtratoOfx;
 * reading stops once the grid is filled, while reconciling passes the same parsed document on to
 * EfetuarConciliacaoViaDocumentoOfx. Each failed check throws an Exception whose message the click
 * handlers catch and show to the user. The parsed document is a local value, so each click reads
 * the posted file again. A separate paged grid lists the stored OFX transactions as history.
 */
using Veltatec.Ofx;
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Relatorio;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Operacoes.Financeiro.ContaBancaria
{
    public partial class FrmConciliacaoViaOfx : Gui.Web.Pages.WPGenerica
    {
        #region Methods

        /// <summary>
        /// Runs after the base PreInit and before Page_Load, so this grid setting is applied before
        /// ConfigureControls prepares the grids.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // There is no postback check, so this runs on every request. The toolbar buttons
                // are created in code, and rebuilding them and reattaching their DirectClick
                // handlers on each request is what lets their clicks reach this page.
                this.ConfigureControls();
            }
            catch (Exception ex)
            {
                // A setup failure is shown as an application error message and does not end the
                // request with an exception.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void ConfigureControls()
        {
            // This empty instance only serves as the target of the lookup's column and pre-filter
            // lambdas; it holds no data.
            FinanceiroContaBancariaVO contaBancariaEntity = new FinanceiroContaBancariaVO();

            // Campo txtContaBancaria
            txtContaBancaria.SetDataColumn(() => contaBancariaEntity);
            txtContaBancaria.DefaultTextControl = txtContaBancariaDescricao;
            txtContaBancaria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";
            // The lookup only offers active accounts that belong to the company of the logged-in
            // user.
            txtContaBancaria.AddPreFilter(() => contaBancariaEntity.Ativo, true);
            txtContaBancaria.AddPreFilter(() => contaBancariaEntity.Empresa.Id, PageUtils.GetEmpresaLogada(this).Id);
            // Both shared handlers open the account search, one from the trigger button and one
            // from a special key.
            txtContaBancaria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtContaBancaria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Botão para ler o arquivo OFX
            var btnLerArquivo = new PButton();
            btnLerArquivo.Text = "Ler Arquivo OFX";
            btnLerArquivo.IconCls = "css-class-icon-print-relatorio";
            btnLerArquivo.StyleSpec = "margin-top:7px;";
            btnLerArquivo.DirectClick += BtnLerExtrato_Click;

            this.toolbarConciliacao.Items.Add(btnLerArquivo);

            // Botão para Executar a conciliação
            var btnEfetuarConciliacao = new PButton();
            btnEfetuarConciliacao.Text = "Efetuar Conciliação";
            btnEfetuarConciliacao.IconCls = "css-class-icon-GreenCheck";
            btnEfetuarConciliacao.StyleSpec = "margin-top:7px;";
            btnEfetuarConciliacao.DirectClick += BtnEfetuarConciliacao_Click;

            this.toolbarConciliacao.Items.Add(btnEfetuarConciliacao);

            // Grid do arquivo OFX
            this.gridArquivoExtratoOfx.PrepareGrid += GridArquivoExtratoOfx_PrepareGrid;
            // The PrepareGrid handler is attached before this call, so it is already in place when
            // the grid is prepared here.
            this.gridArquivoExtratoOfx.PrepareDataControls();
            this.gridArquivoExtratoOfx.OnPrepareGridFilters();

            // Consulta Conciliação
            this.consultaConciliacoes.PrepareGrid += this.ConsultaConciliacoesPrepareConsulta;
            // The history grid only gets its handlers here. Its columns and filters are built when
            // those events fire.
            this.consultaConciliacoes.PrepareGridFilters += this.ConsultaConciliacoesPrepareConsultaFilters; 
        }

        private void BtnLerExtrato_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // This is the read-only path: it runs the checks and fills the grid but writes
                // nothing.
                this.ProcessarArquivoExtratoOfx();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void BtnEfetuarConciliacao_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Passing false repeats every check and the grid load, then reconciles. The
                // success message appears only if none of these steps threw.
                this.ProcessarArquivoExtratoOfx(false);

                ControlUtils.ShowMessageBox("Conciliação efetuada com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Checks run in a fixed order: a selected account, its agency and account numbers and
        /// bank, the uploaded file, the parsed content, and then the bank, agency and account
        /// match. The first check that fails throws, and nothing after it runs.
        /// </summary>
        private void ProcessarArquivoExtratoOfx(bool apenasLer = true)
        {
            FinanceiroContaBancariaVO contaBancaria = txtContaBancaria.GetEntity<FinanceiroContaBancariaVO>();

            if (contaBancaria == null)
            {
                throw new Exception("Selecione uma conta bancária.");
            }

            int numeroAgenciaContaBancariaSelecionada;
            // Parsing to int makes leading zeros irrelevant, so "0123" and "123" both give 123.
            // Empty text, or a number beyond the int range, fails the parse and is reported as
            // invalid.
            if (!int.TryParse(contaBancaria.Agencia.OnlyNumber(), out numeroAgenciaContaBancariaSelecionada))
            {
                throw new Exception("Número de agência '" + contaBancaria.Agencia + "' inválida da conta bancária selecionada.");
            }

            int numeroContaContaBancariaSelecionada;
            if (!int.TryParse(contaBancaria.NumeroConta.OnlyNumber(), out numeroContaContaBancariaSelecionada))
            {
                throw new Exception("Número de conta '" + contaBancaria.NumeroConta + "' inválida da conta bancária selecionada.");
            }

            if (contaBancaria.Banco == null)
            {
                throw new Exception("Código de banco inválido da conta bancária selecionada.");
            }

            // A missing upload and an empty file name are treated the same way; an empty file gets
            // its own message below.
            if (this.fileUploadExtratoOfx.PostedFile == null || string.IsNullOrEmpty(this.fileUploadExtratoOfx.PostedFile.FileName))
            {
                throw new Exception("Selecione um arquivo de extrato OFX.");
            }

            if (this.fileUploadExtratoOfx.PostedFile.ContentLength == 0)
            {
                throw new Exception("Selecione um arquivo de extrato OFX válido.");
            }

            // The statement is parsed directly from the upload stream; a null result is rejected
            // as an invalid file.
            OfxDocument document = OfxParserHelper.ParserFromStream(this.fileUploadExtratoOfx.PostedFile.InputStream);

            if (document == null)
            {
                throw new Exception("Selecione um arquivo de extrato OFX válido.");
            }

            Account contaBancariaNoExtrato = document.Account;
            if (contaBancariaNoExtrato == null)
            {
                throw new Exception("Arquivo de extrato OFX não contém dados de conta bancária.");
            }

            if (string.IsNullOrEmpty(contaBancariaNoExtrato.AccountId))
            {
                throw new Exception("Arquivo de extrato OFX não contém número de conta bancária válida.");
            }

            if (contaBancariaNoExtrato.BankId == null)
            {
                throw new Exception("Arquivo de extrato OFX não contém código de banco.");
            }

            double codigoBancoNoExtrato;
            // The bank id is compared as a number, so zero-padded codes still match. For example,
            // "0341" parses to 341 and equals a bank Id of 341.
            if (!double.TryParse(contaBancariaNoExtrato.BankId, out codigoBancoNoExtrato))
            {
                throw new Exception("Arquivo de extrato OFX não contém código '" + contaBancariaNoExtrato.BankId + "' de banco válido.");
            }

            if (codigoBancoNoExtrato != contaBancaria.Banco?.Id)
            {
                throw new Exception("Código do banco '" + contaBancariaNoExtrato.BankId + "' informado no arquivo de extrato OFX não pertence à conta bancária selecionada.");
            }

            string numeroAgenciaContaBancariaExtrato;
            string numeroContaContaBancariaExtrato;
            // When the statement has a BranchId, the agency and the account come from two separate
            // fields.
            if (!string.IsNullOrEmpty(contaBancariaNoExtrato.BranchId))
            {
                numeroAgenciaContaBancariaExtrato = contaBancariaNoExtrato.BranchId.OnlyNumber();
                numeroContaContaBancariaExtrato = contaBancariaNoExtrato.AccountId.OnlyNumber();
            }
            else
            {
                // Without a BranchId, AccountId is taken to hold the agency and the account
                // together. The selected account's numbers are searched for inside it and cut out
                // at their own length. For example, AccountId "123445678" with agency 1234 and
                // account 45678 yields "1234" at index 0 and "45678" at index 4.
                string numeroAgenciaConta = contaBancariaNoExtrato.AccountId.OnlyNumber();
                // These strings come from the parsed ints, so leading zeros are gone and the
                // search looks for "123" rather than "0123".
                string numeroAgenciaBanco = Convert.ToString(numeroAgenciaContaBancariaSelecionada);
                string numeroContaBanco = Convert.ToString(numeroContaContaBancariaSelecionada);

                numeroAgenciaContaBancariaExtrato = numeroAgenciaConta.Substring(numeroAgenciaConta.IndexOf(numeroAgenciaBanco), numeroAgenciaBanco.Length);
                numeroContaContaBancariaExtrato = numeroAgenciaConta.Substring(numeroAgenciaConta.IndexOf(numeroContaBanco), numeroContaBanco.Length);
            }

            // Both sides are compared as ints, so a zero-padded value in the file matches the
            // stored number.
            if (numeroAgenciaContaBancariaSelecionada != Convert.ToInt32(numeroAgenciaContaBancariaExtrato))
            {
                throw new Exception("Número da agência '" + numeroAgenciaContaBancariaExtrato + "' informado no arquivo de extrato OFX não pertence à conta bancária selecionada.");
            }

            if (numeroContaContaBancariaSelecionada != Convert.ToInt32(numeroContaContaBancariaExtrato))
            {
                throw new Exception("Número da conta '" + numeroContaContaBancariaExtrato + "' informado no arquivo de extrato OFX não é pertence à conta bancária selecionada.");
            }

            // The grid is filled only after every check passes. A rejected file throws before this
            // point, so the rows from an earlier read stay on screen.
            this.CarregarGridArquivoExtratoOfx(document);

            // Efetua a conciliação
            if (!apenasLer)
            {
                this.EfetuarConciliacaoViaDocumentoOfx(document, contaBancaria);
            }
        }

        private void CarregarGridArquivoExtratoOfx(OfxDocument document)
        {
            // The grid is cleared first, so a second read replaces the rows instead of adding to
            // them.
            this.gridArquivoExtratoOfx.ClearData();

            // Verifica selecionando as transações por dias da data de inicio e data final
            List<Transaction> transactions;
            if (document.StatementStart != document.StatementEnd)
            {
                transactions = document.Transactions
                    .GroupBy(t => t.Date)
                    .FirstOrDefault().ToList();
            }
            else
            {
                transactions = document.Transactions;
            }            

            Dictionary<string, Dictionary<string, object>> dictionary = new Dictionary<string, Dictionary<string, object>>();
            string codigoRegistro;
            foreach (Transaction transaction in transactions)
            {
                // For display, the code falls back to TransactionId when there is no reference
                // number. GravarTransacaoOfx stores ReferenceNumber as it is, without this
                // fallback.
                codigoRegistro = string.IsNullOrEmpty(transaction.ReferenceNumber) ? transaction.TransactionId : transaction.ReferenceNumber;

                // These keys must match the DataIndex values set in
                // GridArquivoExtratoOfx_PrepareGrid for the columns to find their values. Date,
                // amount and type are rendered to display text here, before they reach the grid.
                Dictionary<string, object> registro = new Dictionary<string, object>
                {
                    { "ReferenceNumber", codigoRegistro},
                    { "Date", new DateRenderer().Renderize(transaction.Date)},
                    { "Amount", new DoubleRenderer().Renderize(transaction.Amount)},
                    { "TransType", new EnumRenderer().Renderize(transaction.TransType)},
                    { "Memo", transaction.Memo}
                };

                // The row key is the position in the list, so transactions sharing a reference (or
                // id, when the reference is empty) are all shown.
                dictionary.Add(Convert.ToString(dictionary.Count), registro);
            }

            // The dictionary is handed to the grid in insertion order, which follows the order of
            // the transaction list.
            UcGridPanel.AddRangeGrid(this.gridArquivoExtratoOfx, dictionary);
        }

        /// <summary>
        /// Stores every statement transaction and tries to match each one to a recorded movement on
        /// the same day with the same amount. A match is looked for first by a previously stored
        /// OFX reference, then by the first movement that has no reference and is not yet
        /// reconciled. Transactions with no candidate are stored but left unmatched.
        /// </summary>
        private void EfetuarConciliacaoViaDocumentoOfx(OfxDocument document, FinanceiroContaBancariaVO contaBancaria)
        {
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

            DateTime dataInicial = document.StatementStart;
            DateTime dataFinal = document.StatementEnd;
            // A single timestamp is shared by every stored transaction and every reconciliation in
            // this run.
            DateTime dataHora = DateTime.Now;

            // Monta dicionário contendo as transações por data
            Dictionary<DateTime, List<Transaction>> transactionsPorDia = document.Transactions
                .GroupBy(t => t.Date)
                .ToDictionary(g => g.Key, g => g.ToList());

            // The manager serves only the movement query below; all writes go through the static
            // ContaBancariaBusiness calls.
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                // Busca as movimentações do período que possuem operação de recebimento
                var contaBancariaMovimentacaoEspecieVO = new ContaBancariaMovimentacaoEspecieVO();
                // Movements are loaded once for the whole statement period, with only the listed
                // columns. They are limited to this company and account, to dates inside the
                // inclusive start–end range, and to movements that have a receiving operation.
                // Matching per day then filters this list in memory.
                var contaBancariaMovimentacaoEspecieList = entityManager.GetAllArray<ContaBancariaMovimentacaoEspecieVO>(contaBancariaMovimentacaoEspecieVO, ExpressionList.New(
                              () => contaBancariaMovimentacaoEspecieVO.Id,
                              () => contaBancariaMovimentacaoEspecieVO.Credito,
                              () => contaBancariaMovimentacaoEspecieVO.Debito,
                              () => contaBancariaMovimentacaoEspecieVO.Data,
                              () => contaBancariaMovimentacaoEspecieVO.NumeroReferenciaOfx,
                              () => contaBancariaMovimentacaoEspecieVO.IsConciliado
                               ), DetachedCriteria.New(
                              () => contaBancariaMovimentacaoEspecieVO.Empresa.Id == empresa.Id,
                              () => contaBancariaMovimentacaoEspecieVO.ContaBancaria.Id == contaBancaria.Id,
                              () => contaBancariaMovimentacaoEspecieVO.Data >= dataInicial,
                              () => contaBancariaMovimentacaoEspecieVO.Data <= dataFinal,
                              () => contaBancariaMovimentacaoEspecieVO.OperacaoRecebimento.Id != null));


                //Inicio da conciliação, vai em cada data da transação
                foreach (KeyValuePair<DateTime, List<Transaction>> pair in transactionsPorDia)
                {
                    // Cada valor em uma determinada data possui uma posição no extrato
                    Dictionary<decimal, List<Transaction>> transactionsPorValorDia = pair.Value
                        .GroupBy(t => t.Amount)
                        .ToDictionary(g => g.Key, g => g.ToList());

                    // Two transactions of -150.00 on the same day form one group here and share
                    // one candidate list: the movements with Debito 150.00 on that day.
                    foreach (KeyValuePair<decimal, List<Transaction>> pairValue in transactionsPorValorDia)
                    {
                        // Buscar todas as movimentações que contanham a mesma data e valor
                        IList<ContaBancariaMovimentacaoEspecieVO> movimentacoesPorDataValor = this.GetMovimentacoesPorDataValorDocumento(contaBancariaMovimentacaoEspecieList, pair.Key, pairValue.Key);

                        foreach (Transaction transaction in pairValue.Value)
                        {
                            // Every transaction is stored before matching. This includes those
                            // with a zero amount or no candidate movement.
                            this.GravarTransacaoOfx(empresa, contaBancaria, transaction, dataHora);

                            if (movimentacoesPorDataValor.Count == 0)
                            {
                                // Caso não tiver não é preciso continuar processando
                                continue;
                            }

                            // An empty reference never matches here, so such transactions always
                            // go to the search for an unreconciled movement.
                            bool MyFunc(ContaBancariaMovimentacaoEspecieVO m)
                            {
                                return !string.IsNullOrEmpty(transaction.ReferenceNumber) && m.NumeroReferenciaOfx == transaction.ReferenceNumber;
                            }

                            // Busca a movimentação caso ela ja tenha sido cadastrada antes
                            ContaBancariaMovimentacaoEspecieVO movimentacao = movimentacoesPorDataValor.FirstOrDefault(MyFunc);

                            if (movimentacao == null)
                            {
                                // The fallback picks the first movement that has no stored OFX
                                // reference and is not yet reconciled.
                                bool MyFunc2(ContaBancariaMovimentacaoEspecieVO m)
                                {
                                    return string.IsNullOrEmpty(m.NumeroReferenciaOfx) && !m.IsConciliado;
                                }

                                // Caso não tenha cadastrada antes irá buscar uma movimentação com os mesmos dados
                                movimentacao = movimentacoesPorDataValor.FirstOrDefault(MyFunc2);

                                // Caso não tenha, então continue
                                if (movimentacao == null)
                                {
                                    continue;
                                }
                            }
                            // The reconciliation receives the transaction's date, the run
                            // timestamp and its reference number.
                            this.EfetuarConciliacao(movimentacao, transaction, dataHora);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Positive amounts are matched against Credito and negative ones against Debito, with both
        /// compared to the absolute value. A zero amount returns an empty array, so such a
        /// transaction is stored but never reconciled.
        /// </summary>
        private IList<ContaBancariaMovimentacaoEspecieVO> GetMovimentacoesPorDataValorDocumento(IList<ContaBancariaMovimentacaoEspecieVO> contaBancariaMovimentacaoEspecieList, DateTime data, decimal valor)
        {
            if (valor == 0)
            {
                return new ContaBancariaMovimentacaoEspecieVO[0];
            }

            if (valor > 0)
            {
                bool MyFunc(ContaBancariaMovimentacaoEspecieVO m)
                {
                    // Only the calendar day is compared, so the times on the movement and on the
                    // statement date are ignored.
                    return m.Credito == valor && m.Data.Date == data.Date;
                }

                return contaBancariaMovimentacaoEspecieList.Where(MyFunc).ToList();
            }
            else
            {
                // Debits are recorded as positive values, so the amount's sign is flipped: -150.00
                // becomes 150.00 and matches a Debito of 150.00.
                valor = -1 * valor;

                bool MyFunc(ContaBancariaMovimentacaoEspecieVO m)
                {
                    return m.Debito == valor && m.Data.Date == data.Date;
                }

                return contaBancariaMovimentacaoEspecieList.Where(MyFunc).ToList();
            }
        }

        private void GravarTransacaoOfx(EmpresaVO empresa, FinanceiroContaBancariaVO contaBancaria, Transaction transaction, DateTime dataHora)
        {
            // The reference number is passed as it is, and may be empty; the grid's TransactionId
            // fallback does not apply here.
            ContaBancariaBusiness.IncluirTransacaoOfx(empresa, contaBancaria, transaction.ReferenceNumber, transaction.Date, transaction.Amount, transaction.Memo, dataHora);
        }

        private void EfetuarConciliacao(ContaBancariaMovimentacaoEspecieVO movimentacao, Transaction transaction, DateTime dataHora)
        {
            // The movement found by the caller is passed along with the statement date rather than
            // the movement's own date.
            ContaBancariaBusiness.EfetuarConciliacao(movimentacao, transaction.Date, dataHora ,transaction.ReferenceNumber);
        }

        private void ConsultaConciliacoesPrepareConsultaFilters()
        {
            ContaBancariaTransacaoOfxVO entityInstance = new ContaBancariaTransacaoOfxVO();

            // Filters are set up for the stored OFX transaction entity; the empty instance is only
            // the target of the filter lambdas.
            this.consultaConciliacoes.GridPanel.InitFilters(entityInstance);

            // Filtros padrões
            this.consultaConciliacoes.GridPanel.AddFilter(() => entityInstance.Id, "Código");
            this.consultaConciliacoes.GridPanel.AddFilter(() => entityInstance.ContaBancaria, "Conta");
            // The date and inclusion-time filters take a range through the Between operator.
            this.consultaConciliacoes.GridPanel.AddFilter(() => entityInstance.Data, OperatorEnum.Between, "Data", false);
            this.consultaConciliacoes.GridPanel.AddFilter(() => entityInstance.DataHoraInclusao, OperatorEnum.Between, "Data Inclusão", false);
            this.consultaConciliacoes.GridPanel.AddFilter(() => entityInstance.NumeroReferencia, "Referência");
        }
        private void ConsultaConciliacoesPrepareConsulta(ConsultaEventArgs args)
        {
            ContaBancariaTransacaoOfxVO entityInstance = new ContaBancariaTransacaoOfxVO();

            args.GridPanel.SearchConfig.Title = "Histórico";

            // The history is not loaded until the user searches. It is paged and shows the newest
            // records first by Id.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = true;
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);

            // Colunas padrões
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Id, new ColumnMetaData { Header = "Código", Width = 100 });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ContaBancaria.Descricao, new ColumnMetaData { Header = "Conta", Width = 300 });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ContaBancaria.Banco.Descricao, new ColumnMetaData { Header = "Banco", Width = 200 });
            // The date column and the inclusion date-time column use the same date renderer.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Data, new ColumnMetaData { Header = "Data", Width = 120, Renderer = new DateRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DataHoraInclusao, new ColumnMetaData { Header = "Data/Hora Inclusão", Width = 120, Renderer = new DateRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Valor, new ColumnMetaData { Header = "Valor", Width = 100 });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.NumeroReferencia, new ColumnMetaData { Header = "Referência", Width = 130 });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Historico, new ColumnMetaData { Header = "Histórico", Width = 500 });

            // The entity instance and type tell the grid which records to query for the columns
            // set above.
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
        }
        #endregion

        private void GridArquivoExtratoOfx_PrepareGrid(ConsultaEventArgs args)
        {
            // This grid is filled only by CarregarGridArquivoExtratoOfx, so it never loads by
            // itself. It has no paging, so all rows from the file appear at once.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;

            // Columns are bound only through DataIndex, using the keys of the dictionary rows
            // built when the file is read. Sorting is turned off on every column.
            args.GridPanel.SearchConfig.AddColumn("", new ColumnMetaData { DataIndex = "ReferenceNumber", Header = "Referência", Width = 130, Sortable = false });
            args.GridPanel.SearchConfig.AddColumn("", new ColumnMetaData { DataIndex = "Date", Header = "Data", Width = 100, Sortable = false });
            args.GridPanel.SearchConfig.AddColumn("", new ColumnMetaData { DataIndex = "Amount", Header = "Valor", Width = 100, Sortable = false, Alignment = Ext.Net.Alignment.Left });
            args.GridPanel.SearchConfig.AddColumn("", new ColumnMetaData { DataIndex = "TransType", Header = "Tipo de Transação", Width = 160, Sortable = false });
            args.GridPanel.SearchConfig.AddColumn("", new ColumnMetaData { DataIndex = "Memo", Header = "Histórico", Width = 500, Sortable = false });
        }

        #region Properties

        /// <summary>
        /// Gives typed access to the master page. The cast throws InvalidCastException if the
        /// page's master is of another type.
        /// </summary>
        public new Gui.Master.Pages.WMGenericBase Master
        {
            get { return (Gui.Master.Pages.WMGenericBase)base.Master; }
        }

        #endregion Properties
    }
}
