/*
 * Runs the page that shows and edits one cheque instalment of an accounts-payable document, driven
 * by a master page that owns the load, edit and save cycle. On each load it sizes the text boxes
 * from entity column metadata, hooks three handlers to master events and sets up the bank and
 * bank-account lookup fields. The master calls FillForm to fill the controls from the instalment,
 * EditarVisible to unlock them and FillEntity to write the form back through an entity manager.
 * Picking a bank account, by search or by button, copies that account's details into the cheque
 * fields.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cheque;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Linq.Expressions;
using System.Web;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Cheque
{
    public partial class FrmDetalharCheques : WPGenerica
    {
        /// <summary>
        /// Casts on every access, so placing the page under any other master type throws
        /// InvalidCastException here.
        /// </summary>
        public new WMContaPagarDetalhar Master => (WMContaPagarDetalhar)base.Master;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.SetControlsMaxLength();

            // These handlers are reached only through the master's events; nothing in this class
            // calls FillForm, DebloqueioEditar or Master_FillEntity directly.
            this.Master.FillForm += FillForm;
            this.Master.EditarVisible += this.DebloqueioEditar;
            this.Master.FillEntity += Master_FillEntity;

            FinanceiroBancoVO banco = new FinanceiroBancoVO();
            // An empty instance is created so that a lambda returning it can be handed to
            // SetDataColumn.
            this.txtBanco.SetDataColumn(() => banco);
            this.txtBanco.DefaultTextControl = this.txtBancoDescricao;
            this.txtBanco.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroBanco.aspx";
            this.txtBanco.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtBanco.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            FinanceiroContaBancariaVO finaceiroContaBancaria = new FinanceiroContaBancariaVO();
            this.txtContaBancaria.SetDataColumn(() => finaceiroContaBancaria);
            this.txtContaBancaria.DefaultTextControl = this.txtContaBancariaDescricao;
            this.txtContaBancaria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";
            // The lookup is pre-filtered on the account's Ativo property equal to true.
            this.txtContaBancaria.AddPreFilter(() => finaceiroContaBancaria.Ativo, true);
            this.txtContaBancaria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtContaBancaria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // There are two routes into CarregarContaBancaria: SearchComplete passes the found
            // entity, and the button reads the entity the field currently holds.
            this.txtContaBancaria.SearchComplete += CarregarContaBancaria;
            this.txtContaBancaria.BtnAfterSearch = this.btnContaBancaria;
            this.btnContaBancaria.DirectClick += btnContaBancaria_Click;
            
        }

        private void Master_FillEntity(IEntityManager em, string primaryKey)
        {
            // Loads through the master's entity manager em, so the partial save below goes through
            // the same manager.
            ChequeParcelaPagarVO chequeParcela = EntityUtils.GetEntityByKeys<ChequeParcelaPagarVO>(em, primaryKey);
            // An instalment gets its bank fields overwritten from the form when it already has a
            // bank or a bank is chosen on the form.
            if (chequeParcela.Banco != null || this.txtBanco.GetEntity<FinanceiroBancoVO>() != null)
            {
                // Example: an instalment that had a bank, with the bank lookup cleared on the
                // form, ends up with Banco set to null and the four text fields taken from the
                // form.
                chequeParcela.Banco = this.txtBanco.GetEntity<FinanceiroBancoVO>();
                chequeParcela.Agencia = this.txtAgencia.Text;
                chequeParcela.NumeroConta = this.txtNumeroConta.Text;
                chequeParcela.Emitente = this.txtEmitente.Text;
                chequeParcela.CpfCnpjEmitente = this.txtEmitentePessoa.Text;
            }
            // Cheque number and phone are written whatever the bank state is.
            chequeParcela.NumeroCheque = this.txtNumeroCheque.Text;
            chequeParcela.Fone = this.txtFone.Text;
            // Only these seven properties are persisted; the other cheque fields shown on the page
            // are not written back here.
            em.Save(chequeParcela, 
                () => chequeParcela.Banco,
                () => chequeParcela.Agencia,
                () => chequeParcela.NumeroConta,
                () => chequeParcela.Emitente,
                () => chequeParcela.CpfCnpjEmitente,
                () => chequeParcela.NumeroCheque,
                () => chequeParcela.Fone
            );
        }

        /// <summary>
        /// Unlocks all eight cheque controls, including the bank-account lookup, which is not saved
        /// itself but feeds the bank fields.
        /// </summary>
        private void DebloqueioEditar()
        {
            this.txtContaBancaria.Disabled = false;
            this.txtBanco.Disabled = false;
            this.txtAgencia.Disabled = false;
            this.txtNumeroCheque.Disabled = false;
            this.txtNumeroConta.Disabled = false;
            this.txtEmitente.Disabled = false;
            this.txtEmitentePessoa.Disabled = false;
            this.txtFone.Disabled = false;
        }
        /// <summary>
        /// Only non-empty values from the account are copied, so an account with an empty Agencia
        /// leaves the branch text on the form as it was. Any exception, including an invalid cast
        /// of obj or a null Empresa, PessoaJuridica or Pessoa, is swallowed. Fields set before the
        /// failure stay set and later ones are skipped.
        /// </summary>
        private void CarregarContaBancaria(IEntity obj = null)
        {
            try
            {
                FinanceiroContaBancariaVO contaBancaria = (FinanceiroContaBancariaVO)obj;

                if (contaBancaria != null)
                {
                    if (contaBancaria.Banco != null)
                    {
                        this.txtBanco.SearchEntityWithoutSearch(contaBancaria.Banco);
                    }
                    if (!contaBancaria.Agencia.IsEmpty())
                    {
                        this.txtAgencia.SetTextValue(contaBancaria.Agencia);
                    }
                    if (!contaBancaria.NumeroConta.IsEmpty())
                    {
                        this.txtNumeroConta.SetTextValue(contaBancaria.NumeroConta);
                    }
                    if (!contaBancaria.Empresa.PessoaJuridica.Pessoa.NomeRazao.IsEmpty())
                    {
                        this.txtEmitente.SetTextValue(contaBancaria.Empresa.PessoaJuridica.Pessoa.NomeRazao);
                    }
                    if (!contaBancaria.Empresa.PessoaJuridica.Pessoa.CpfCnpj.IsEmpty())
                    {
                        this.txtEmitentePessoa.SetTextValue(contaBancaria.Empresa.PessoaJuridica.Pessoa.CpfCnpj);
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Acts only when the lookup holds an account, and swallows exceptions the same way
        /// CarregarContaBancaria does.
        /// </summary>
        private void btnContaBancaria_Click(object sender, DirectEventArgs e)
        {
            try
            {
                FinanceiroContaBancariaVO contaBancaria = this.txtContaBancaria.GetEntity<FinanceiroContaBancariaVO>();
                if (contaBancaria != null)
                {
                    this.CarregarContaBancaria(contaBancaria);
                }
            }
            catch
            {

            }
        }
        protected DocumentoParcelaPagarVO FillForm(string primaryKey)
        {
            try
            {
                // Any mode other than Detalhar gets the edit title.
                this.Master.PanelTitulo.Title = (this.Master.OperacaoTipoEnum == OperacaoTipoEnum.Detalhar) ? "Detalhar Cheque" : "Editar Cheque";
                // Loads without the entity manager, unlike Master_FillEntity. A key that matches
                // nothing makes the Banco access below throw, and that exception is rethrown.
                var contaPagar = EntityUtils.GetEntityByKeys<ChequeParcelaPagarVO>(primaryKey);

                if (contaPagar.Banco != null)
                {
                    // The bank code and description are set as plain text rather than through the
                    // lookup's search. With no bank, both boxes keep whatever text they had.
                    this.txtBanco.Text = FormaterUtils.FormatString(contaPagar.Banco.Id);
                    this.txtBancoDescricao.Text = contaPagar.Banco.Descricao;
                }

                this.txtNumeroCheque.Text = contaPagar.NumeroCheque;
                this.txtEmitente.Text = contaPagar.Emitente;
                this.txtEmitentePessoa.Text = contaPagar.CpfCnpjEmitente;
                this.txtFone.Text = contaPagar.Fone;
                this.txtAgencia.Text = contaPagar.Agencia;
                this.txtNumeroConta.Text = contaPagar.NumeroConta;


                // Returns the parent document instalment through a cast to
                // DocumentoParcelaPagarImpl, which throws if the loaded entity is not that type.
                return ((DocumentoParcelaPagarImpl)contaPagar).DocumentoParcelaPagar;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Each box's MaxLength comes from the StringMaxSize of the matching column attribute, read
        /// from a fresh instance, so typed input cannot exceed the stored size. Phone and the five
        /// cheque fields are covered here, but the bank lookups are not.
        /// </summary>
        public void SetControlsMaxLength()
        {
            var chequeParcela = new ChequeParcelaPagarVO();

            this.txtAgencia.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.Agencia).StringMaxSize;
            this.txtEmitente.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.Emitente).StringMaxSize;
            this.txtEmitentePessoa.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.CpfCnpjEmitente).StringMaxSize;
            this.txtFone.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.Fone).StringMaxSize;
            this.txtNumeroCheque.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.NumeroCheque).StringMaxSize;
            this.txtNumeroConta.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.NumeroConta).StringMaxSize;
        }
    
    }
}
