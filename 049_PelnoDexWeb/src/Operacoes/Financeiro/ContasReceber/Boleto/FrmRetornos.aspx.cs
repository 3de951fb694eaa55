/*
 * Reads a bank boleto return file uploaded for a chosen cedente, shows one grid row per record,
 * and can settle the matching open installments. Each button handler first calls
 * ProcessarArquivoRetorno. It checks the cedente and the upload, keeps the file text, and parses
 * it with BoletoNet in the cedente's CNAB240 or CNAB400 layout. Each detail then goes through
 * ProcessarDetalhesCNAB240 or ProcessarDetalhesCNAB400 into ProcessarBoletoRetorno. That method
 * looks up the boleto, fills the row's status columns and files the record in either
 * boletosParaLiquidacaoDict or boletosParaLogDict. "Efetivar Retorno" then saves, in one
 * transaction, a BoletoRetornoVO header, one receipt covering the liquidation dictionary, and a
 * log item for every other entry. A separate query grid lists saved returns and opens their
 * details.
 */
using BoletoNet;
using BoletoNet.Arquivo;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Enums;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Web;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Boleto
{
    /// <summary>
    /// A new page instance serves each request, so none of the fields below survive between button
    /// clicks. That is why every handler parses the uploaded file again before it reads them.
    /// </summary>
    public class FrmRetornos : Gui.Web.Pages.WPGenerica
    {
        #region Atributos

        // Tipos de movimentos que indicam retorno de liquidacao
        private HashSet<int> retornoTipoMovimento;

        // documento situação em aberto
        private DocumentoSituacaoVO documentoSituacaoAberto;

        // os boletos que para liquidacao (Paga ou Baixada e aberto no sistema)
        private Dictionary<string, BoletoRetornoRecebimentoArgs> boletosParaLiquidacaoDict;

        // os boletos que irao para o Log (Extrato Banco x Movimentacao)
        private Dictionary<string, BoletoRetornoRecebimentoArgs> boletosParaLogDict;
        /// <summary>
        /// Holds the detail grid rows, keyed by the row index as text. Each row maps a column
        /// DataIndex to its rendered value. Motive rows added by CloneDataRowPorMotivo take the
        /// indexes right after their parent row.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> gridRetornoArquivoData;

        /// <summary>
        /// Created and wired in ConfigureControls rather than declared as page controls.
        /// </summary>
        private PButton btnRetorno;
        private PButton btnEfetivarRetorno;
        private PButton btnImprimirRegistros;
        /// <summary>
        /// Footer of the detail grid; its text is replaced with the file total after every parse.
        /// </summary>
        private DisplayField displayTotal;

        /// <summary>
        /// Full text of the uploaded file, saved into BoletoRetornoVO.Arquivo when the return is
        /// put into effect.
        /// </summary>
        private string arquivo;
        /// <summary>
        /// Running sum of the paid value of every detail record, whether or not it is liquidated.
        /// The detail loops add to it, and it is saved as ValorArquivo.
        /// </summary>
        private decimal valorCapitalArquivo;

        #endregion

        #region Controles

        protected Viewport viewPort;
        protected PTabPanel tabPanel;
        protected PPanel panelRealizarRetorno;
        protected Toolbar toolbarRetorno;
        protected Panel panelPrincipal;
        protected CompositeField cpfCedente;
        protected PEntitySearchField txtCedente;
        protected PTextBox txtCedenteDescricao;
        protected FileUploadField fileUploadRetorno;
        protected Panel panelGridDetalhes;
        protected UcGridPanel gridRetornoArquivo;
        protected PPanel panelRetornos;
        protected UcConsulta consultaRetornos;

        #endregion

        #region Page Events

        /// <summary>
        /// Sets the locking grid view during PreInit, before the controls are built and Page_Load
        /// runs.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// Configures the controls on every request. On the first load only, it fills the cedente
        /// field with the company's default cedente, or focuses the field when there is none.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                // Must run on postbacks too. The buttons and their DirectClick handlers are
                // created here in code, so a click could not be dispatched if they were not
                // rebuilt.
                this.ConfigureControls();
                if (!this.IsPostBack)
                {
                    var empresa = PageUtils.GetEmpresaLogada(Page);
                    var cedente = PelnoDex.Business.Preferencias.Empresa.Financeiro.PreferenciaEmpresaFinanceiroBusiness.GetCedentePadraoDoRepository(empresa);

                    if (cedente != null)
                    {
                        // Load with all Text Expressions for auto complete
                        cedente = cedente.GetEntityByCriteria<FinanceiroCedenteVO>(
                            cedente.DefaultTextExpressions,
                            DetachedCriteria.NewFromKeys<FinanceiroCedenteVO>(cedente, cedente.PrimaryKey)
                        );

                        // The reload can still come back null, in which case the field is left
                        // empty.
                        if (cedente != null)
                        {
                            this.txtCedente.SearchEntity(cedente);
                        }
                    }
                    else
                    {
                        this.txtCedente.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #region ConfigureControls

        /// <summary>
        /// Binds the cedente search field, builds the three toolbar buttons, and hooks the
        /// preparation events of the detail grid and the saved-returns query. It also adds the
        /// footer total.
        /// </summary>
        private void ConfigureControls()
        {
            // This instance only gives the column lambda a typed target; its values are never
            // read.
            var cedente = new FinanceiroCedenteVO();

            this.txtCedente.SetDataColumn(() => cedente);
            this.txtCedente.DefaultTextControl = this.txtCedenteDescricao;
            this.txtCedente.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCedente.aspx";
            // Both the trigger click and the special key open the cedente lookup page set in
            // ConsultaUrl.
            this.txtCedente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtCedente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // retorno
            this.btnRetorno = new PButton { Text = "Ler Retorno", IconCls = "css-class-icon-print-relatorio", StyleSpec = "margin-top:7px;" };
            this.btnRetorno.DirectClick += this.BtnRetorno_Click;
            this.toolbarRetorno.Items.Add(this.btnRetorno);

            // efetivar retorno
            this.btnEfetivarRetorno = new PButton { Text = "Efetivar Retorno", IconCls = "css-class-icon-GreenCheck", StyleSpec = "margin-top:7px;" };
            this.btnEfetivarRetorno.DirectClick += this.BtnEfetivarRetorno_Click;
            this.toolbarRetorno.Items.Add(this.btnEfetivarRetorno);

            // imprimir registros
            this.btnImprimirRegistros = new PButton { Text = "Imprimir Registros", IconCls = "css-class-icon-print-relatorio", StyleSpec = "margin-top:7px;" };
            this.btnImprimirRegistros.DirectClick += this.BtnImprimirRegistros_DirectClick;
            this.toolbarRetorno.Items.Add(this.btnImprimirRegistros);

            // Prepara o gridRetornoArquivo com os dados e filtros
            this.gridRetornoArquivo.PrepareGrid += this.GridRetornoArquivo_PrepareGrid;
            // The PrepareGrid handler is attached on the line above, so it is registered before
            // the grid's data controls are prepared.
            this.gridRetornoArquivo.PrepareDataControls();

            // Filtros
            this.gridRetornoArquivo.OnPrepareGridFilters();
            // Adds the "Detalhar" action to the saved-returns query.
            this.SetRetornosButtonAcoes();

            // Retornos consolidadas
            this.consultaRetornos.PrepareGrid += this.ConsultaRetornosPrepareConsulta;
            this.consultaRetornos.PrepareGridFilters += this.ConsultaRetornosPrepareConsultaFilters;

            // Totalizador
            var footerToolbar = new Toolbar { ID = "FooterToolBar" };
            this.gridRetornoArquivo.BottomBar.Add(footerToolbar);
            this.displayTotal = new DisplayField { ID = "TotalField", DataIndex = "Valor", Text = "Total do Retorno:" };
            footerToolbar.Items.Add(this.displayTotal);
        }

        /// <summary>
        /// Seta as ações dos botões para a grid.
        /// </summary>
        private void SetRetornosButtonAcoes()
        {
            var buttonAcao = new PMenuItem { ID = "menuRetornoDetalhar", Text = "Detalhar", IconCls = "css-class-btnDetalhar" };
            buttonAcao.DirectEvents.Click.Event += this.MenuRetornoDetalhar_DirectClick;

            this.consultaRetornos.AddMenuItemAcoes(buttonAcao);
        }

        /// <summary>
        /// Opens the detail page of the selected saved return in a new tab. The return Id and
        /// cedente Id are passed encrypted in the query string. With no selection it throws, and
        /// the catch below shows the message.
        /// </summary>
        private void MenuRetornoDetalhar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var retorno = this.consultaRetornos.GetSelectedEntity<BoletoRetornoVO>();
                if (retorno != null)
                {
                    string qsParam = string.Format(
                        "?Retorno={0}&Cedente={1}",
                        FormaterUtils.FormatString(retorno.Id).Encrypt(),
                        FormaterUtils.FormatString(retorno.Cedente.Id).Encrypt()
                    );
                    var url = ControlUtils.ResolveUrl(this.Page, "~/Operacoes/Financeiro/ContasReceber/Boleto/FrmRetornoDetalhes.aspx", qsParam);
                    ControlUtils.Call(ControlUtils.AddTab(tabPanel.ClientID, "Boletos", "Boletos", url));
                }
                else
                {
                    throw new Exception("Selecione um retorno.");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Filters the saved returns by code, by cedente, and by a return date on or after the
        /// value given.
        /// </summary>
        private void ConsultaRetornosPrepareConsultaFilters()
        {
            var registro = new BoletoRetornoVO();

            this.consultaRetornos.GridPanel.InitFilters(registro);
            this.consultaRetornos.GridPanel.AddFilter(() => registro.Id, "Código");
            this.consultaRetornos.GridPanel.AddFilter(() => registro.Cedente, "Cedente");
            this.consultaRetornos.GridPanel.AddFilter(() => registro.DataRetorno, OperatorEnum.GreaterThanOrEqual, "Data");
        }

        /// <summary>
        /// Sets up the saved-returns query: no automatic load, paged, newest first by descending
        /// Id, with cedente, bank, date, file name and both totals as columns.
        /// </summary>
        private void ConsultaRetornosPrepareConsulta(ConsultaEventArgs args)
        {
            var registro = new BoletoRetornoVO();
            args.GridPanel.SearchConfig.Title = "Retornos";
            // Nothing loads until the user runs a search.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = true;
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => registro.Id);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => registro.Id,
                new ColumnMetaData { Header = "Código", Width = 100 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => registro.Cedente.ContaBancaria.Descricao,
                new ColumnMetaData { Header = "Cedente", Width = 300 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => registro.Cedente.ContaBancaria.Banco.Descricao,
                new ColumnMetaData { Header = "Banco", Width = 200 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => registro.DataRetorno,
                new ColumnMetaData { Header = "Data", Width = 120, Renderer = new DateRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => registro.ArquivoNome,
                new ColumnMetaData { Header = "Arquivo", Width = 200 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => registro.ValorLiquidado,
                new ColumnMetaData { Header = "Vlr. Liquidado", Width = 100 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => registro.ValorArquivo,
                new ColumnMetaData { Header = "Vlr. Arquivo", Width = 100 });

            // Tells the grid which entity the column expressions above are built on.
            args.GridPanel.SearchConfig.EntityInstance = registro;
            args.GridPanel.EntityType = registro.GetType();
        }

        /// <summary>
        /// Preenche o grid de detalhes do registro, caso tenha.
        /// </summary>
        /// <param name="args"></param>
        private void GridRetornoArquivo_PrepareGrid(ConsultaEventArgs args)
        {
            // Não mostrar barra de paginação e nao realizar busca
            args.GridPanel.StorePrimary.AutoLoad = false;
            // This grid is never loaded from a store; its rows come from gridRetornoArquivoData
            // through UcGridPanel.AddRangeGrid, so paging is switched off.
            args.GridPanel.HasPagination = false;

            // Each DataIndex must match a key written into the row dictionaries by the detail
            // methods and ProcessarBoletoRetorno. Sorting is off so motive rows stay directly
            // under the record they belong to.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, string.Empty,
                new ColumnMetaData { DataIndex = "BulletImage", Header = string.Empty, Fixed = true, Width = 25, Sortable = false });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, string.Empty,
                new ColumnMetaData { DataIndex = "Info", Header = "Info", Width = 100, Sortable = false });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, string.Empty,
                new ColumnMetaData { DataIndex = "NossoNumero", Header = "Nosso Número", Width = 130, Sortable = false });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, string.Empty,
                new ColumnMetaData { DataIndex = "Cliente", Header = "Cliente", Width = 300, Sortable = false });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, string.Empty,
                new ColumnMetaData { DataIndex = "NumeroDocumento", Header = "Nr. Doc.", Width = 100, Sortable = false });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, string.Empty,
                new ColumnMetaData { DataIndex = "DescOcorrencia", Header = "Ocorrência", Width = 160, Sortable = false });
            // Only the CNAB240 path writes "Tipo"; CNAB400 rows leave this column empty.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, string.Empty,
                new ColumnMetaData { DataIndex = "Tipo", Header = "Tipo", Width = 100, Sortable = false });   
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, string.Empty,
                new ColumnMetaData { DataIndex = "Vencimento", Header = "Vencimento", Width = 100, Sortable = false });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, string.Empty,
                new ColumnMetaData { DataIndex = "DataOcorrencia", Header = "Dt Ocorrência", Width = 100, Sortable = false });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, string.Empty,
                new ColumnMetaData { DataIndex = "DataCredito", Header = "Dt Extrato", Width = 100, Sortable = false });
            // Installment capital taken from the database. It is shown in red when the value from
            // the file is lower.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, string.Empty,
                new ColumnMetaData { DataIndex = "ValorSistema", Header = "Vlr Sistema", Width = 100, Alignment = Ext.Net.Alignment.Right, Sortable = false });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, string.Empty,
                new ColumnMetaData { DataIndex = "Valor", Header = "Vlr Pago", Width = 100, Alignment = Ext.Net.Alignment.Right, Sortable = false });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, string.Empty,
                new ColumnMetaData { DataIndex = "ValorLiquidado", Header = "Vlr Creditado", Width = 100, Alignment = Ext.Net.Alignment.Right, Sortable = false });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, string.Empty,
                new ColumnMetaData { DataIndex = "Taxa", Header = "Taxa", Width = 100, Alignment = Ext.Net.Alignment.Right, Sortable = false });
        }

        #endregion

        #endregion

        #region Control Events

        #region btnEfetivarRetorno_Click

        /// <summary>
        /// Parses the file again with the full set of boleto properties, then saves the whole
        /// return in one transaction. It shows a success message, plus the nosso número of any
        /// entry that failed to total.
        /// </summary>
        private void BtnEfetivarRetorno_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Passing false loads the extra boleto fields, such as contract company and client
                // ids, that the receipt needs.
                this.ProcessarArquivoRetorno(false);

                // Stops before any transaction is opened when the file produced neither
                // liquidations nor log entries, for example an empty file.
                if (this.boletosParaLiquidacaoDict.Count == 0 && this.boletosParaLogDict.Count == 0)
                {
                    throw new Exception("Nenhum boleto para ser liquidado.");
                }

                var empresa = PageUtils.GetEmpresaLogada(this.Page);
                var usuario = PageUtils.GetUsuarioLogado(this.Page);
                var error = string.Empty;
                // Counts the liquidation entries that were totalled; zero makes the whole save
                // roll back further down.
                var totalRetorno = 0;

                // Every save below shares this manager's transaction. Any exception rolls all of
                // it back, including the header and the receipt.
                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();

                        var formaPagamento = FormaPagamentoBusiness.GetFormaAvista(manager);
                        var cedente = txtCedente.GetEntity<FinanceiroCedenteVO>(manager);
                        // The header is saved first so its Id exists for the operation description
                        // and as the parent of the log items.
                        var boletoRetornoEntity = new BoletoRetornoVO { DataRetorno = DateTime.Now.Date, HoraRetorno = DateTime.Now.TimeOfDay, ArquivoNome = fileUploadRetorno.PostedFile.FileName, Arquivo = this.arquivo, Cedente = cedente, ValorArquivo = this.valorCapitalArquivo };
                        manager.Save(boletoRetornoEntity);

                        #region processar boletos realizar liquidacao

                        if (this.boletosParaLiquidacaoDict.Count > 0)
                        {
                            // Collects the installments of the boletos to liquidate and sums what
                            // was paid for them. For example, 100.00 and 50.50 give 150.50, used
                            // below as capital, total and received value with no discount or
                            // interest.
                            var parcelasList = this.boletosParaLiquidacaoDict.Values.Select(x => x.Boleto.DocumentoParcelaReceber).ToList();
                            var valorCapital = this.boletosParaLiquidacaoDict.Values.Sum(x => x.ValorRecebido);

                            // Inicializa o Recebimento
                            var logErrorStringBuilder = default(decimal);
                            var logError = default(StringBuilder);

                            foreach (KeyValuePair<string, BoletoRetornoRecebimentoArgs> recebimentoArgKV in this.boletosParaLiquidacaoDict)
                            {
                                try
                                {
                                    // The first failure starts the message with a heading line;
                                    // later ones add just their nosso número.
                                    logErrorStringBuilder += recebimentoArgKV.Value.ValorRecebido;
                                    totalRetorno++;
                                }
                                catch
                                {
                                    if (logError == null)
                                    {
                                        logError = new StringBuilder().AppendLine("Encontrado um boleto com falha (Nosso Número): " + recebimentoArgKV.Value.Boleto.NossoNumero);
                                    }
                                    else
                                    {
                                        logError.AppendLine(recebimentoArgKV.Value.Boleto.NossoNumero);
                                    }
                                }
                            }

                            // Opens the receipt over all collected installments at once.
                            var recebimento = ContasReceberRecebimentoBusiness.IniciarRecebimento(manager, parcelasList, empresa, usuario, true, false);
                            // Uses the saved header's Id, so the header must have been saved
                            // before this line.
                            recebimento.Operacao.Descricao = $"Retorno de Boletos N.: {boletoRetornoEntity.Id}";
                            manager.Save(recebimento.Operacao, () => recebimento.Operacao.Descricao);

                            // Cria os argumentos do recebimento e da operacao Financeiro
                            var recebimentoArgs = new ConfirmarRecebimentoArgs
                            {
                                Usuario = usuario,
                                Recebimento = recebimento,
                                DocTipo = DocumentoTipoEnum.Boleto,
                                ValorCapital = valorCapital,
                                ValorTotal = valorCapital,
                                ValorRecebido = valorCapital,
                                ValorDescontoCapital = 0,
                                PercentualDescontoCapital = 0,
                                ValorJuros = 0,
                                PercentualJuros = 0,
                                ValorJurosMaximo = 0
                            };

                            // One à vista financial operation for the whole liquidated value,
                            // saved in the same transaction.
                            var operacaoFinanceiroEntity = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(recebimento.Operacao, formaPagamento, valorCapital, TipoOperacaoFinanceiraEnum.Recebimento, TipoOperacaoFinanceiraEnum.ContaBancariaEspecie);
                            manager.Save(operacaoFinanceiroEntity);

                            // grava o recebimento, movimentacao bancaria conciliada e log do boleto processado.
                            ContasReceberRecebimentoBusiness.GravarValores(manager, recebimentoArgs, this.boletosParaLiquidacaoDict);
                            ContasReceberRecebimentoBusiness.GravarRecebimento(manager, recebimentoArgs);
                            ContaReceberBoletoBusiness.GravarMovimentacaoBancariaViaRetorno(manager, recebimento, boletoRetornoEntity, this.boletosParaLiquidacaoDict, false);

                            // Grava o recebimento e os itens referentes a parcela liquidada.
                            ContasReceberRecebimentoBusiness.PersistRecebimento(manager, usuario, recebimentoArgs.Recebimento);

                            if (logError != null)
                            {
                                error = logError.ToString();
                            }

                            // Throwing here rolls back everything saved so far, including the
                            // header.
                            if (totalRetorno == 0)
                            {
                                throw new Exception("Nenhum boleto processado.\n" + error);
                            }

                            // Refreshes the detail grid with the rows of the parse done at the
                            // start of this click.
                            UcGridPanel.AddRangeGrid(this.gridRetornoArquivo, this.gridRetornoArquivoData);
                            // Set only when there were liquidations; otherwise the header keeps
                            // its default ValorLiquidado.
                            boletoRetornoEntity.ValorLiquidado = logErrorStringBuilder;
                        }

                        // Grava o log dos itens que não serão liquidados
                        if (this.boletosParaLogDict.Count > 0)
                        {
                            // Each non-liquidated entry becomes a return item with no receipt.
                            // Motive entries carry their own NossoNumero, while plain log entries
                            // have none and fall back to their dictionary key. That key is the
                            // nosso número itself, whereas a motive's key has the form "12345/03".
                            foreach (KeyValuePair<string, BoletoRetornoRecebimentoArgs> boleto in this.boletosParaLogDict)
                            {
                                BoletoRetornoRecebimentoArgs boletoLogArgs = boleto.Value;
                                ContaReceberBoletoBusiness.GravarBoletoRetornoItem(manager, null, boletoRetornoEntity, boletoLogArgs, null, boletoLogArgs.NossoNumero ?? boleto.Key);
                            }
                        }

                        #endregion

                        // Saved again so that ValorLiquidado, set after the first save, is written
                        // before commit.
                        manager.Save(boletoRetornoEntity);
                        manager.CommitTransaction();
                    }
                    catch
                    {
                        // Rethrows after the rollback so the outer catch shows the error and no
                        // success message appears.
                        manager.RollbackTransaction();
                        throw;
                    }
                }

                string messageSucesso = "Retorno processado com sucesso.";

                // Failed entries are reported beside the success message, since the save went
                // ahead without them.
                if (!string.IsNullOrEmpty(error))
                {
                    messageSucesso += Environment.NewLine + error;
                }

                ControlUtils.ShowMessageBox(messageSucesso);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region btnRetorno_Click

        /// <summary>
        /// Parses in read-only mode, which loads fewer boleto fields, and shows the rows; nothing
        /// is saved.
        /// </summary>
        private void BtnRetorno_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                this.ProcessarArquivoRetorno();
                UcGridPanel.AddRangeGrid(this.gridRetornoArquivo, this.gridRetornoArquivoData);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region BtnImprimirRegistros_DirectClick

        /// <summary>
        /// Parses in read-only mode, fills the grid with the rows as bulk JSON, and prints them.
        /// </summary>
        private void BtnImprimirRegistros_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                this.ProcessarArquivoRetorno();
                var gridData = ControlUtils.GetBulkJsonData(this.gridRetornoArquivoData);
                UcGridPanel.AddRangeGrid(this.gridRetornoArquivo, gridData);

                // A prototype that names, by property, the row fields sent to printing.
                // BulletImage and Tipo are not among them.
                var items = new[] { new { Info = string.Empty, NossoNumero = string.Empty, Cliente = string.Empty, NumeroDocumento = string.Empty, DescOcorrencia = string.Empty, Vencimento = string.Empty, DataOcorrencia = string.Empty, DataCredito = string.Empty, ValorSistema = string.Empty, Valor = string.Empty, ValorLiquidado = string.Empty, Taxa = string.Empty } };
                this.gridRetornoArquivo.ImprimirRegistros(e, gridData, items);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Shared first step of every button. apenasLer only decides how many boleto properties
        /// ProcessarBoletoRetorno loads; both modes classify the records the same way.
        /// </summary>
        private void ProcessarArquivoRetorno(bool apenasLer = true)
        {
            // Checks run in this order: cedente first, then presence of a file, then a non-empty
            // file.
            var cedente = this.txtCedente.GetEntity<FinanceiroCedenteVO>();
            if (cedente == null)
            {
                throw new Exception("Selecione um cedente.");
            }

            HttpPostedFile uploadedFile = this.fileUploadRetorno.PostedFile;
            if (uploadedFile == null || string.IsNullOrEmpty(uploadedFile.FileName))
            {
                throw new Exception("Selecione um arquivo de retorno.");
            }

            if (uploadedFile.ContentLength == 0)
            {
                throw new Exception("Selecione um arquivo retorno válido.");
            }

            // limpa o grid de detalhes
            this.gridRetornoArquivo.ClearData();

            // copia a lista de codigo de retorno de movimento confirmacao de liquidacao
            var retornoTipoMovimentoConvert = cedente.CodigoRetornoMovimentoLiquidacao.Split(',').Select(x => x.ToInteger());
            // The cedente stores its liquidation movement codes as a comma list. A list such as
            // "6,17" becomes the set {6, 17}, tested against each record's movement code.
            this.retornoTipoMovimento = new HashSet<int>(retornoTipoMovimentoConvert);

            // Buscando o status do documento aberto
            this.documentoSituacaoAberto = new DocumentoSituacaoVO();
            // Loads the situation record with Id 1. ProcessarBoletoRetorno compares installment
            // situations against this record's Id when it decides on liquidation.
            this.documentoSituacaoAberto = this.documentoSituacaoAberto.GetEntityByCriteria<DocumentoSituacaoVO>(() => this.documentoSituacaoAberto.Id == 1);

            // Cria os dicionarios que serao utilizados para os valores liquidados e log.
            this.boletosParaLiquidacaoDict = new Dictionary<string, BoletoRetornoRecebimentoArgs>();
            // Both dictionaries are recreated on every parse, so each handler sees only the
            // records of the current file.
            this.boletosParaLogDict = new Dictionary<string, BoletoRetornoRecebimentoArgs>();

            // Cria o dictionary com os dados (detalhe) do retorno
            this.gridRetornoArquivoData = new Dictionary<string, Dictionary<string, object>>();

            // Ler arquivo
            using (StreamReader reader = new StreamReader(uploadedFile.InputStream))
            {
                // Reading to the end consumes the upload stream, so the parser below gets a fresh
                // stream built from this text.
                this.arquivo = reader.ReadToEnd();
            }

            // Torna o txt em stream
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(this.arquivo)))
            {
                // The cedente's layout picks the parser. With neither layout, no rows are
                // produced, but the footer total is still written.
                if (cedente.LayoutRetorno == (int)FinanceiroCedenteVO.LayoutType.CNAB240)
                {
                    // processar arquivo retorno 240
                    var arquivoRetorno = new ArquivoRetornoCNAB240();
                    // BoletoNet's Banco is built from the cedente's bank Id converted to an
                    // integer.
                    arquivoRetorno.LerArquivoRetorno(new Banco(cedente.ContaBancaria.Banco.Id.ToInteger()), stream);
                    // The CNAB240 path also gets the bank code, which it needs to look up
                    // occurrence motives.
                    this.ProcessarDetalhesCNAB240(arquivoRetorno.ListaDetalhes, apenasLer, cedente.ContaBancaria.Banco.Id);
                }
                else if (cedente.LayoutRetorno == (int)FinanceiroCedenteVO.LayoutType.CNAB400)
                {
                    // processar arquivo retorno 400
                    var arquivoRetorno = new ArquivoRetornoCNAB400();
                    arquivoRetorno.LerArquivoRetorno(new Banco(cedente.ContaBancaria.Banco.Id.ToInteger()), stream);
                    this.ProcessarDetalhesCNAB400(arquivoRetorno.ListaDetalhe, apenasLer);
                }

                // total do retorno
                this.displayTotal.Text = $"Total Liquidado: {FormaterUtils.FormatDecimal(this.valorCapitalArquivo)}";
            }
        }

        /// <summary>
        /// Processa o detalhe no formato CNAB400
        /// </summary>
        /// <param name="listaDetalhes"></param>
        /// <param name="apenasLer"></param>
        private void ProcessarDetalhesCNAB400(IEnumerable<DetalheRetorno> listaDetalhes, bool apenasLer)
        {
            // i is both the row's PrimaryKey and its key in gridRetornoArquivoData, counting
            // records in file order.
            var i = 0;
            foreach (DetalheRetorno detalheRetorno in listaDetalhes)
            {
                var newDataRow = new Dictionary<string, object>();
                // The nosso número goes through a number and back to text before lookup, so a
                // value such as 000123 is looked up as 123.
                var nossoNumero = FormaterUtils.FormatString(detalheRetorno.NossoNumero.ToLong());
                var codigoOcorrencia = detalheRetorno.CodigoOcorrencia.ToInteger();

                newDataRow.Add("PrimaryKey", i);
                newDataRow.Add("NossoNumero", nossoNumero);
                newDataRow.Add("NumeroDocumento", detalheRetorno.NumeroDocumento);
                newDataRow.Add("Vencimento", new DateRenderer().Renderize(detalheRetorno.DataVencimento));
                newDataRow.Add("DescOcorrencia", new TextRenderer().Renderize($"{detalheRetorno.CodigoOcorrencia} - {detalheRetorno.DescricaoOcorrencia}"));
                newDataRow.Add("DataOcorrencia", new DateRenderer().Renderize(detalheRetorno.DataOcorrencia));
                newDataRow.Add("DataCredito", new DateRenderer().Renderize(detalheRetorno.DataCredito));
                newDataRow.Add("Taxa", new DoubleRenderer().Renderize(detalheRetorno.TarifaCobranca));
                // In this layout "Vlr Creditado" shows the amount paid and "Vlr Pago" the title
                // value. The CNAB240 path puts the paid amount in both.
                newDataRow.Add("ValorLiquidado", new DoubleRenderer().Renderize(detalheRetorno.ValorPago));
                newDataRow.Add("Valor", new DoubleRenderer().Renderize(detalheRetorno.ValorTitulo));

                // Every record adds to the file total, including those not found or not
                // liquidated.
                this.valorCapitalArquivo += detalheRetorno.ValorPago;

                // ValorCapital is the title value, which ProcessarBoletoRetorno compares with the
                // installment capital to colour ValorSistema.
                var retornoArgs = new BoletoRetornoRecebimentoArgs
                {
                    ValorRecebido = detalheRetorno.ValorPago,
                    ValorCapital = detalheRetorno.ValorTitulo,
                    DataExtrato = detalheRetorno.DataCredito
                };

                // The record is classified first; its occurrence code and text are filled in
                // after. Classification only needs the numeric code passed here.
                this.ProcessarBoletoRetorno(newDataRow, nossoNumero, codigoOcorrencia, retornoArgs, apenasLer);
                retornoArgs.CodigoOcorrencia = FormaterUtils.FormatInteger(detalheRetorno.CodigoOcorrencia);
                retornoArgs.DescricaoOcorrencia = detalheRetorno.DescricaoOcorrencia;

                // CNAB400 records produce no motive rows, so indexes simply advance by one per
                // record.
                this.gridRetornoArquivoData.Add(FormaterUtils.FormatInteger(i), newDataRow);
                i++;
            }
        }

        /// <summary>
        /// Processa o detalhe no formato CNAB240
        /// </summary>
        /// <param name="listaDetalhes"></param>
        /// <param name="apenasLer"></param>
        /// <param name="codigoBanco"></param>
        private void ProcessarDetalhesCNAB240(IEnumerable<DetalheRetornoCNAB240> listaDetalhes, bool apenasLer, double? codigoBanco)
        {
            // Records are taken in ascending occurrence date. Since only the first liquidation
            // entry per boleto is kept, the earliest occurrence is the one liquidated.
            var i = 0;
            var orderedListaDetalhes = listaDetalhes.OrderBy(x => x.SegmentoU.DataOcorrencia);
            foreach (DetalheRetornoCNAB240 detalheRetorno in orderedListaDetalhes)
            {
                var newDataRow = new Dictionary<string, object>();
                var nossoNumero = FormaterUtils.FormatString(detalheRetorno.SegmentoT.NossoNumero.ToLong());
                // For this bank code the nosso número is used exactly as the file gives it,
                // without the numeric normalization.
                if (detalheRetorno.SegmentoT.CodigoBanco == 756)
                {
                    nossoNumero = detalheRetorno.SegmentoT.NossoNumero;
                }

                // The fee is the file's tariff when non-zero, otherwise paid minus net credited
                // when the net is non-zero, otherwise zero. For example, 105.00 paid with 102.50
                // credited gives 2.50.
                var vlrTarifa = default(decimal);
                if (detalheRetorno.SegmentoT.ValorTarifas != 0)
                {
                    vlrTarifa = detalheRetorno.SegmentoT.ValorTarifas;
                }
                else if (detalheRetorno.SegmentoU.ValorLiquidoASerCreditado != 0)
                {
                    vlrTarifa = detalheRetorno.SegmentoU.ValorPagoPeloSacado - detalheRetorno.SegmentoU.ValorLiquidoASerCreditado;
                }

                newDataRow.Add("PrimaryKey", i);
                newDataRow.Add("NossoNumero", nossoNumero);
                newDataRow.Add("NumeroDocumento", detalheRetorno.SegmentoT.NumeroDocumento);
                newDataRow.Add("Vencimento", new DateRenderer().Renderize(detalheRetorno.SegmentoT.DataVencimento));
                newDataRow.Add("DescOcorrencia", new TextRenderer().Renderize($"{detalheRetorno.SegmentoT.CodigoMovimento.Codigo} - {detalheRetorno.SegmentoT.CodigoMovimento.Descricao}"));
                newDataRow.Add("Tipo", new EnumRenderer().Renderize(TipoOcorrenciaRetornoEnum.Ocorrencia));
                newDataRow.Add("DataOcorrencia", new DateRenderer().Renderize(detalheRetorno.SegmentoU.DataOcorrencia));
                newDataRow.Add("DataCredito", new DateRenderer().Renderize(detalheRetorno.SegmentoU.DataCredito));
                newDataRow.Add("Taxa", new DoubleRenderer().Renderize(vlrTarifa));
                newDataRow.Add("Valor", new DoubleRenderer().Renderize(detalheRetorno.SegmentoU.ValorPagoPeloSacado));
                // Both value columns show the amount paid by the payer in this layout.
                newDataRow.Add("ValorLiquidado", new DoubleRenderer().Renderize(detalheRetorno.SegmentoU.ValorPagoPeloSacado));

                // Adds the paid amount of every record, found or not, to the file total.
                this.valorCapitalArquivo += detalheRetorno.SegmentoU.ValorPagoPeloSacado;

                var retornoRecebimentoArgs = new BoletoRetornoRecebimentoArgs
                {
                    ValorRecebido = detalheRetorno.SegmentoU.ValorPagoPeloSacado,
                    ValorCapital = detalheRetorno.SegmentoU.ValorPagoPeloSacado,
                    DataExtrato = detalheRetorno.SegmentoU.DataCredito,
                    DataOcorrencia = detalheRetorno.SegmentoU.DataOcorrencia
                };

                // A record with nothing paid falls back to the title value, so ValorSistema is
                // compared with the face value rather than with zero.
                if (retornoRecebimentoArgs.ValorCapital <= 0)
                {
                    retornoRecebimentoArgs.ValorCapital = detalheRetorno.SegmentoT.ValorTitulo;
                }

                // The movement code decides, together with the installment situation, whether the
                // record can be liquidated.
                var codigoMovimento = detalheRetorno.SegmentoT.CodigoMovimento.Codigo.ToInteger();
                // The returned object carries the key under which the record was filed, which the
                // motive rows build their log keys from.
                ProcessarBoletoRetornoArgs processarBoletoRetornoArgs = this.ProcessarBoletoRetorno(newDataRow, nossoNumero, codigoMovimento, retornoRecebimentoArgs, apenasLer);
                retornoRecebimentoArgs.CodigoOcorrencia = FormaterUtils.FormatInteger(detalheRetorno.SegmentoT.CodigoMovimento.Codigo);
                retornoRecebimentoArgs.DescricaoOcorrencia = detalheRetorno.SegmentoT.CodigoMovimento.Descricao;
                retornoRecebimentoArgs.TipoOcorrencia = TipoOcorrenciaRetornoEnum.Ocorrencia;
                // The parent row is stored and i advanced before motive rows are added, so the
                // motives take the following indexes.
                this.gridRetornoArquivoData.Add(FormaterUtils.FormatInteger(i), newDataRow);
                i++;

                // Verifica se possui motivo de ocorrência, haverá quebra na linha na apresentação do retorno.
                var banco = new Banco(codigoBanco.ToInteger());
                // Motives come from the bank, selected by the occurrence code and the record's
                // rejection code.
                var motivosOcorrencia = banco.GetMotivosOcorrencia(retornoRecebimentoArgs.CodigoOcorrencia, detalheRetorno.SegmentoT.CodigoRejeicao);
                if (motivosOcorrencia.Count > 0)
                {
                    // i is passed by reference so numbering continues after the motive rows. For
                    // example, a record at 3 with two motives adds rows 4 and 5, and the next
                    // record becomes 6.
                    this.CloneDataRowPorMotivo(motivosOcorrencia, processarBoletoRetornoArgs, newDataRow, nossoNumero, ref i);
                }
            }
        }

        /// <summary>
        /// Preenche o dictionary boletosParaLiquidacaoDict ou boletosParaLogDict e alimenta o retorno Log "BoletoGrava"
        /// </summary>
        /// <param name="dataRow"></param>
        /// <param name="nossoNumero"></param>
        /// <param name="codigoMovimento"></param>
        /// <param name="args"></param>
        /// <param name="apenasLer"></param>
        private ProcessarBoletoRetornoArgs ProcessarBoletoRetorno(Dictionary<string, object> dataRow, string nossoNumero, int codigoMovimento, BoletoRetornoRecebimentoArgs args, bool apenasLer)
        {
            // Carrega os dados do boleto com parcela
            var boleto = new BoletoParcelaReceberVO();
            // Looks up the boleto by nosso número and fills the row's status, client and
            // system-value columns. The record is then filed for liquidation or for the log, and
            // the result returns the key it was filed under.
            var processarBoletoRetornoArgs = new ProcessarBoletoRetornoArgs { BoletoRetornoRecebimentoArgs = args };

            ICollection<Expression<Func<object>>> boletoPropertySelector;
            using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // The full property list includes the contract company and client ids and the due
                // date that the receipt needs. Read-only mode replaces it just below.
                boletoPropertySelector = ExpressionList.New(
                    () => boleto.DocumentoParcelaReceber.ValorCapitalTotal,
                    () => boleto.DocumentoParcelaReceber.Situacao.Id,
                    () => boleto.DocumentoParcelaReceber.Situacao.Descricao,
                    () => boleto.DocumentoParcelaReceber.DataVencimento,
                    () => boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao,
                    () => boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id,
                    () => boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id,
                    () => boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.Id,
                    () => boleto.NossoNumero);

                // Reading only needs the client name, capital and situation to render the grid.
                if (apenasLer)
                {
                    boletoPropertySelector = ExpressionList.New(
                        () => boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao,
                        () => boleto.DocumentoParcelaReceber.ValorCapitalTotal,
                        () => boleto.DocumentoParcelaReceber.Situacao.Id,
                        () => boleto.DocumentoParcelaReceber.Situacao.Descricao);
                }

                // An exact match on nosso número is tried first. Only when it finds nothing is a
                // substring match tried, and that match is taken only when a single record
                // contains the number (GetEntityByCriteria gives null for several).
                boleto = EntityUtils.GetEntityByCriteria(
                    manager,
                    boleto,
                    boletoPropertySelector,
                    DetachedCriteria.New(() => boleto.NossoNumero == nossoNumero));

                // Runs only when the exact nosso número finds no boleto.
                if (boleto == null)
                {
                    boleto = new BoletoParcelaReceberVO();
                    boleto = EntityUtils.GetEntityByCriteria(
                        manager,
                        boleto,
                        boletoPropertySelector,
                        DetachedCriteria.New(() => boleto.NossoNumero.IsLike(nossoNumero, MatchMode.Anywhere)));
                }
            }

            // Se encontrar boleto
            if (boleto != null)
            {
                #region renderiza o grid com detalhe

                // "LIQUIDADO" needs both a liquidated installment and a liquidation movement code.
                // A liquidated installment with another code falls through to the last branch and
                // shows its own situation description.
                if (boleto.DocumentoParcelaReceber.Situacao.Id == DocumentoSituacaoEnum.Liquidado.ToInteger() && this.retornoTipoMovimento.Contains(codigoMovimento))
                {
                    dataRow.Add("BulletImage", new ImageRenderer { ImageClass = "css-class-icon-GreenCheck", Renderer = new EmptyRenderer() }.Renderize(""));
                    dataRow.Add("Info", new TextRenderer().Renderize("LIQUIDADO"));
                }
                else if (boleto.DocumentoParcelaReceber.Situacao.Id == DocumentoSituacaoEnum.Cancelado.ToInteger())
                {
                    dataRow.Add("BulletImage", new ImageRenderer { ImageClass = "css-class-icon-RedCross", Renderer = new EmptyRenderer() }.Renderize(""));
                    dataRow.Add("Info", new TextRenderer().Renderize("CANCELADO"));
                }
                else if (boleto.DocumentoParcelaReceber.Situacao.Id == DocumentoSituacaoEnum.Aberto.ToInteger())
                {
                    dataRow.Add("BulletImage", new ImageRenderer { ImageClass = "css-class-icon-GreenCircle", Renderer = new EmptyRenderer() }.Renderize(""));
                    dataRow.Add("Info", new TextRenderer().Renderize("ABERTO"));
                }
                else
                {
                    dataRow.Add("BulletImage", new ImageRenderer { ImageClass = "css-class-icon-BlueCircle", Renderer = new EmptyRenderer() }.Renderize(""));
                    dataRow.Add("Info", new TextRenderer().Renderize(boleto.DocumentoParcelaReceber.Situacao.Descricao));
                }

                dataRow.Add("Cliente", new TextRenderer().Renderize(boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao));
                // For example, 90.00 in the file against 100.00 in the system shows 100.00 in red.
                if (args.ValorCapital < boleto.DocumentoParcelaReceber.ValorCapitalTotal)
                {
                    dataRow.Add("ValorSistema", new CustomTextRenderer { Color = Color.Red, TextRenderer = new DoubleRenderer() }.Renderize(boleto.DocumentoParcelaReceber.ValorCapitalTotal));
                }
                else
                {
                    dataRow.Add("ValorSistema", new DoubleRenderer().Renderize(boleto.DocumentoParcelaReceber.ValorCapitalTotal));
                }

                // para validar o boleto existente com situacao e valor recebido
                if (this.retornoTipoMovimento.Contains(codigoMovimento) &&
                    boleto.DocumentoParcelaReceber.Situacao.Id == this.documentoSituacaoAberto.Id &&
                    args.ValorRecebido > 0)
                {
                    // Liquidation needs a liquidation movement code, an installment whose
                    // situation Id equals the open situation loaded earlier, and a positive amount
                    // paid. A later record for a boleto already in the dictionary is neither added
                    // again nor logged.
                    if (!this.boletosParaLiquidacaoDict.ContainsKey(boleto.PrimaryKey))
                    {
                        // The boleto is attached so that the save step can reach its installment.
                        args.Boleto = boleto;
                        this.boletosParaLiquidacaoDict.Add(boleto.PrimaryKey, args);
                        processarBoletoRetornoArgs.PrimaryKey = boleto.PrimaryKey;
                    }
                }
                else
                {
                    // Log entries are keyed by nosso número, and that key is returned for any
                    // motive rows to build on.
                    this.boletosParaLogDict.AddUnique(nossoNumero, args);
                    processarBoletoRetornoArgs.PrimaryKey = nossoNumero;
                }

                #endregion
            }
            else
            {
                // Inválido
                dataRow.Add("BulletImage", new ImageRenderer { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() }.Renderize(""));

                // A boleto not found by either lookup is marked in every status column and goes to
                // the log.
                dataRow.Add("Info", new TextRenderer().Renderize("Não Encontrado"));
                dataRow.Add("Cliente", new TextRenderer().Renderize("Não Encontrado"));
                dataRow.Add("ValorSistema", new TextRenderer().Renderize("Não Encontrado"));

                // adiciona no log
                this.boletosParaLogDict.AddUnique(nossoNumero, args);
                processarBoletoRetornoArgs.PrimaryKey = nossoNumero;
            }

            // When a repeated liquidation record was skipped, PrimaryKey is left unset in the
            // returned object.
            return processarBoletoRetornoArgs;
        }

        /// <summary>
        /// Insere os registros do grid para os detalhes com base no motivo de ocorrência retornado pelo banco, geralmente rejeição.
        /// </summary>
        /// <param name="motivosOcorrencia"></param>
        /// <param name="processarBoletoRetornoArgs"></param>
        /// <param name="dataRow"></param>
        /// <param name="nossoNumero"></param>
        /// <param name="primaryKey"></param>
        private void CloneDataRowPorMotivo(List<MotivoOcorrenciaArgs> motivosOcorrencia, ProcessarBoletoRetornoArgs processarBoletoRetornoArgs, Dictionary<string, object> dataRow, string nossoNumero, ref int primaryKey)
        {
            // Adds one row per motive under the parent row. Only PrimaryKey, the occurrence text
            // and the type are filled; every other column is blank, so the row reads as a
            // sub-line.
            foreach (MotivoOcorrenciaArgs motivoOcorrencia in motivosOcorrencia)
            {
                var clonedRow = new Dictionary<string, object>();
                foreach (KeyValuePair<string, object> item in dataRow)
                {
                    if (item.Key == "PrimaryKey")
                    {
                        clonedRow.Add(item.Key, primaryKey);
                    }
                    else if (item.Key == "DescOcorrencia")
                    {
                        clonedRow.Add(item.Key, new TextRenderer().Renderize($"{motivoOcorrencia.Codigo} - {motivoOcorrencia.Descricao}"));
                    }
                    else if (item.Key == "Tipo")
                    {
                        clonedRow.Add(item.Key, new EnumRenderer().Renderize(TipoOcorrenciaRetornoEnum.Motivo));
                    }
                    else
                    {
                        clonedRow.Add(item.Key, string.Empty);
                    }
                }

                // Stored under its own index so it is not confused with the parent row.
                this.gridRetornoArquivoData.Add(FormaterUtils.FormatInteger(primaryKey), clonedRow);

                // Cria um novo dictionary com os complementos para indicar quais os recursos alternativos do banco para atender a requisição.
                var boletoRetornoRecebimentoArgs = new BoletoRetornoRecebimentoArgs
                {
                    Boleto = processarBoletoRetornoArgs.BoletoRetornoRecebimentoArgs.Boleto,
                    DataExtrato = processarBoletoRetornoArgs.BoletoRetornoRecebimentoArgs.DataExtrato,
                    DataOcorrencia = processarBoletoRetornoArgs.BoletoRetornoRecebimentoArgs.DataOcorrencia,
                    CodigoOcorrencia = motivoOcorrencia.Codigo,
                    DescricaoOcorrencia = motivoOcorrencia.Descricao,
                    TipoOcorrencia = TipoOcorrenciaRetornoEnum.Motivo,
                    NossoNumero = nossoNumero
                };

                // The log key joins the parent's key and the motive code, such as "12345/03", so
                // several motives of one record stay separate. NossoNumero is set so the saved
                // item still carries the plain nosso número.
                this.boletosParaLogDict.AddUnique(processarBoletoRetornoArgs.PrimaryKey + "/" + motivoOcorrencia.Codigo, boletoRetornoRecebimentoArgs);
                // Advancing the shared counter keeps motive indexes unique across the whole file.
                primaryKey++;
            }
        }

        #endregion

        /// <summary>
        /// Retorna o Master da Pagina
        /// </summary>
        public new Gui.Master.Pages.WMGenericBase Master
        {
            // Casts the page's master to WMGenericBase; a page on a different master type would
            // throw here.
            get { return (Gui.Master.Pages.WMGenericBase)this.Page.Master; }
        }
    }
}
