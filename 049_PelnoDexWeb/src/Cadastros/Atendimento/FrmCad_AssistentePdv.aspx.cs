/*
 * Sets up a point-of-sale operator in a single confirm step. Five lookup fields choose a company,
 * user, cash register, treasury and seller, and the user and the register can instead be typed in
 * as new records. Page_Load wires each lookup to its search page on every request, and on the
 * first request it also preselects the logged-in company. btnConfirmar_Click checks the company
 * first, then inside one transaction loads or creates the user and register, requires a treasury
 * and a seller, and stores five preference values keyed by that company and user. Any exception
 * rolls the transaction back and reaches the user as a message box.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts;
using Veltatec.Base.Utils;
using Veltatec.Data;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Web.UI.Utils;
using Ext.Net;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Business.Preferencias.Usuario;

namespace PelnoDex.Web.Cadastros.Atendimento
{
    public partial class FrmCad_AssistentePdv : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Event subscriptions on controls are not kept between requests, so the lookup wiring
        /// below runs on every request, postbacks included. Only the company preselection and the
        /// back-button handler are limited to the first request.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            //// Cria o objeto de Filtro para Consulta da Empresa
            EmpresaVO filtroEmpresa = new EmpresaVO();
            // Each lookup repeats the same steps: bind the entity type through a filter instance,
            // pair the code field with its description box, point at the search page, and attach
            // the shared click and special-key handlers.
            txtEmpresa.SetDataColumn(() => filtroEmpresa);
            txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
            txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            //// Cria o objeto de Filtro para Consulta do Usuario
            UsuarioVO filtroUsuario = new UsuarioVO();
            txtUsuario.SetDataColumn(() => filtroUsuario);
            txtUsuario.DefaultTextControl = txtUsuarioDescricao;
            txtUsuario.ConsultaUrl = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";
            txtUsuario.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtUsuario.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            //// Cria o objeto de Filtro para Consulta da Registradora
            FinanceiroRegistradoraVO filtroRegistradora = new FinanceiroRegistradoraVO();
            txtRegistradora.SetDataColumn(() => filtroRegistradora);
            txtRegistradora.DefaultTextControl = txtRegistradoraDescricao;
            txtRegistradora.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroRegistradora.aspx";
            // Only the register and treasury lookups add a pre-filter, restricting their searches
            // to records whose Ativo is true. The company, user and seller lookups have no such
            // restriction.
            txtRegistradora.AddPreFilter(() => filtroRegistradora.Ativo, true);
            txtRegistradora.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtRegistradora.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            //// Cria o objeto de Filtro para Consulta da Tesouraria
            FinanceiroTesourariaVO filtroTesouraria = new FinanceiroTesourariaVO();
            txtTesouraria.SetDataColumn(() => filtroTesouraria);
            txtTesouraria.DefaultTextControl = txtTesourariaDescricao;
            txtTesouraria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx";
            txtTesouraria.AddPreFilter(() => filtroTesouraria.Ativo, true);
            txtTesouraria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtTesouraria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            //// Cria o objeto de Filtro para Consulta do Vendedor
            VendedorVO filtroVendedor = new VendedorVO();
            txtVendedor.SetDataColumn(() => filtroVendedor);
            txtVendedor.DefaultTextControl = txtVendedorDescricao;
            txtVendedor.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_Vendedor.aspx";
            txtVendedor.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtVendedor.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Carrega apenas no primeiro acesso
            if (!IsPostBack)
            {
                //// Pegar a Empresa logada no Sistema
                filtroEmpresa = PageUtils.GetEmpresaLogada(Page);
                // Filling the company on first load means a user who never touches the field still
                // passes the company check in btnConfirmar_Click.
                txtEmpresa.SearchEntity(filtroEmpresa);

                // Faz a ação do botão Voltar, destruindo o formulário atual
                this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
            }
        }

        /// <summary>
        /// Checks run in a fixed order, and the first one that fails focuses its field and throws.
        /// The outer catch turns that into a message box, so the user sees one problem per click.
        /// </summary>
        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The company is read without an entity manager and checked before one is created,
                // so a missing company fails without ever opening a transaction.
                var empresa = this.txtEmpresa.GetEntity<EmpresaVO>();

                if (empresa == null)
                {
                    this.txtEmpresa.Focus();
                    throw new Exception("É necessário selecionar uma empresa.");
                }

                using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        // Everything up to CommitTransaction shares this transaction. A failed
                        // check on the register, treasury or seller therefore also undoes a user
                        // already saved earlier in the same click.
                        em.BeginTransaction();

                        UsuarioVO usuario = this.txtUsuario.GetEntity<UsuarioVO>(em);

                        // An empty user lookup means a new user is built from the text boxes. When
                        // a user is selected, those boxes are ignored entirely, and no password
                        // checks apply.
                        if (usuario == null)
                        {
                            usuario = new UsuarioVO();
                            usuario.Nome = this.txtNomeUsuario.Text;
                            usuario.Login = this.txtLoginUsuario.Text;
                            usuario.EmpresaPadrao = empresa;
                            usuario.Senha = this.txtSenhaUsuario.Text;

                            if(StringUtils.IsEmpty(usuario.Nome))
                            {
                                this.txtNomeUsuario.Focus();
                                throw new Exception("O nome do usuário não pode ser vazio.");
                            }

                            if (StringUtils.IsEmpty(usuario.Login))
                            {
                                this.txtLoginUsuario.Focus();
                                throw new Exception("O login do usuário não pode ser vazio.");
                            }

                            if (StringUtils.IsEmpty(usuario.Senha))
                            {
                                this.txtSenhaUsuario.Focus();
                                throw new Exception("A senha do usuário não pode ser vazia.");
                            }

                            // This comparison runs before encryption, so both sides are the typed
                            // plain text. A mismatch focuses the password box, not the
                            // confirmation box.
                            if (usuario.Senha != this.txtConfirmarSenhaUsuario.Text)
                            {
                                this.txtSenhaUsuario.Focus();
                                throw new Exception("A confirmação da senha deve bater com a senha do usuário.");
                            }

                            // Senha is replaced by the result of EncryptUtils.Encrypt, which is
                            // why this line must stay after the confirmation comparison.
                            usuario.Senha = EncryptUtils.Encrypt(usuario.Senha);

                            em.Save(usuario);
                        }

                        FinanceiroRegistradoraVO registradora = this.txtRegistradora.GetEntity<FinanceiroRegistradoraVO>(em);

                        // A register created here gets the wizard's company and IsPDV set to true.
                        // A selected existing register is used as it is, and its IsPDV is not
                        // touched.
                        if (registradora == null)
                        {
                            registradora = new FinanceiroRegistradoraVO();
                            registradora.Descricao = this.txtDescricaoRegistradora.Text;
                            registradora.Senha = this.txtSenhaRegistradora.Text;
                            registradora.Empresa = empresa;
                            registradora.IsPDV = true;

                            // Unlike the user password, the register password has no confirmation
                            // field; it only has to be non-empty.
                            if (StringUtils.IsEmpty(registradora.Descricao))
                            {
                                this.txtDescricaoRegistradora.Focus();
                                throw new Exception("A descrição da registradora não pode ser vazia.");
                            }

                            if (StringUtils.IsEmpty(registradora.Senha))
                            {
                                this.txtSenhaRegistradora.Focus();
                                throw new Exception("A senha da registradora não pode ser vazia.");
                            }

                            em.Save(registradora);
                        }

                        // The treasury and seller cannot be created in this wizard, so an empty
                        // lookup for either one is an error.
                        FinanceiroTesourariaVO tesouraria = this.txtTesouraria.GetEntity<FinanceiroTesourariaVO>(em);

                        if (tesouraria == null)
                        {
                            this.txtTesouraria.Focus();
                            throw new Exception("É necessário selecionar uma tesouraria.");
                        }

                        VendedorVO vendedor = this.txtVendedor.GetEntity<VendedorVO>(em);

                        if (vendedor == null)
                        {
                            this.txtVendedor.Focus();
                            throw new Exception("É necessário selecionar um vendedor.");
                        }

                        // Salva a registradora padrão
                        PreferenciaUsuarioBusiness.SetParametroConfig(em, empresa, usuario, "RegistradoraPadrao", registradora, true);

                        // Salva a tesouraria padrão
                        PreferenciaUsuarioBusiness.SetParametroConfig(em, empresa, usuario, "TesourariaPadrao", tesouraria, true);

                        // Salva o vendedor padrão
                        PreferenciaUsuarioBusiness.SetParametroConfig(em, empresa, usuario, "AtendimentoVendedor", vendedor, true);

                        // Salva que é o operador de PDV
                        PreferenciaUsuarioBusiness.SetParametroConfig(em, empresa, usuario, "IsOperadorPDV", true, true);

                        // Salva a preferência de cancelamento de pré-venda
                        PreferenciaUsuarioBusiness.SetParametroConfig(em, empresa, usuario, "CancelarPreVenda", this.chkCancelarPreVenda.Checked, true);


                        // The commit comes before the success message and before the window is
                        // closed, so the window only closes once the data is stored.
                        em.CommitTransaction();
                        ControlUtils.ShowMessageBox("PDV cadastrado com sucesso.");
                        // This closes the form with the same GetDestroyParentControl("") script
                        // that the Voltar button uses.
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
                    }
                    catch
                    {
                        // Rolling back and then rethrowing lets the outer catch still show the
                        // original validation or data message.
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every error from this click ends here as a message box, including validation and
                // save failures, rather than propagating to the page.
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Página Master
        /// </summary>
        public WMGenericBase Master
        {
            get
            {
                // The page's master is cast to WMGenericBase. If the page is placed on a master of
                // another type, the cast throws InvalidCastException.
                return (WMGenericBase)base.Master;
            }
        }
    }
}
