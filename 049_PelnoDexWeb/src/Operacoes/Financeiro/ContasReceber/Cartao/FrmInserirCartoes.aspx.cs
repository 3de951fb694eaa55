/*
 * Builds the card-receivable insertion page, which runs inside a receivables master page and plugs
 * its own handlers into that master's hooks. These hooks cover preparing controls, filling the
 * installment grid, selecting and editing a row, validating, and inserting. The master supplies
 * the shared data (company, payment method, client, operation, cost centre) through
 * ContasReceberParcelasEventArgs. This page adds the card-specific fields: bank, card network,
 * card brand, authorization, document number, branch and account. Installments are first generated
 * into the GridCartaoParcelasReceber grid, may be edited there, and are then read back from the
 * grid and saved in a single transaction.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.Utils;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cartao;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Domain.Enums;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Cartao
{
    /// <summary>
    /// Page class whose behaviour is driven almost entirely by the master page's callbacks; it has
    /// no button handlers of its own for generating or saving.
    /// </summary>
    public class FrmInserirCartoes : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected Ext.Net.CompositeField cpfBanco;
        /// <summary>
        /// Bank search field; its chosen entity becomes the Banco of the card contract, and nothing
        /// on this page requires it to be filled.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtBanco;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtBancoDescricao;
        protected Ext.Net.CompositeField CompositeField1;
        /// <summary>
        /// Card network search field; it is the only card field whose emptiness blocks saving (see
        /// GridCartaoParcelas_Validate), and it feeds the card fee lookup.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtRedeCartao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtRedeCartaoDescricao;
        protected Ext.Net.CompositeField CompositeField2;
        /// <summary>
        /// Card brand search field; the chosen brand is stored on every installment and passed to
        /// the card fee lookup, possibly as null.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtBandeiraCartao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtBandeiraCartaoDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtAutorizacao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtNrDoc;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtAgencia;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtConta;
        protected Ext.Net.BorderLayout BorderLayout1;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel Panel3;
        /// <summary>
        /// Grid that holds the generated card installments; it is the source of truth at save time,
        /// since GridCartaoParcelas_InserirCartaos reads the list from here rather than from the
        /// event args.
        /// </summary>
        protected PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro.UcCartaoParcelaReceber GridCartaoParcelasReceber;
        protected Ext.Net.Panel pnlCartao;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlLeft;
        protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataVencimento;
        /// <summary>
        /// Installment value box handed to the master; this page itself never reads or writes it,
        /// unlike the date, reference and observation boxes.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorParcela;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtReferenciaParcela;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlRight;
        protected PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacoesParcela;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnAlterar;

        /// <summary>
        /// Wires this page into the master on every request and, on the first load only, applies
        /// the receipt mode and default cost centre.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Runs before anything else so the text boxes carry the column limits of the mapped
            // entity properties from the start.
            this.SetControlsMaxLength();

            this.Master.PanelTitulo.Title = "CARTÃO";
            // The master works with the edit button, value box and grid through these references,
            // so they must be assigned before it raises any of the hooks below.
            this.Master.BtnAlterar = this.btnAlterar;
            this.Master.TxtValorParcela = this.txtValorParcela;
            this.Master.GridParcelas = GridCartaoParcelasReceber;
            // Handlers are added on every request, postbacks included, because each request builds
            // a new page and master instance and the previous subscriptions are gone.
            this.Master.PrepareControls += new Action(PrepareControls);
            this.Master.GridParcelasRowSelect += new Action<PelnoDex.Domain.Contracts.PelnoDexEntity>(GridCartaoParcelas_RowSelect);
            this.Master.AlterarParcelaClick += new Action<PelnoDex.Domain.Contracts.PelnoDexEntity>(GridCartaoParcelas_Alterar);
            this.Master.GridParcelasFillData += new Func<ContasReceberParcelasEventArgs, List<PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO>>(GridCartaoParcelas_FillData);
            this.Master.InserirPacelas += new Action<ContasReceberParcelasEventArgs>(GridCartaoParcelas_InserirCartaos);
            this.Master.ValidateForm += new Func<bool>(GridCartaoParcelas_Validate);

            PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroFormaPagamentoVO formaPagamento = new PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroFormaPagamentoVO();
            // Narrows the master's payment-method search with a condition on MeioPagamento.Cartao;
            // the new instance only gives the lambda a typed target to refer to.
            this.Master.TxtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Cartao, true);
            if (!this.IsPostBack)
            {
                System.Collections.Specialized.NameValueCollection nvcParametros = this.Page.Request.QueryString;

                // Only presence is tested: any value, including an empty one or "false", puts the
                // master in receipt mode, and the flag is never set back to false here.
                if (nvcParametros["IsRecebimento"] != null)
                {
                    this.Master.IsRecebimento = true;
                }

                PelnoDex.Domain.Entities.Cadastro.Tabelas.EmpresaVO empresaLogada = UI.Utils.PageUtils.GetEmpresaLogada(this.Page);
                // In receipt mode the cost centre field is prefilled with the company's preferred
                // cost centre for card receipts, looked up for the logged-in company.
                if (this.Master.IsRecebimento)
                {
                    PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroCentroCustoVO entityCentroCusto = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoRecebimentoCartao(empresaLogada);
                    this.Master.txtCentroCusto.SearchEntity(entityCentroCusto);
                }
            }
        }

        /// <summary>
        /// Never returns false: it either returns true or throws, so the master must treat an
        /// exception as a failed validation. Bank and brand are not checked and may stay empty.
        /// </summary>
        protected bool GridCartaoParcelas_Validate()
        {
            //----------FORMA DE PAGAMENTO-----------
            PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroRedeCartaoVO RedeCartao = this.txtRedeCartao.GetEntity<PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroRedeCartaoVO>();
            if (RedeCartao == null)
            {
                // Focus is set before throwing so the cursor lands on the missing field once the
                // error is shown.
                this.txtRedeCartao.Focus();
                throw new Exception("É necessários selecionar a rede do cartão.");
            }
            return true;

        }

        /// <summary>
        /// Called by the master through its PrepareControls hook. It configures the three search
        /// fields the same way: bound entity type, description box, lookup page URL, and
        /// trigger-click and special-key handlers.
        /// </summary>
        protected void PrepareControls()
        {
            try
            {
                //Banco
                PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroBancoVO Banco = new PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroBancoVO();
                // The new Banco instance only gives SetDataColumn a typed expression, and the same
                // pattern is used for Rede and Bandeira below.
                this.txtBanco.SetDataColumn(() => Banco);
                this.txtBanco.DefaultTextControl = this.txtBancoDescricao;
                this.txtBanco.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroBanco.aspx";
                this.txtBanco.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtBanco.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                
                //Rede do Cartão
                PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroRedeCartaoVO Rede = new PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroRedeCartaoVO();
                this.txtRedeCartao.SetDataColumn(() => Rede);
                this.txtRedeCartao.DefaultTextControl = this.txtRedeCartaoDescricao;
                this.txtRedeCartao.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroRedeCartao.aspx";
                // Network and brand searches only offer records with Inativo false; the bank
                // search has no such filter.
                this.txtRedeCartao.AddPreFilter(() => Rede.Inativo == false);
                this.txtRedeCartao.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtRedeCartao.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                //Bandeira
                PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroBandeiraCartaoVO Bandeira = new PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroBandeiraCartaoVO();
                this.txtBandeiraCartao.SetDataColumn(() => Bandeira);
                this.txtBandeiraCartao.DefaultTextControl = this.txtBandeiraCartaoDescricao;
                this.txtBandeiraCartao.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroBandeiraCartao.aspx";
                this.txtBandeiraCartao.AddPreFilter(() => Bandeira.Inativo == false);
                this.txtBandeiraCartao.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtBandeiraCartao.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                
            }
            catch (Exception ex)
            {
                // Setup errors are shown to the user and swallowed, so the page keeps loading with
                // whichever fields were configured before the failure.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Fills the edit boxes from the selected grid row. The entity must be a
        /// CartaoParcelaReceberVO, otherwise the cast throws InvalidCastException. Only the due
        /// date, reference and observations are copied.
        /// </summary>
        protected void GridCartaoParcelas_RowSelect(PelnoDex.Domain.Contracts.PelnoDexEntity argEntity)
        {
            PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao.CartaoParcelaReceberVO cartaoParcelaReceber = (PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao.CartaoParcelaReceberVO)argEntity;
            this.txtDataVencimento.SetTextValue(cartaoParcelaReceber.DocumentoParcelaReceber.DataVencimento);
            this.txtReferenciaParcela.Text = cartaoParcelaReceber.DocumentoParcelaReceber.Referencia;
            this.txtObservacoesParcela.Text = cartaoParcelaReceber.DocumentoParcelaReceber.Observacoes;
        }

        /// <summary>
        /// Writes the edit boxes back into the selected row's installment document, the reverse of
        /// GridCartaoParcelas_RowSelect, and it only touches the same three fields. The change is
        /// made in the entity object held by the grid and is not saved until insertion.
        /// </summary>
        private void GridCartaoParcelas_Alterar(PelnoDex.Domain.Contracts.PelnoDexEntity argEntity)
        {
            PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao.CartaoParcelaReceberVO cartaoParcelaReceber = (PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao.CartaoParcelaReceberVO)argEntity;
            // The date box value goes through ConvertibleUtils.ToDateTime because DataVencimento
            // is assigned a DateTime rather than the box's own return type.
            cartaoParcelaReceber.DocumentoParcelaReceber.DataVencimento = ConvertibleUtils.ToDateTime(this.txtDataVencimento.GetDateTime());
            cartaoParcelaReceber.DocumentoParcelaReceber.Referencia = this.txtReferenciaParcela.Text;
            cartaoParcelaReceber.DocumentoParcelaReceber.Observacoes = this.txtObservacoesParcela.Text;
        }

        /// <summary>
        /// Generates the generic receivable installments from the master's arguments, wraps them as
        /// card installments, and adds each one to the unpersisted grid. The generic list is
        /// returned to the master.
        /// </summary>
        protected List<PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO> GridCartaoParcelas_FillData(ContasReceberParcelasEventArgs contasReceberParcelasArgs)
        {
            // The client's DiaVencimento is passed along with the first due date, so Cliente must
            // not be null when the master raises this hook.
            List<PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO> listParcelasReceber = ContaReceberDocumentoParcelaBusiness.GerarDocumentoParcelas(contasReceberParcelasArgs.Empresa,
                                                                                                                                                                                                                                                                                                                                    contasReceberParcelasArgs.FormaPagamento,
                                                                                                                                                                                                                                                                                                                                    contasReceberParcelasArgs.Valor,
                                                                                                                                                                                                                                                                                                                                    contasReceberParcelasArgs.Referencia,
                                                                                                                                                                                                                                                                                                                                    contasReceberParcelasArgs.Observacao,
                                                                                                                                                                                                                                                                                                                                    contasReceberParcelasArgs.QuantidadeParcelas,
                                                                                                                                                                                                                                                                                                                                    contasReceberParcelasArgs.PrimeiroVencimento,
                                                                                                                                                                                                                                                                                                                                    contasReceberParcelasArgs.DataEmissao,
                                                                                                                                                                                                                                                                                                                                    contasReceberParcelasArgs.Cliente.DiaVencimento,
                                                                                                                                                                                                                                                                                                                                    contasReceberParcelasArgs.Portador);
            //PARCELAS DA COBRANÇA DO CARTÃO
            List<PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao.CartaoParcelaReceberVO> listaCartaoParcela = ContaReceberCartaoBusiness.GerarCartaoParcelas(listParcelasReceber);

            // Grid keys are the 1-based position as text: three generated installments are added
            // under "1", "2" and "3".
            int count = 1;
            foreach (PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao.CartaoParcelaReceberVO item in listaCartaoParcela)
            {
                this.GridCartaoParcelasReceber.EntityGridUnpersistent.AddGrid(Convert.ToString(count), item);
                count++;
            }

            return listParcelasReceber;
        }

        /// <summary>
        /// Saves the card receivable inside one transaction. It resolves the operation, ensures an
        /// inclusion record exists, and creates a receiving operation, a contract document and a
        /// card contract. It then saves each grid installment with its document. Any exception
        /// rolls everything back and is rethrown, and the success message is only shown after
        /// commit.
        /// </summary>
        protected void GridCartaoParcelas_InserirCartaos(ContasReceberParcelasEventArgs contasReceberParcelasArgs)
        {
            // OBJETOS COMUNS
            PelnoDex.Domain.Entities.Operacao.Generic.OperacaoVO operacao;
            PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroFormaPagamentoVO formaPagamento;
            PelnoDex.Domain.Entities.Cadastro.Cliente.Views.ClienteVW cliente;
            PelnoDex.Domain.Entities.Cadastro.Tabelas.EmpresaVO empresa = contasReceberParcelasArgs.Empresa;
            PelnoDex.Domain.Entities.Cadastro.Seguranca.UsuarioVO usuario;
            PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroCentroCustoVO centroCusto;
            int quantidadeParcelas = contasReceberParcelasArgs.QuantidadeParcelas;
            String referencia = contasReceberParcelasArgs.Referencia;
            String observacao = contasReceberParcelasArgs.Observacao;

            formaPagamento = contasReceberParcelasArgs.FormaPagamento;
            cliente = contasReceberParcelasArgs.Cliente;
            usuario = contasReceberParcelasArgs.Usuario;
            operacao = contasReceberParcelasArgs.Operacao;
            centroCusto = contasReceberParcelasArgs.CentroCusto;

            PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroRedeCartaoVO rede = this.txtRedeCartao.GetEntity<PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroRedeCartaoVO>();
            PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroBandeiraCartaoVO bandeira = this.txtBandeiraCartao.GetEntity<PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroBandeiraCartaoVO>();
            PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroBancoVO banco = this.txtBanco.GetEntity<PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroBancoVO>();

            // Installments come from the grid, so edits made through GridCartaoParcelas_Alterar
            // are what get saved.
            List<PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao.CartaoParcelaReceberVO> listCartaoParcela = GridCartaoParcelasReceber.GetEntityList<PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao.CartaoParcelaReceberVO>();

            // The grid's row count replaces the quantity from the args. It is the value stored on
            // the receiving operation when the payment method uses the maximum installments
            // setting.
            quantidadeParcelas = listCartaoParcela.Count;

            // The using block disposes the entity manager after commit, or after rollback when an
            // exception is rethrown.
            using (Veltatec.Data.Framework.Manager.IEntityManager entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    // Every save below uses this manager, so all of them commit or roll back
                    // together.
                    entityManager.BeginTransaction();

                    PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento.DocumentoRecebimentoVO recebimentoOrigem = null;
                    PelnoDex.Domain.Enums.Financeiro.TipoOperacaoFinanceiraEnum tipoOperacao = PelnoDex.Domain.Enums.Financeiro.TipoOperacaoFinanceiraEnum.InclusaoCartaoReceber;

                    // With no operation key, a new operation is generated and saved here, and
                    // tipoOperacao keeps InclusaoCartaoReceber. With a key, the operation taken
                    // from the event args is used as is, and if a receipt document already exists
                    // for it, the installments are tied to that receipt and the type changes to
                    // CONTA_RECEBER_RECEBIMENTO.
                    if (String.IsNullOrEmpty(Master.OperacaoPrimaryKey))
                    {
                        // The new operation replaces the one taken from the args, so every record
                        // created below hangs off it.
                        operacao = PelnoDex.Business.Operacoes.Generic.OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                        operacao.Descricao = "Inclusão de Cartões a Receber";
                        operacao.Persisted = contasReceberParcelasArgs.Persisted;
                        entityManager.Save(operacao);
                    }
                    else
                    {
                        recebimentoOrigem = new PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento.DocumentoRecebimentoVO();
                        recebimentoOrigem = EntityUtils.GetEntityByCriteria(entityManager, recebimentoOrigem, () => recebimentoOrigem.Operacao.Id == operacao.Id,
                                                                                                                                                                     () => recebimentoOrigem.Operacao.Empresa.Id == operacao.Empresa.Id);

                        if (recebimentoOrigem != null)
                        {
                            tipoOperacao = PelnoDex.Domain.Enums.Financeiro.TipoOperacaoFinanceiraEnum.Recebimento;
                        }
                    }

                    // Looked up by operation and company, and created only when missing, so
                    // repeated insertions on the same operation reuse one inclusion record.
                    PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao.CartaoReceberOperacaoInclusaoVO operacaoInclusao = new PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao.CartaoReceberOperacaoInclusaoVO();
                    operacaoInclusao = EntityUtils.GetEntityByCriteria(entityManager, operacaoInclusao, () => operacaoInclusao.Operacao.Id == operacao.Id,
                                                                                                                                                                               () => operacaoInclusao.Operacao.Empresa.Id == operacao.Empresa.Id);

                    if (operacaoInclusao == null)
                    {
                        operacaoInclusao = new PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao.CartaoReceberOperacaoInclusaoVO();
                        operacaoInclusao.Operacao = operacao;
                        // Marked Persisted true directly, unlike the other records, which take
                        // Persisted from the args.
                        operacaoInclusao.Persisted = true;
                        entityManager.Save(operacaoInclusao);
                    }

                    // The value passed is the sum of ValorCapitalTotal over the grid installments,
                    // e.g. three installments of 100 give 300. The current tipoOperacao, possibly
                    // switched to Recebimento, is passed along with InclusaoCartaoReceber.
                    PelnoDex.Domain.Entities.Operacao.OperacaoRecebimentoVO operacaoRecebimento = PelnoDex.Business.Operacoes.Generic.OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(operacao,
                                                                                                                                                                                                                                                                  formaPagamento,
                                                                                                                                                                                                                                                                  listCartaoParcela.Select(x => x.DocumentoParcelaReceber).Sum(x => x.ValorCapitalTotal),
                                                                                                                                                                                                                                                                  tipoOperacao,
                                                                                                                                                                                                                                                                  PelnoDex.Domain.Enums.Financeiro.TipoOperacaoFinanceiraEnum.InclusaoCartaoReceber);

                    // Quantity and spacing are only stored when UsaMaxParcelas is true; otherwise
                    // the fields keep whatever GerarOperacaoRecebimento set.
                    if (formaPagamento.UsaMaxParcelas == true)
                    {
                        operacaoRecebimento.QuantidadeParcelas = quantidadeParcelas;
                        operacaoRecebimento.DiasEntreParcelas = formaPagamento.DiasEntreParcelas;
                    }

                    operacaoRecebimento.Persisted = contasReceberParcelasArgs.Persisted;
                    entityManager.Save(operacaoRecebimento);

                    PelnoDex.Domain.Entities.Cadastro.Financeiro.DocumentoSituacaoVO documentoSituacaoAberta = new PelnoDex.Domain.Entities.Cadastro.Financeiro.DocumentoSituacaoVO();
                    // Fetched by Id 1 through the overload that takes no entity manager, and
                    // assigned as the contract situation below.
                    documentoSituacaoAberta = EntityUtils.GetEntityByCriteria(documentoSituacaoAberta, () => documentoSituacaoAberta.Id == 1);

                    // The contract document is generated from the grid installments' documents, so
                    // it covers exactly the installments saved in the loop.
                    PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoContratoReceberVO documentoContrato = ContaReceberDocumentoParcelaBusiness.GerarDocumento(listCartaoParcela.Select(x => x.DocumentoParcelaReceber).ToList(),
                                                                                                                                                                                                                                                                                      operacaoRecebimento,
                                                                                                                                                                                                                                                                                      empresa,
                                                                                                                                                                                                                                                                                      cliente);
                    documentoContrato.Referencia = referencia;
                    documentoContrato.Observacao = observacao;
                    documentoContrato.Situacao = documentoSituacaoAberta;
                    documentoContrato.Persisted = contasReceberParcelasArgs.Persisted;
                    entityManager.Save(documentoContrato);

                    //CARTÃO RECEBER CONTRATO
                    PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao.CartaoContratoReceberVO cartaoContrato = new PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao.CartaoContratoReceberVO();
                    // The card contract wraps the contract document and stores the bank plus the
                    // free-text fields typed on this page, unchecked beyond their max lengths.
                    cartaoContrato.DocumentoContratoReceber = documentoContrato;
                    cartaoContrato.NumeroAutorizacao = this.txtAutorizacao.Text;
                    cartaoContrato.NumeroDoc = this.txtNrDoc.Text;
                    cartaoContrato.Agencia = this.txtAgencia.Text;
                    cartaoContrato.NumeroConta = this.txtConta.Text;
                    cartaoContrato.Banco = banco;
                    cartaoContrato.Persisted = contasReceberParcelasArgs.Persisted;

                    // Saved before the loop because every card installment points to this
                    // contract.
                    entityManager.Save(cartaoContrato);

                    foreach (PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao.CartaoParcelaReceberVO cartaoParcela in listCartaoParcela)
                    {
                        // Stays null when a new operation was generated, or when no receipt exists
                        // for the given operation.
                        cartaoParcela.DocumentoParcelaReceber.DocumentoRecebimentoOrigem = recebimentoOrigem;
                        cartaoParcela.DocumentoParcelaReceber.OperacaoRecebimento = operacaoRecebimento;
                        // The generating operation is the one held by the receiving operation,
                        // keeping each installment tied to the same operation as the inclusion
                        // record.
                        cartaoParcela.DocumentoParcelaReceber.OperacaoGeradora = operacaoRecebimento.Operacao;
                        cartaoParcela.DocumentoParcelaReceber.CentroCusto = centroCusto;
                        cartaoParcela.DocumentoParcelaReceber.DocumentoContratoReceber = documentoContrato;
                        cartaoParcela.DocumentoParcelaReceber.Tipo = PelnoDex.Domain.Enums.Financeiro.DocumentoTipoEnum.Cartao;

                        cartaoParcela.DocumentoParcelaReceber.Persisted = contasReceberParcelasArgs.Persisted;

                        // The company's daily interest rate is read again for each installment and
                        // stored on its document.
                        cartaoParcela.DocumentoParcelaReceber.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(empresa);

                        // The document number is computed from the installment document as it
                        // stands after the links above have been assigned.
                        cartaoParcela.DocumentoParcelaReceber.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(cartaoParcela.DocumentoParcelaReceber);

                        // Financial registration is attached through the transaction's manager
                        // before the document is saved.
                        PelnoDex.Business.Operacoes.Financeiro.FinanceiroBusiness.AtribuirRegistroFinanceiro(entityManager, empresa, cartaoParcela.DocumentoParcelaReceber);

                        // The document is saved before the card installment that references it,
                        // which is saved at the end of the iteration.
                        entityManager.Save(cartaoParcela.DocumentoParcelaReceber);

                        cartaoParcela.CartaoContratoReceber = cartaoContrato;
                        cartaoParcela.BandeiraCartao = bandeira;
                        cartaoParcela.RedeCartao = rede;

                        // TimeSpan.Days truncates. A due date at midnight six days ahead, checked
                        // at 14:00, gives 5 days 10 hours, so Days is 5, not more than 5, and the
                        // installment is not credit. Seven days ahead gives Days 6, so it is
                        // credit.
                        if ((cartaoParcela.DocumentoParcelaReceber.DataVencimento - DateTime.Now).Days > 5)
                        {
                            cartaoParcela.IsCredito = true;
                        }
                        else
                        {
                            cartaoParcela.IsCredito = false;
                        }

                        // The fee depends on IsCredito, so it has to be looked up after the flag
                        // is set. Network, brand, payment method and company are the other keys.
                        cartaoParcela.TaxaCartao = ContaReceberCartaoBusiness.GetTaxaCartao(entityManager, empresa, rede, bandeira, formaPagamento, cartaoParcela.IsCredito);

                        cartaoParcela.Persisted = contasReceberParcelasArgs.Persisted;
                        entityManager.Save(cartaoParcela);
                    }

                    // Committed only after every installment saved; a failure on any one leaves
                    // nothing stored.
                    entityManager.CommitTransaction();
                }
                catch
                {
                    // Rollback and rethrow let the caller see the original exception, and the
                    // success message below is skipped.
                    entityManager.RollbackTransaction();
                    throw;
                }
            }

            ControlUtils.ShowMessageBox("Cartão(es) incluida(s) com sucesso!");
        }

        /// <summary>
        /// Typed access to the master page; the cast fails if the page is hosted under any other
        /// master type.
        /// </summary>
        public PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages.WMContaReceberInserir Master
        {
            get
            {
                return (PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages.WMContaReceberInserir)base.Master;
            }
        }

        /// <summary>
        /// Each box gets the StringMaxSize of the column attribute on the mapped property, so typed
        /// text cannot exceed the column size. The new instance is only the target of the property
        /// expressions.
        /// </summary>
        public void SetControlsMaxLength()
        {
            PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao.CartaoParcelaReceberVO cartaoParcela = new PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao.CartaoParcelaReceberVO();
            this.txtAgencia.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => cartaoParcela.CartaoContratoReceber.Agencia).StringMaxSize;
            this.txtAutorizacao.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => cartaoParcela.DocumentoParcelaReceber.Autorizacao).StringMaxSize;
            this.txtNrDoc.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => cartaoParcela.DocumentoParcelaReceber.NumeroDocumento).StringMaxSize;
            this.txtConta.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => cartaoParcela.CartaoContratoReceber.NumeroConta).StringMaxSize;
            this.txtObservacoesParcela.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => cartaoParcela.DocumentoParcelaReceber.Observacoes).StringMaxSize;
            this.txtReferenciaParcela.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => cartaoParcela.DocumentoParcelaReceber.Referencia).StringMaxSize;
        }
    }
}
