/*
 * Plugs boleto-specific behaviour into a shared receivables-insertion master page, then records
 * the boletos the user has prepared. On every load the page gives the master its parcel grid,
 * value box and alter button, and subscribes handlers for preparing controls, validating, filling
 * the grid, selecting and altering rows, and inserting. Filling the grid generates parcel
 * documents and wraps each in a boleto parcel row. The user then edits a selected row's due date,
 * reference and notes. Insertion saves, in one transaction, the operation, inclusion record,
 * receipt operation, contract document and boleto contract, and then each parcel with its boleto.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Contracts;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages;
using PelnoDex.Web.UI.Utils;
using Veltatec.Data;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Business.Operacoes.Financeiro;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Boleto
{
    public partial class FrmInserirBoletos : WPGenerica
    {
        /// <summary>
        /// The wiring runs on every request, postbacks included, because the page and master
        /// objects that hold these event subscriptions are rebuilt for each request.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);


            // Editor lengths come from the mapped column sizes, so typed text cannot exceed what
            // the parcel columns hold.
            this.SetControlsMaxLength();


            this.Master.PanelTitulo.Title = "BOLETO";

            this.Master.BtnAlterar = btnAlterar;
            this.Master.TxtValorParcela = txtValorParcela;
            this.Master.GridParcelas = this.GridBoletoParcelasReceber;            
            this.Master.PrepareControls += PrepareControls;
            this.Master.GridParcelasRowSelect += GridBoletoParcelas_RowSelect;
            this.Master.AlterarParcelaClick += GridBoletoParcelas_Alterar;
            this.Master.ConfirmarClick += GridBoletoParcelas_Confirmar;
            this.Master.GridParcelasFillData += GridBoletoParcelas_FillData;
            this.Master.InserirPacelas += GridBoletoParcelas_InserirBoletos;
            this.Master.ValidateForm += ValidateForm;

            // The new instance serves only to name the MeioPagamento.Id path inside the lambda;
            // the prefilter limits the payment-form search to the boleto payment means.
            var formaPagamento = new FinanceiroFormaPagamentoVO();
            this.Master.TxtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Id, MeioPagamentoEnum.Boleto, false);
            this.Master.TxtObservacao.NextComponentFocus = this.Master.BtnLancar;

            // The receipt flag and default cost centre are set only on the first request. The flag
            // is set when the IsRecebimento key is present at all, whatever its value, even an
            // empty one.
            if (!IsPostBack)
            {
                var querystring = this.Page.Request.QueryString;
                if (querystring["IsRecebimento"] != null)
                {
                    this.Master.IsRecebimento = true;
                }

                var empresa = PageUtils.GetEmpresaLogada(this.Page);

                if (this.Master.IsRecebimento)
                {
                    // In receipt mode the cost centre is pre-filled from the company's financial
                    // preferences.
                    FinanceiroCentroCustoVO centroCusto = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoRecebimentoBoleto(empresa);
                    this.Master.txtCentroCusto.SearchEntity(centroCusto);
                }
            }
        }

        /// <summary>
        /// Never returns false: it either returns true or throws, moving focus to the cedente field
        /// first so the user lands on it after the error.
        /// </summary>
        private bool ValidateForm()
        {
            FinanceiroCedenteVO cedenteSelecionado = this.txtCedente.GetEntity<FinanceiroCedenteVO>();

            if (cedenteSelecionado == null)
            {
                this.txtCedente.Focus();
                throw new Exception("É necessário selecionar um cedente.");
            }

            return true;
        }

        /// <summary>
        /// Binds the cedente search field to its entity, its name display box and its lookup page;
        /// any failure is shown as an application error rather than rethrown.
        /// </summary>
        protected void PrepareControls()
        {
            try
            {
                FinanceiroCedenteVO cedente = new FinanceiroCedenteVO();
                this.txtCedente.SetDataColumn(() => cedente);
                this.txtCedente.DefaultTextControl = this.txtCedenteName;

                this.txtCedente.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCedente.aspx";
                this.txtCedente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtCedente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }



        #region Eventos do UC GridBoletoParcelas

      

        /// <summary>
        /// The cast assumes the grid holds BoletoParcelaReceberVO rows. The selected row's parcel
        /// document values are copied into the editors so they can be changed and written back by
        /// GridBoletoParcelas_Alterar.
        /// </summary>
        protected void GridBoletoParcelas_RowSelect(PelnoDexEntity argEntity)
        {
            var boletoParcela = (BoletoParcelaReceberVO)argEntity;

            txtDataVencimento.SetTextValue(boletoParcela.DocumentoParcelaReceber.DataVencimento);
            txtReferenciaParcela.Text = boletoParcela.DocumentoParcelaReceber.Referencia;
            txtObservacoesParcela.Text = boletoParcela.DocumentoParcelaReceber.Observacoes;
        }

        /// <summary>
        /// Mirror of the row-select handler: it writes the editor values back onto the same parcel
        /// document instance held by the grid.
        /// </summary>
        private void GridBoletoParcelas_Alterar(PelnoDexEntity argEntity)
        {
            var boletoParcela = (BoletoParcelaReceberVO)argEntity;

            boletoParcela.DocumentoParcelaReceber.DataVencimento = this.txtDataVencimento.GetDateTime().ToDateTime();
            boletoParcela.DocumentoParcelaReceber.Referencia = txtReferenciaParcela.Text;
            boletoParcela.DocumentoParcelaReceber.Observacoes = txtObservacoesParcela.Text;
        }

        /// <summary>
        /// Confirmation always succeeds; there is no boleto-specific check on the list.
        /// </summary>
        private bool GridBoletoParcelas_Confirmar(List<PelnoDexEntity> entityList)
        {
            return true;
        }

        /// <summary>
        /// The business layer builds the parcel documents from the master's arguments, and Cliente
        /// must be non-null because its DiaVencimento is read here. The documents are wrapped as
        /// boleto parcels for the grid, yet the plain document list is what gets returned to the
        /// master.
        /// </summary>
        protected List<DocumentoParcelaReceberVO> GridBoletoParcelas_FillData(ContasReceberParcelasEventArgs contasReceberParcelasArgs)
        {

            var listParcelas = ContaReceberDocumentoParcelaBusiness.GerarDocumentoParcelas(contasReceberParcelasArgs.Empresa,
                                                                                            contasReceberParcelasArgs.FormaPagamento,
                                                                                            contasReceberParcelasArgs.Valor,
                                                                                            contasReceberParcelasArgs.Referencia,
                                                                                            contasReceberParcelasArgs.Observacao,
                                                                                            contasReceberParcelasArgs.QuantidadeParcelas,
                                                                                            contasReceberParcelasArgs.PrimeiroVencimento,
                                                                                            contasReceberParcelasArgs.DataEmissao,
                                                                                            contasReceberParcelasArgs.Cliente.DiaVencimento,
                                                                                            contasReceberParcelasArgs.Portador);

            var listParcelasBoleto = ContaReceberBoletoBusiness.GerarBoletoParcelas(listParcelas);

            // Grid keys are 1-based position strings: three parcels are added as "1", "2" and "3".
            int index = 1;
            foreach (var item in listParcelasBoleto)
            {
                this.GridBoletoParcelasReceber.EntityGridUnpersistent.AddGrid(Convert.ToString(index), item);
                index++;
            }

            return listParcelas;
        }

        

        /// <summary>
        /// Persists the parcels currently in the grid. Every save shares one entity manager and
        /// transaction; any exception rolls back and is rethrown, so the success message appears
        /// only after a commit.
        /// </summary>
        protected void GridBoletoParcelas_InserirBoletos(ContasReceberParcelasEventArgs contasReceberParcelasArgs)
        {
            FinanceiroFormaPagamentoVO formaPagamento = contasReceberParcelasArgs.FormaPagamento;
            ClienteVW cliente = contasReceberParcelasArgs.Cliente;
            EmpresaVO empresa = contasReceberParcelasArgs.Empresa;
            UsuarioVO usuario = contasReceberParcelasArgs.Usuario;
            FinanceiroCentroCustoVO centroCusto = contasReceberParcelasArgs.CentroCusto;
            int qtdeParcelas = contasReceberParcelasArgs.QuantidadeParcelas;
            string referencia = contasReceberParcelasArgs.Referencia;
            string observacao = contasReceberParcelasArgs.Observacao;

            var operacao = contasReceberParcelasArgs.Operacao;

            FinanceiroCedenteVO cedente = txtCedente.GetEntity<FinanceiroCedenteVO>();

            var boletoParcelas = GridBoletoParcelasReceber.GetEntityList<BoletoParcelaReceberVO>();
            // The grid row count replaces the requested count: if the arguments asked for 3
            // parcels but the grid holds 2, then 2 is used.
            qtdeParcelas = boletoParcelas.Count;


            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    DocumentoRecebimentoVO recebimentoOrigem = null;

                    var tipoOperacao = TipoOperacaoFinanceiraEnum.InclusaoBoletoReceber;

                    // With no operation key on the master, a new operation is generated and saved.
                    // Otherwise the operation from the arguments is reused and a receipt document
                    // for it, in the same company, is looked up.
                    if (string.IsNullOrEmpty(this.Master.OperacaoPrimaryKey))
                    {
                        operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                        operacao.Descricao = "Inclusão de Boletos a Receber";

                        em.Save(operacao);
                    }
                    else
                    {
                        recebimentoOrigem = new DocumentoRecebimentoVO();
                        recebimentoOrigem = EntityUtils.GetEntityByCriteria(em, recebimentoOrigem, () => recebimentoOrigem.Operacao.Id == operacao.Id, () => recebimentoOrigem.Operacao.Empresa.Id == operacao.Empresa.Id);
                        if (recebimentoOrigem != null)
                        {
                            // A matching receipt document switches the type to Recebimento and
                            // later becomes each parcel's origin; without one the origin stays
                            // null.
                            tipoOperacao = TipoOperacaoFinanceiraEnum.Recebimento;
                        }
                    }

                    BoletoReceberOperacaoInclusaoVO operacaoInclusao = new BoletoReceberOperacaoInclusaoVO();
                    // At most one inclusion record per operation: an existing one is reused,
                    // otherwise one is created, flagged Persisted = true and saved.
                    operacaoInclusao = EntityUtils.GetEntityByCriteria(em, operacaoInclusao, () => operacaoInclusao.Operacao.Id == operacao.Id, () => operacaoInclusao.Operacao.Empresa.Id == operacao.Empresa.Id);
                    if (operacaoInclusao == null)
                    {
                        operacaoInclusao = new BoletoReceberOperacaoInclusaoVO();
                        operacaoInclusao.Operacao = operacao;
                        operacaoInclusao.Persisted = true;

                        em.Save(operacaoInclusao);
                    }

                    // The receipt operation's value is the sum of ValorCapitalTotal over the grid
                    // parcels, so parcels of 100 and 150 give 250.
                    var operacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(operacao,
                                                                                                    formaPagamento,
                                                                                                    boletoParcelas.Select(x => x.DocumentoParcelaReceber).Sum(x => x.ValorCapitalTotal),
                                                                                                    tipoOperacao,
                                                                                                    TipoOperacaoFinanceiraEnum.InclusaoBoletoReceber,
                                                                                                    0,
                                                                                                    0);

                    // Parcel count and spacing are only recorded when the payment form uses
                    // maximum parcels; otherwise they keep whatever GerarOperacaoRecebimento set.
                    if (formaPagamento.UsaMaxParcelas)
                    {
                        operacaoRecebimento.QuantidadeParcelas = qtdeParcelas;
                        operacaoRecebimento.DiasEntreParcelas = formaPagamento.DiasEntreParcelas;
                    }

                    operacaoRecebimento.Persisted = contasReceberParcelasArgs.Persisted;

                    em.Save(operacaoRecebimento);

                    DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();
                    // This lookup uses the overload without the entity manager, unlike the
                    // criteria lookups above that run through em.
                    documentoSituacao = EntityUtils.GetEntityByCriteria(documentoSituacao, () => documentoSituacao.Id == 1);

                    // The contract document is built from the parcel documents in the grid and
                    // must be saved before the boleto contract and parcels that reference it.
                    DocumentoContratoReceberVO documentoContratoReceber = ContaReceberDocumentoParcelaBusiness.GerarDocumento(boletoParcelas.Select(x => x.DocumentoParcelaReceber).ToList(), operacaoRecebimento, empresa, cliente);
                    documentoContratoReceber.Referencia = referencia;
                    documentoContratoReceber.Observacao = observacao;
                    documentoContratoReceber.Situacao = documentoSituacao;
                    documentoContratoReceber.Persisted = contasReceberParcelasArgs.Persisted;

                    em.Save(documentoContratoReceber);

                    var boletoContratoReceber = new BoletoContratoReceberVO();
                    boletoContratoReceber.DocumentoContratoReceber = documentoContratoReceber;
                    boletoContratoReceber.Persisted = contasReceberParcelasArgs.Persisted;

                    em.Save(boletoContratoReceber);

                    // Each grid parcel is linked to the origin receipt, cedente, receipt
                    // operation, its operation, cost centre and contract, and typed as a boleto.
                    // The daily interest rate is read from preferences once per parcel.
                    foreach (var boletoParcelaReceber in boletoParcelas)
                    {
                        boletoParcelaReceber.DocumentoParcelaReceber.DocumentoRecebimentoOrigem = recebimentoOrigem;
                        boletoParcelaReceber.Cedente = cedente;
                        boletoParcelaReceber.DocumentoParcelaReceber.OperacaoRecebimento = operacaoRecebimento;
                        boletoParcelaReceber.DocumentoParcelaReceber.OperacaoGeradora = operacaoRecebimento.Operacao;
                        boletoParcelaReceber.DocumentoParcelaReceber.CentroCusto = centroCusto;
                        boletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber = documentoContratoReceber;
                        boletoParcelaReceber.DocumentoParcelaReceber.Tipo = DocumentoTipoEnum.Boleto;
                        boletoParcelaReceber.DocumentoParcelaReceber.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(empresa);

                        boletoParcelaReceber.DocumentoParcelaReceber.Persisted = contasReceberParcelasArgs.Persisted;
                        // The document number is generated from the parcel after all its links are
                        // set, and the financial register is assigned before the parcel document
                        // is saved.
                        boletoParcelaReceber.DocumentoParcelaReceber.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(boletoParcelaReceber.DocumentoParcelaReceber);
                        FinanceiroBusiness.AtribuirRegistroFinanceiro(em, empresa, boletoParcelaReceber.DocumentoParcelaReceber);


                        // The parcel document is saved before GerarBoleto runs and before the
                        // boleto parcel that points to it is saved.
                        em.Save(boletoParcelaReceber.DocumentoParcelaReceber);

                        ContaReceberBoletoBusiness.GerarBoleto(em, boletoParcelaReceber);

                        boletoParcelaReceber.BoletoContratoReceber = boletoContratoReceber;
                        boletoParcelaReceber.Persisted = contasReceberParcelasArgs.Persisted;

                        em.Save(boletoParcelaReceber);
                    }

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            // Reached only when the transaction committed, because any failure above is rethrown
            // after rollback.
            ControlUtils.ShowMessageBox("Boletos(s) incluida(s) com sucesso!");
        }
        #endregion


        /// <summary>
        /// The new instance is used only to name the property paths whose column attributes supply
        /// the size limits.
        /// </summary>
        public void SetControlsMaxLength()
        {
            BoletoParcelaReceberVO boletoParcela = new BoletoParcelaReceberVO();

            txtObservacoesParcela.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => boletoParcela.DocumentoParcelaReceber.Observacoes).StringMaxSize;
            txtReferenciaParcela.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => boletoParcela.DocumentoParcelaReceber.Referencia).StringMaxSize;
        }

        /// <summary>
        /// Typed access to the master page; the explicit cast throws if the page is hosted by any
        /// other master type.
        /// </summary>
        public WMContaReceberInserir Master
        {
            get
            {
                return (WMContaReceberInserir)this.Page.Master;
            }
        }
    }
}
