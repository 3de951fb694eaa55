/*
 * Starts a new counter service for a salesperson and opens it in a tab of the parent window. On
 * load, the page wires the salesperson search field and asks the user's preferences for a default
 * salesperson. If one is found, the service starts at once with no password. Otherwise the user
 * picks a salesperson and types a password, and the confirm button authenticates them before
 * calling the same start routine. That routine creates the record, builds the counter page URL
 * from the record key, tab id and menu id, opens the tab, and finally sends the parent-destroy
 * call even when an error occurs.
 */
namespace PelnoDex.Web.Operacoes.Atendimento
{
    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Ext.Net;
    using PelnoDex.Business.Cadastros;
    using PelnoDex.Business.Cadastros.Pessoa;
    using PelnoDex.Business.Operacoes;
    using PelnoDex.Business.Operacoes.Atendimento;
    using PelnoDex.Business.Preferencias.Usuario.Cadastro;
    using PelnoDex.Core;
    using PelnoDex.Domain.Entities.Cadastro.Atendimento;
    using PelnoDex.Domain.Entities.Cadastro.Pessoa;
    using PelnoDex.Domain.Entities.Cadastro.Seguranca;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using PelnoDex.Domain.Entities.Operacao.Atendimento;
    using PelnoDex.Domain.Entities.Sistema;
    using PelnoDex.Domain.Enums;
    using PelnoDex.Domain.Enums.Atendimento;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Entity.Extensions;
    using PelnoDex.Web.UI.Utils;
    using System;
    using System.Web.UI;

    public partial class FrmNovoAtendimento : WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            //txtVendedor
            VendedorVO vendedor = new VendedorVO();
            txtVendedor.SetDataColumn(() => vendedor);
            txtVendedor.DefaultTextControl = txtVendedorNome;
            txtVendedor.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_Vendedor.aspx";
            // The trigger click and the special key both go to the shared lookup handlers, which
            // use ConsultaUrl to open the salesperson register.
            txtVendedor.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtVendedor.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            //txtSenha
            this.txtSenha.DirectEvents.KeyDown.ExtraParams.Add(ControlUtils.GetKeyExtraParameter());

            //Carregar tela
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
            // When the preferences return a salesperson, the service starts immediately and the
            // password step is skipped. A null result leaves the form waiting for
            // btnConfirmarAcesso.
            VendedorVO vendedorAtendimento = PreferenciaUsuarioAtendimentoBusiness.GetAtendimentoVendedor(PageUtils.GetEmpresaLogada(Page), usuario);
            if (vendedorAtendimento != null)
            {
                IniciarNovoAtendimento(empresa, usuario, vendedorAtendimento);
            }
        }

        #region Métodos

        private void DoConfirmarAcessoClick()
        {
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
            VendedorVO vendedor = new VendedorVO();
            // Only these columns are read from the chosen entity: the primary key, plus the
            // password, blocked flag and person-inactive flag that are then passed to
            // authentication.
            vendedor = txtVendedor.GetEntity<VendedorVO>(ExpressionList.New(() => vendedor.Id, //Primary key
                                                                            () => vendedor.Senha,
                                                                            () => vendedor.IsBloqueado,
                                                                            () => vendedor.PessoaFisica.Pessoa.Inativo
                                                                           ));

            if (VendedorBusiness.IsVendedorAutenticado(vendedor, txtSenha.Text))
            {
                IniciarNovoAtendimento(empresa, usuario, vendedor);
            }
            else
            {
                // On failure no service is created and the window stays open, with focus back on
                // the password so the user can retry.
                txtSenha.Focus();
                ControlUtils.ShowApplicationError("Vendedor não autenticado, senha incorreta.");
            }
        }

        private void IniciarNovoAtendimento(EmpresaVO empresa, UsuarioVO usuario, VendedorVO vendedor)
        {
            try
            {
                AtendimentoVO atendimento = AtendimentoBusiness.IniciarAtendimento(empresa, usuario, vendedor, true, AtendimentoTipoEnum.Atendimento);

                PageVO page = Repository.Paginas["~/Operacoes/Atendimento/FrmAtendimentoBalcao.aspx"];
                string tabId = Request["TabId"];
                // The tab id is made relative to the parent window without doubling the prefix.
                // For example, "tab3" becomes "parent.tab3", while "parent.tab3" is kept as is.
                if (!tabId.StartsWith("parent.")) { tabId = "parent." + tabId; }
                string url = string.Format("{0}?AtendimentoKeys={1}&TabId={2}&MenuId={3}"
                                           , page.Url
                                           , atendimento.PrimaryKey //1
                                           , tabId //2
                                           , this.MenuId //3
                                          );
                // With Id 42, the tab name is "Atendimento42" and the title is "Atendimento - "
                // followed by 42 as formatted by FormatInteger.
                string tabOperacaoName = string.Format("{0}{1:0}", "Atendimento", atendimento.Id);
                string tabOperacaoTitle = "Atendimento - " + FormaterUtils.FormatInteger(atendimento.Id);
                ControlUtils.ShowTabCadOperacao(tabId, tabOperacaoName, tabOperacaoTitle, Page, url, true);
            }
            catch (Exception ex)
            {
                // Any exception from creating the service or opening the tab is shown to the user
                // instead of propagating out of the page.
                ControlUtils.ShowApplicationError(ex);
            }
            finally
            {
                // Because this sits in finally, the parent-destroy call is sent on both success
                // and error.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
            }
        }

        #region btnConfirmarAcesso

        public void btnConfirmarAcesso_Click(object sender, DirectEventArgs e)
        {
            DoConfirmarAcessoClick();
        }

        #endregion btnConfirmarAcesso

        #endregion Métodos

        #region Propriedades

        /// <summary>
        /// The cast throws InvalidCastException if the page runs under a master of another type.
        /// </summary>
        public new WMGenericDefault Master
        {
            get { return (WMGenericDefault)base.Master; }
        }

        #endregion Propriedades
    }
}
