/*
 * Shows and edits the card data of one receivable card installment, inside a master page that
 * drives the form through events. Page_Load sets up lookup fields for card network, card brand and
 * bank account, then subscribes FillForm, FillEntity and PrepareFormEditar to the master, which
 * decides when each one runs. FillForm loads the installment by primary key and copies its own
 * fields and the card contract's bank, agency, account, authorization and document number into the
 * controls. FillEntity reloads the installment through the master's entity manager, compares
 * network, brand and credit flag with the form, recomputes the fee when any of them differ, and
 * saves only network, brand, fee, TEF and credit.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cartao;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Data.Framework.Util;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Cartao
{
    /// <summary>
    /// Relies on the master typed as WMContaReceberDetalhar, exposed by the Master property at the
    /// end of the class.
    /// </summary>
    public class FrmDetalharCartoes : global::PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        protected PPanel PPanel2;
        protected Ext.Net.CompositeField CompositeField1;
        /// <summary>
        /// Lookup for the card network; Page_Load links it to txtRedeDescricao, which shows the
        /// description of the selected record.
        /// </summary>
        protected PEntitySearchField txtRede;
        protected PTextBox txtRedeDescricao;
        protected Ext.Net.CompositeField CompositeField2;
        protected PEntitySearchField txtBandeira;
        protected PTextBox txtBandeiraDescricao;
        protected Ext.Net.CompositeField cpfBanco;
        /// <summary>
        /// Lookup for the bank account; Page_Load limits its search by a pre-filter on the
        /// account's Ativo column.
        /// </summary>
        protected PEntitySearchField txtBanco;
        protected PTextBox txtBancoDescricao;
        protected PCheckBox chkIsCredito;
        protected PCheckBox chkIsTef;
        /// <summary>
        /// Shows the stored fee; FillEntity never reads it, so the saved fee is either the stored
        /// value or the recalculated one.
        /// </summary>
        protected PTextBox txtTaxa;
        protected PTextBox txtAutorizacao;
        protected PTextBox txtNumeroDoc;
        protected PTextBox txtAgencia;
        protected PTextBox txtNumeroConta;
        protected PHidden PHidden1;

        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base load runs first, before this page sets up its handlers and lookups.
            base.Page_Load(sender, e);
            // Limits agency and account input to the column sizes declared on the contract entity.
            SetControlsMaxLength();
            // Page instances live for one request, so these subscriptions are made again on every
            // load, postbacks included.
            this.Master.FillForm += FillForm;
            this.Master.FillEntity += FillEntity;
            this.Master.PrepareFormEditar += PrepareFormEditar;

            FinanceiroRedeCartaoVO rede = new FinanceiroRedeCartaoVO();
            // The lambda tells the lookup which entity type it resolves codes against.
            this.txtRede.SetDataColumn(() => rede);
            this.txtRede.DefaultTextControl = this.txtRedeDescricao;
            // Search page opened when the user asks for a lookup.
            this.txtRede.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroRedeCartao.aspx";
            // Trigger clicks and special keys use the shared lookup handlers, so searching behaves
            // the same as on other forms.
            this.txtRede.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtRede.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            FinanceiroBandeiraCartaoVO bandeira = new FinanceiroBandeiraCartaoVO();
            this.txtBandeira.SetDataColumn(() => bandeira);
            this.txtBandeira.DefaultTextControl = this.txtBandeiraDescricao;
            this.txtBandeira.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroBandeiraCartao.aspx";
            this.txtBandeira.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtBandeira.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            FinanceiroContaBancariaVO banco = new FinanceiroContaBancariaVO();
            this.txtBanco.SetDataColumn(() => banco);
            this.txtBanco.DefaultTextControl = this.txtBancoDescricao;
            this.txtBanco.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";
            // Adds a pre-filter on the account's Ativo column with the value true, so the account
            // search is narrowed by that flag.
            this.txtBanco.AddPreFilter(() => banco.Ativo, true, false);
            this.txtBanco.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtBanco.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
        }

        /// <summary>
        /// When the operation is an edit, enables the two checkboxes and the network and brand
        /// lookups; the bank and contract text fields are not enabled here.
        /// </summary>
        private void PrepareFormEditar(DocumentoParcelaReceberVO documentoParcela)
        {
            this.chkIsTef.Disabled = false;
            this.chkIsCredito.Disabled = false;
            this.txtRede.Disabled = false;
            this.txtBandeira.Disabled = false;
        }

        protected void FillForm(string primaryKey)
        {
            try
            {
                // The same page serves both view and edit; only the title depends on the operation
                // type.
                this.Master.PanelTitulo.Title = ((this.Master.OperacaoTipoEnum == OperacaoTipoEnum.Detalhar) ? "Detalhar Cartões" : "Editar Cartões");
                CartaoParcelaReceberVO cartaoParcela = new CartaoParcelaReceberVO();

                // Reads only the listed columns, including related descriptions and contract
                // fields, for the row matching primaryKey.
                cartaoParcela = EntityUtils.GetEntityByCriteria(cartaoParcela, ExpressionList.New(() => cartaoParcela.RedeCartao.Id,
                                                                        () => cartaoParcela.RedeCartao.Descricao,
                                                                        () => cartaoParcela.BandeiraCartao.Id,
                                                                        () => cartaoParcela.BandeiraCartao.Descricao,
                                                                        () => cartaoParcela.CartaoContratoReceber.DocumentoContratoReceber.Id,
                                                                        () => cartaoParcela.CartaoContratoReceber.DocumentoContratoReceber.Empresa.Id,
                                                                        () => cartaoParcela.CartaoContratoReceber.Banco.Id,
                                                                        () => cartaoParcela.CartaoContratoReceber.Banco.Descricao,
                                                                        () => cartaoParcela.CartaoContratoReceber.Agencia,
                                                                        () => cartaoParcela.CartaoContratoReceber.NumeroConta,
                                                                        () => cartaoParcela.CartaoContratoReceber.NumeroAutorizacao,
                                                                        () => cartaoParcela.CartaoContratoReceber.NumeroDoc,
                                                                        () => cartaoParcela.TaxaCartao,
                                                                        () => cartaoParcela.IsCredito,
                                                                        () => cartaoParcela.IsTEF),
                                                                        DetachedCriteria.NewFromKeys(cartaoParcela, primaryKey));

                // A contract with no bank leaves both bank fields at their current text.
                if (cartaoParcela.CartaoContratoReceber.Banco != null)
                {
                    // The bank code is written as formatted text; the lookup's own search is not
                    // used for this field.
                    this.txtBanco.Text = cartaoParcela.CartaoContratoReceber.Banco.Id.FormatString();
                    this.txtBancoDescricao.Text = cartaoParcela.CartaoContratoReceber.Banco.Descricao;
                }

                this.chkIsCredito.Checked = cartaoParcela.IsCredito;
                this.chkIsTef.Checked = cartaoParcela.IsTEF;
                // SearchEntity fills the lookup from the loaded related entity, which also feeds
                // its linked description box.
                this.txtRede.SearchEntity(cartaoParcela.RedeCartao);
                this.txtBandeira.SearchEntity(cartaoParcela.BandeiraCartao);
                // SetTextValue converts the numeric fee into the text box's display form.
                this.txtTaxa.SetTextValue(cartaoParcela.TaxaCartao);
                this.txtAutorizacao.Text = cartaoParcela.CartaoContratoReceber.NumeroAutorizacao;
                this.txtNumeroDoc.Text = cartaoParcela.CartaoContratoReceber.NumeroDoc;
                this.txtAgencia.Text = cartaoParcela.CartaoContratoReceber.Agencia;
                this.txtNumeroConta.Text = cartaoParcela.CartaoContratoReceber.NumeroConta;
            }
            catch
            {
                // Rethrows unchanged, so load errors reach the master's own handling.
                throw;
            }
        }

        /// <summary>
        /// Runs inside the master's entity manager, so the reads below and the final save share one
        /// unit of work.
        /// </summary>
        private void FillEntity(Veltatec.Data.Framework.Manager.IEntityManager em, string primaryKey)
        {
            CartaoParcelaReceberVO cartaoParcela = new CartaoParcelaReceberVO();

            // Reloads the stored row rather than trusting the form, and also brings back the
            // installment's company, which the fee lookup needs.
            cartaoParcela = EntityUtils.GetEntityByCriteria(em, cartaoParcela, ExpressionList.New(() => cartaoParcela.DocumentoParcelaReceber.Id,
                                                                                              () => cartaoParcela.DocumentoParcelaReceber.Empresa.Id,
                                                                                              () => cartaoParcela.RedeCartao.Id,
                                                                                              () => cartaoParcela.RedeCartao.TaxaCredito,
                                                                                              () => cartaoParcela.RedeCartao.TaxaDesconto,
                                                                                              () => cartaoParcela.BandeiraCartao.Id,
                                                                                              () => cartaoParcela.IsCredito,
                                                                                              () => cartaoParcela.IsTEF,
                                                                                              () => cartaoParcela.TaxaCartao),
                                                                                              DetachedCriteria.NewFromKeys(cartaoParcela, primaryKey));

            FinanceiroRedeCartaoVO rede = new FinanceiroRedeCartaoVO();
            // Resolves the code typed in the network lookup to an entity in the same manager, with
            // its credit and discount rates; the null-conditional checks below also allow a null
            // result.
            rede = this.txtRede.GetEntity<FinanceiroRedeCartaoVO>(em, () => rede.Id,
                                                             () => rede.TaxaCredito,
                                                             () => rede.TaxaDesconto);

            FinanceiroBandeiraCartaoVO bandeira = new FinanceiroBandeiraCartaoVO();
            // Only the brand Id is needed, both for the comparison and for the fee lookup.
            bandeira = this.txtBandeira.GetEntity<FinanceiroBandeiraCartaoVO>(em, () => bandeira.Id);

            Boolean recalcularTaxa = false;
            // Compares by Id: stored network 3 and form network 5 differ, so the network is
            // replaced and the fee recomputed; stored null and form null count as equal and change
            // nothing.
            if (cartaoParcela.RedeCartao?.Id != rede?.Id)
            {
                cartaoParcela.RedeCartao = rede;
                recalcularTaxa = true;
            }

            // A brand change also replaces the reference and forces a new fee.
            if (cartaoParcela.BandeiraCartao?.Id != bandeira?.Id)
            {
                cartaoParcela.BandeiraCartao = bandeira;
                recalcularTaxa = true;
            }

            // A change of the credit flag alone only marks the fee for recalculation; the flag
            // itself is assigned further down.
            if (cartaoParcela.IsCredito != this.chkIsCredito.Checked)
            {
                recalcularTaxa = true;
            }

            // The fee is recomputed only when the network, brand or credit flag differs from what
            // is stored; otherwise the stored TaxaCartao is kept even if the network's rates have
            // since changed.
            if (recalcularTaxa)
            {
                // The fee is looked up with the credit flag chosen on the form.
                cartaoParcela.TaxaCartao = ContaReceberCartaoBusiness.GetTaxaCartao(em, cartaoParcela.DocumentoParcelaReceber.Empresa, rede, bandeira, null, this.chkIsCredito.Checked);
            }

            // These flags are taken from the form after any fee recalculation.
            cartaoParcela.IsCredito = this.chkIsCredito.Checked;
            // The TEF flag takes no part in the fee decision, so changing it alone keeps the
            // stored fee.
            cartaoParcela.IsTEF = this.chkIsTef.Checked;

            // Persists just these five properties; the contract's agency, account, authorization
            // and document number shown on the form are not written by this save.
            em.Save(cartaoParcela, () => cartaoParcela.RedeCartao, () => cartaoParcela.BandeiraCartao, () => cartaoParcela.TaxaCartao, () => cartaoParcela.IsTEF, () => cartaoParcela.IsCredito);
        }

        /// <summary>
        /// Both limits come from the column attributes of the contract's Agencia and NumeroConta
        /// properties; the other text boxes keep their markup limits.
        /// </summary>
        public void SetControlsMaxLength()
        {
            CartaoParcelaReceberVO cartaoParcela = new CartaoParcelaReceberVO();
            this.txtAgencia.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => cartaoParcela.CartaoContratoReceber.Agencia).StringMaxSize;
            this.txtNumeroConta.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => cartaoParcela.CartaoContratoReceber.NumeroConta).StringMaxSize;
        }

        public new WMContaReceberDetalhar Master
        {
            // Hides the base Master with a typed cast, which throws InvalidCastException if the
            // page runs under a different master type.
            get { return (WMContaReceberDetalhar)base.Master; }
        }
    }
}
