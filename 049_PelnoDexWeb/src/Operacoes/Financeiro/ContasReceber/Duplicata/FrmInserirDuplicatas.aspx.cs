/*
 * Builds and saves receivable duplicatas from a form that works inside the WMContaReceberInserir
 * master page. The master owns the shared fields and raises events that this page handles.
 * FillData generates the parcels into the grid. RowSelect and Alterar copy a selected parcel's due
 * date, reference and observations to and from the edit fields. InserirPacelas saves the
 * operation, the receiving operation, the contract and every grid parcel in one transaction. The
 * IsRenegociada and IsRecebimento query-string keys change how the parcels are marked and which
 * cost center is filled in.
 */
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ext.Net;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Utils;
using Veltatec.Data.Framework.Util;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Enums;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Duplicata
{
    public partial class FrmInserirDuplicatas : WPGenerica
    {
        /// <summary>
        /// Read again from the query string on every load, postbacks included. When the key is
        /// absent it stays false, and when true every parcel saved by the insert handler is flagged
        /// as renegotiated.
        /// </summary>
        public bool IsRenegociada { get; set; }

        /// <summary>
        /// Hands the edit controls and the parcel grid to the master and subscribes the handlers.
        /// The page instance is new on each request, so this wiring must run on every load before
        /// the master raises any event.
        /// </summary>
        protected override void Page_Load(object sender, System.EventArgs e)
        {
            base.Page_Load(sender,e);
            // Done before anything else so the length limits are in place on every request.
            SetControlsMaxLength();

            this.Master.PanelTitulo.Title = "DUPLICATA";

            this.Master.BtnAlterar = btnAlterar;
            this.Master.TxtValorParcela = txtValorParcela;

            this.Master.GridParcelas = GridDuplicataParcelasReceber;

            this.Master.GridParcelasRowSelect += GridDuplicataParcelas_RowSelect;
            this.Master.AlterarParcelaClick += GridDuplicataParcelas_Alterar;

            this.Master.GridParcelasFillData += GridDuplicataParcelas_FillData;
            this.Master.InserirPacelas += GridDuplicataParcelas_InserirDuplicatas; 

            var formaPagamento = new FinanceiroFormaPagamentoVO();
            // formaPagamento is never filled; it only names, inside the lambda, the property that
            // the lookup is filtered on, so the lookup offers only payment forms whose payment
            // means is Duplicata.
            this.Master.TxtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Id, MeioPagamentoEnum.Duplicata, false);

            string isRenegociada = this.Page.Request.QueryString["IsRenegociada"];
            
            if (isRenegociada != null)
            {
                // The value goes through the ToBoolean extension, so its parsing rules decide
                // values such as "1" or "yes".
                IsRenegociada = isRenegociada.ToBoolean();
            }
            
            // The defaults below are applied only on the first request, so a cost center the user
            // picks later is not overwritten on postback.
            if (!IsPostBack)
            {
                System.Collections.Specialized.NameValueCollection QueryStrings = this.Page.Request.QueryString;
                
                // Only the presence of the key counts: any value, even an empty one, turns on
                // IsRecebimento.
                if (QueryStrings["IsRecebimento"] != null)
                {
                    this.Master.IsRecebimento = true;
                }

                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

                if (this.Master.IsRecebimento)
                {
                    // Fills the master's cost-center field with the company's preferred cost
                    // center for duplicatas received.
                    FinanceiroCentroCustoVO centroCusto = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoRecebimentoDuplicata(empresa);
                    this.Master.txtCentroCusto.SearchEntity(centroCusto);
                }
            }
        }
        
        #region Events

        /// <summary>
        /// Loads the selected parcel into the edit fields and is the counterpart of
        /// GridDuplicataParcelas_Alterar, which writes the same three fields back.
        /// </summary>
        protected void GridDuplicataParcelas_RowSelect(PelnoDexEntity argEntity)
        {
            DuplicataParcelaReceberVO parcela = (DuplicataParcelaReceberVO) argEntity;
            this.txtDataVencimento.SetTextValue(parcela.DocumentoParcelaReceber.DataVencimento);
            this.txtReferenciaParcela.Text = parcela.DocumentoParcelaReceber.Referencia;
            this.txtObservacoesParcela.Text = parcela.DocumentoParcelaReceber.Observacoes;
        }

        /// <summary>
        /// Changes only the due date, reference and observations of the selected parcel in place.
        /// The value is edited through txtValorParcela, which the master owns.
        /// </summary>
        private void GridDuplicataParcelas_Alterar(PelnoDexEntity argEntity)
        {
            DuplicataParcelaReceberVO parcela = (DuplicataParcelaReceberVO) argEntity;
            parcela.DocumentoParcelaReceber.DataVencimento = this.txtDataVencimento.GetDateTime().ToDateTime();
            parcela.DocumentoParcelaReceber.Referencia = this.txtReferenciaParcela.Text;
            parcela.DocumentoParcelaReceber.Observacoes = this.txtObservacoesParcela.Text;
            
        }

        /// <summary>
        /// Generates generic document parcels from the master's arguments and wraps each one as a
        /// duplicata parcel in the grid. It returns the generic list so the master can use it too.
        /// </summary>
        protected List<DocumentoParcelaReceberVO> GridDuplicataParcelas_FillData(ContasReceberParcelasEventArgs contasReceberParcelasArgs)
        {
            try
            {
                // Cliente must be non-null here, because its DiaVencimento is read inside the
                // argument list.
                List<DocumentoParcelaReceberVO> duplicataParcela = ContaReceberDocumentoParcelaBusiness.GerarDocumentoParcelas(contasReceberParcelasArgs.Empresa, contasReceberParcelasArgs.FormaPagamento, contasReceberParcelasArgs.Valor, contasReceberParcelasArgs.Referencia, contasReceberParcelasArgs.Observacao, contasReceberParcelasArgs.QuantidadeParcelas, contasReceberParcelasArgs.PrimeiroVencimento, contasReceberParcelasArgs.DataEmissao, contasReceberParcelasArgs.Cliente.DiaVencimento, contasReceberParcelasArgs.Portador);

                List<DuplicataParcelaReceberVO> parcelaCheques = ContaReceberDuplicataBusiness.GerarDuplicataParcelas(duplicataParcela);
                int row = 1;
                foreach (DuplicataParcelaReceberVO parcela in parcelaCheques)
                {
                    // Rows get 1-based string keys; for example, three generated parcels are
                    // stored under "1", "2" and "3".
                    this.GridDuplicataParcelasReceber.EntityGridUnpersistent.AddGrid(Convert.ToString(row), parcela);
                    row++;
                }                

                return duplicataParcela;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Persists what the grid currently holds, not what the arguments describe, so edits made
        /// through Alterar are saved.
        /// </summary>
        protected void GridDuplicataParcelas_InserirDuplicatas(ContasReceberParcelasEventArgs contasReceberParcelasArgs)
        {
            OperacaoVO operacao = contasReceberParcelasArgs.Operacao;

            FinanceiroFormaPagamentoVO formaPagamento = contasReceberParcelasArgs.FormaPagamento;
            PelnoDex.Domain.Entities.Cadastro.Cliente.Views.ClienteVW cliente = contasReceberParcelasArgs.Cliente;
            EmpresaVO empresa = contasReceberParcelasArgs.Empresa;
            UsuarioVO usuario = contasReceberParcelasArgs.Usuario;
            FinanceiroCentroCustoVO centroCusto = contasReceberParcelasArgs.CentroCusto;
            int qtdeParcelas = contasReceberParcelasArgs.QuantidadeParcelas; ;
            string referencia = contasReceberParcelasArgs.Referencia; 
            string observacao = contasReceberParcelasArgs.Observacao; 
            bool Persisted = contasReceberParcelasArgs.Persisted;
            
            List<DuplicataParcelaReceberVO> parcelas = GridDuplicataParcelasReceber.GetEntityList<DuplicataParcelaReceberVO>();
            // The grid decides the count. For example, if the arguments ask for 3 parcels but the
            // grid holds 2, the receiving operation records 2.
            qtdeParcelas = parcelas.Count;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    DocumentoRecebimentoVO recebimentoOrigem = null;
                    TipoOperacaoFinanceiraEnum tipoOperacaoFinanceira = TipoOperacaoFinanceiraEnum.InclusaoDuplicataReceber;

                    // With no operation key a new operation is created and saved. Otherwise the
                    // operation from the arguments is reused, and a receiving document linked to
                    // it becomes each parcel's origin and switches the financial type to
                    // Recebimento.
                    if (String.IsNullOrEmpty(this.Master.OperacaoPrimaryKey))
                    {
                        operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                        operacao.Descricao = "Inclusão de Duplicatas a Receber";
                        operacao.Persisted = Persisted;

                        em.Save(operacao);
                    }
                    else
                    {
                        recebimentoOrigem = new DocumentoRecebimentoVO();

                        recebimentoOrigem = em.GetEntityByCriteria<DocumentoRecebimentoVO>(recebimentoOrigem,
                            () => recebimentoOrigem.Operacao.Id == operacao.Id,
                            () => recebimentoOrigem.Operacao.Empresa.Id == operacao.Empresa.Id);

                        if (recebimentoOrigem != null) tipoOperacaoFinanceira = TipoOperacaoFinanceiraEnum.Recebimento; 
                        if (recebimentoOrigem != null) em.Save(recebimentoOrigem);
                    }

                    DuplicataReceberOperacaoInclusaoVO operacaoInclusao = new DuplicataReceberOperacaoInclusaoVO();
                    operacaoInclusao = em.GetEntityByCriteria<DuplicataReceberOperacaoInclusaoVO>(operacaoInclusao,
                        () => operacaoInclusao.Operacao.Id == operacao.Id,
                        () => operacaoInclusao.Operacao.Empresa.Id == operacao.Empresa.Id);

                    // Reuses an existing inclusion record for the operation, or creates one.
                    // Unlike the other records, it is always marked Persisted = true.
                    if(operacaoInclusao == null)
                    {
                        operacaoInclusao = new DuplicataReceberOperacaoInclusaoVO();
                        operacaoInclusao.Operacao = operacao;
                        operacaoInclusao.Persisted = true;
                        em.Save(operacaoInclusao);
                    }

                    // The receiving operation's total is the sum of ValorCapitalTotal over the
                    // grid parcels; parcels of 100 and 150 give 250.
                    OperacaoRecebimentoVO operacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(operacao, formaPagamento, parcelas.Select(x => x.DocumentoParcelaReceber).Sum(x => x.ValorCapitalTotal), tipoOperacaoFinanceira, TipoOperacaoFinanceiraEnum.InclusaoDuplicataReceber, 0, 0);

                    // Installment count and spacing are stored only for payment forms that use a
                    // maximum number of parcels; otherwise the values from
                    // GerarOperacaoRecebimento stay.
                    if (formaPagamento.UsaMaxParcelas)
                    {
                        operacaoRecebimento.QuantidadeParcelas = qtdeParcelas;
                        operacaoRecebimento.DiasEntreParcelas = formaPagamento.DiasEntreParcelas;
                    }
                    operacaoRecebimento.Persisted = Persisted;

                    em.Save(operacaoRecebimento);

                    var documentoSituacao = new DocumentoSituacaoVO();
                    // The situation is loaded through EntityUtils rather than the transaction's
                    // manager, and the lookup is by the id of the Aberto enum value.
                    documentoSituacao = EntityUtils.GetEntityByCriteria<DocumentoSituacaoVO>(documentoSituacao,
                        () => documentoSituacao.Id == (int?) DocumentoSituacaoEnum.Aberto);

                    DocumentoContratoReceberVO documentoContrato = ContaReceberDocumentoParcelaBusiness.GerarDocumento(parcelas.Select(x => x.DocumentoParcelaReceber).ToList(), operacaoRecebimento, empresa, cliente);
                    documentoContrato.Referencia = referencia;
                    documentoContrato.Observacao = observacao;
                    documentoContrato.Situacao = documentoSituacao;
                    documentoContrato.Persisted = Persisted;
                    
                    em.Save(documentoContrato);

                    var duplicataContrato = new DuplicataContratoReceberVO();
                    duplicataContrato.DocumentoContratoReceber = documentoContrato;
                    duplicataContrato.Persisted = Persisted;
                    em.Save(duplicataContrato);

                    // Each parcel's document is linked to the origin (null for a new operation),
                    // the receiving operation, the cost center and the contract before its number
                    // is generated and before AtribuirRegistroFinanceiro runs, so both of those
                    // calls see the completed parcel.
                    foreach (DuplicataParcelaReceberVO duplicataParcela in parcelas)
                    {
                        duplicataParcela.DocumentoParcelaReceber.DocumentoRecebimentoOrigem = recebimentoOrigem;
                        duplicataParcela.DocumentoParcelaReceber.OperacaoRecebimento = operacaoRecebimento;
                        duplicataParcela.DocumentoParcelaReceber.OperacaoGeradora = operacaoRecebimento.Operacao;
                        
                        duplicataParcela.DocumentoParcelaReceber.CentroCusto = centroCusto;

                        duplicataParcela.DocumentoParcelaReceber.DocumentoContratoReceber = documentoContrato;
                        duplicataParcela.DocumentoParcelaReceber.Tipo = DocumentoTipoEnum.Duplicata;
                        // The company's daily interest rate is read again for every parcel.
                        duplicataParcela.DocumentoParcelaReceber.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(empresa);
                        duplicataParcela.DocumentoParcelaReceber.Persisted = Persisted;

                        duplicataParcela.DocumentoParcelaReceber.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(duplicataParcela.DocumentoParcelaReceber);

                        if(IsRenegociada)
                        { 
                            duplicataParcela.DocumentoParcelaReceber.IsRenegociada = true;
                        }
                        
                        FinanceiroBusiness.AtribuirRegistroFinanceiro(em, empresa, duplicataParcela.DocumentoParcelaReceber);
                        // The document parcel is saved before the duplicata parcel that refers to
                        // it.
                        em.Save(duplicataParcela.DocumentoParcelaReceber);

                        duplicataParcela.DuplicataContratoReceber = duplicataContrato;

                        duplicataParcela.Persisted = Persisted;
                        em.Save(duplicataParcela);
                    }

                    em.CommitTransaction();
                }
                catch
                {
                    // Any failure rolls back every save made above and rethrows, so the success
                    // message is not shown.
                    em.RollbackTransaction();
                    throw;
                }

                ControlUtils.ShowMessageBox("Duplicata(s) incluida(s) com sucesso!");
            }
        }

        #endregion


        /// <summary>
        /// Seta o tamanho máximo dos campos que possui no formulário.
        /// </summary>
        public void SetControlsMaxLength()
        {
            // The new instance only names the property path. The limits come from the
            // StringMaxSize of the mapped column attributes.
            var chequeParcela = new DuplicataParcelaReceberVO();
            this.txtReferenciaParcela.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.DocumentoParcelaReceber.Referencia).StringMaxSize;
            this.txtObservacoesParcela.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.DocumentoParcelaReceber.Observacoes).StringMaxSize;
        }
        
        /// <summary>
        /// Gives typed access to the inserting master; a master of any other type makes the cast
        /// throw.
        /// </summary>
        public new WMContaReceberInserir Master
        {
            get { return (WMContaReceberInserir)base.Master; }
        }
    }
}
