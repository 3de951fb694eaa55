/*
 * Builds a preferences page with two sections, one for company preferences and one for user
 * preferences, each holding one tab per menu the logged user may access. OnInit queries the
 * permitted non-mobile menus and adds a tab per menu, each holding a preferences user control tied
 * to a shared grid of companies or users. Page_Load wires the search fields and buttons, and on
 * the first request seeds each grid with the logged company or user and sets the tab titles. The
 * search handlers resolve the chosen company or user through LoadEmpresa or LoadUsuario into the
 * _empresa and _usuario fields, then load preferences into one tab or all of them.
 * confirmarTodos_Click saves every tab of whichever section is selected.
 */
using Veltatec.Base.Utils;
using PelnoDex.Business.Cadastros.Sistema;

namespace PelnoDex.Web.Sistema
{
    using Veltatec.Business;
    using PelnoDex.Web.Gui.UserControls.Generic;
    using Veltatec.Data.Framework.Criteria;
    using PelnoDex.Domain.Entities.Sistema;
    using PelnoDex.Web.Gui.Controls.Sistema;
    using Veltatec.Data;
    using Veltatec.Data.Utils;
    using Veltatec.Data.Framework.Manager;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.Seguranca;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Utils;
    using System;
    using System.Linq.Expressions;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Xml.Serialization;
    using Veltatec.Domain.Contracts.Contracts;
    using PelnoDex.Domain.Entities.Sistema.Usuario;
    using PelnoDex.Web.UI.Entity.Controls;
    using Ext.Net;
    using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
    using PelnoDex.Web.UI.Entity.Extensions;
    using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates;

    public partial class FrmCentralPreferencias : WPGenerica
    {
        /// <summary>
        /// Company the search handlers load preferences for; set by Page_Load and LoadEmpresa and
        /// read right after by the same request's handler, since a new page instance serves each
        /// request.
        /// </summary>
        private EmpresaVW _empresa;
        /// <summary>
        /// User counterpart of _empresa, set by Page_Load and LoadUsuario.
        /// </summary>
        private UsuarioVO _usuario;

        /// <summary>
        /// Casts base.Master, so a page hosted under a master of another type throws
        /// InvalidCastException on first access.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get { return (WMGenericDefault)base.Master; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Runs on every request, postbacks included, because the search and confirm handlers
            // walk tabPanelEmpresa.Items and tabPanelUsuario.Items and need the dynamic tabs to
            // exist again.
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
            {
                try
                {
                    UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                    // The grids get their entity type and column handlers before any tab is built,
                    // because each tab's user control is handed a reference to these grids.
                    this.genericEmpresaList.EntityInstance = new EmpresaVW();
                    genericEmpresaList.OnLoadColumns += UcGenericEntityListEmpresa_OnLoadColumns;

                    this.genericUsuarioList.EntityInstance = new UsuarioVO();
                    genericUsuarioList.OnLoadColumns += UcGenericEntityListUsuario_OnLoadColumns;

                    var vw = new UsuarioAcessoPreferenciaEmpresaVW();
                    // Selects only Menu.Id and Menu.Descricao, which are all AddPanelEmpresa
                    // reads: the Id builds control IDs and the Descricao becomes the tab title.
                    // Rows are limited to the logged user, non-mobile menus and granted
                    // permission.
                    var result = em.GetAllList<UsuarioAcessoPreferenciaEmpresaVW>(vw, ExpressionList.New(() => vw.Menu.Id, () => vw.Menu.Descricao),
                                                                                  DetachedCriteria.New(
                                                                                  () => vw.Usuario.Id == usuario.Id,
                                                                                  () => vw.Menu.IsMobile == false,
                                                                                  () => vw.Permissao == true));


                    var vwUsuario = new UsuarioAcessoPreferenciaUsuarioVW();
                    // Same query against the user-preference view; its rows become the tabs of the
                    // user section.
                    var resultUsu = em.GetAllList<UsuarioAcessoPreferenciaUsuarioVW>(vwUsuario, ExpressionList.New(() => vwUsuario.Menu.Id, () => vwUsuario.Menu.Descricao),
                                                                                  DetachedCriteria.New(
                                                                                  () => vwUsuario.Usuario.Id == usuario.Id,
                                                                                  () => vwUsuario.Menu.IsMobile == false,
                                                                                  () => vwUsuario.Permissao == true));

                    // With no permitted menu the whole company section is hidden rather than shown
                    // with an empty tab panel.
                    if (result.Count > 0)
                    {
                        foreach (UsuarioAcessoPreferenciaEmpresaVW acesso in result)
                        {
                            this.AddPanelEmpresa(acesso.Menu);
                        }
                    }
                    else
                    {
                        pnlEmpresaPreferencias.Visible = false;
                    }

                    // The header label is filled once; later requests rely on the control keeping
                    // what was set on the first request.
                    if (!this.IsPostBack)
                    {
                        PrencherLabelUsuarioEmpresa();
                    }

                    if (resultUsu.Count > 0)
                    {
                        foreach (UsuarioAcessoPreferenciaUsuarioVW acesso in resultUsu)
                        {
                            this.AddPanelUsuario(acesso.Menu);
                        }
                    }
                    else
                    {
                        pnlUsuarioPreferencias.Visible = false;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while querying or building tabs rolls back the manager's
                    // transaction and is shown as a notification instead of failing the page; tabs
                    // added before the failure stay on the page.
                    em.RollbackTransaction();
                    ControlUtils.ShowNotificationError(ex);
                }
            }
        }

        /// <summary>
        /// Reloads the logged company by its Id with only Id and NomeRazao filled, then writes an
        /// HTML header naming it.
        /// </summary>
        private void PrencherLabelUsuarioEmpresa()
        {
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
            empresa = EmpresaBusiness.GetEmpresa(empresa.Id.ToInteger(), ExpressionList.New(() => empresa.Id,
                                                                                      () => empresa.PessoaJuridica.Pessoa.NomeRazao));

            // The {0:0} format prints the Id with no decimals, so an Id of 12 yields "12 - "
            // followed by the name; the name is HTML-encoded before it goes into the markup.
            labelUsuarioEmpresa.Html = string.Format(
            "<div style='background-color: #fb8c00; border-top: 3px solid #dd7b00; color: white; padding: 3px 7px 5px 7px; font-size: 14px; font-weight: bold;'>Preferências de Usuário da Empresa: {0:0} - {1}</div>",
            empresa.Id,
            System.Web.HttpUtility.HtmlEncode(empresa.PessoaJuridica.Pessoa.NomeRazao));
        }

        /// <summary>
        /// Column setup for the company grid: a narrow code column and the company name. The
        /// empresa instance exists only so the lambdas can name its properties.
        /// </summary>
        private void UcGenericEntityListEmpresa_OnLoadColumns(LoadGridEventArgs args)
        {
            var empresa = new EmpresaVW();
            ControlUtils.AddColumn(args.Configure, () => empresa.Id, new ColumnMetaData()
            {
                Header = "Código",
                Width = 20
            });

            ControlUtils.AddColumn(args.Configure, () => empresa.PessoaJuridica.Pessoa.NomeRazao, new ColumnMetaData()
            {
                Header = "Empresa"
            });
        }

        /// <summary>
        /// Column setup for the user grid: a narrow code column and the user name.
        /// </summary>
        private void UcGenericEntityListUsuario_OnLoadColumns(LoadGridEventArgs args)
        {
            var usuario = new UsuarioVO();
            ControlUtils.AddColumn(args.Configure, () => usuario.Id, new ColumnMetaData()
            {
                Header = "Código",
                Width = 20
            });

            ControlUtils.AddColumn(args.Configure, () => usuario.Nome, new ColumnMetaData()
            {
                Header = "Usuário"
            });
        }

        /// <summary>
        /// Adds one company-section tab for a menu. IDs come from the menu Id, so menu 7 gives
        /// panel "panelEmpresa7" and control "preferencia_empresa_7"; keeping them unique depends
        /// on the query returning each menu once.
        /// </summary>
        public void AddPanelEmpresa(MenuVO menu)
        {
            PPanel child = new PPanel();
            child.ID = "panelEmpresa" + menu.Id.ToString();
            child.Padding = 0;
            child.Title = menu.Descricao;
            child.Border = false;
            child.Layout = "FitLayout";

            UcPreferenciasEmpresa uc = new UcPreferenciasEmpresa();
            uc.ID = "preferencia_empresa_" + menu.Id.ToString();
            uc.MenuId = menu.Id.ToInteger();
            // Each tab hides its own cancel button and labels its confirm button as saving only
            // that tab, since btnConfirmarTodos saves all tabs at once.
            uc.HideButtonCancelar = true;
            // Every tab shares the one company grid, so the companies listed there are the same
            // across tabs.
            uc.UcGenericEntityList = this.genericEmpresaList;
            uc.ConfirmarText = "Confirmar apenas esta aba";

            uc.ChangeListener += "changeListener({0})";

            // The user control is the panel's first content control; the handlers below reach it
            // as ContentControls[0] and cast it back.
            child.ContentControls.Add(uc);

            this.tabPanelEmpresa.Items.Add(child);
        }

        /// <summary>
        /// User-section twin of AddPanelEmpresa, using the "panelUsuario" and
        /// "preferencia_usuario_" prefixes and the shared user grid.
        /// </summary>
        public void AddPanelUsuario(MenuVO menu)
        {
            PPanel child = new PPanel();
            child.ID = "panelUsuario" + menu.Id.ToString();
            child.Padding = 0;
            child.Title = menu.Descricao;
            child.Border = false;
            child.Layout = "FitLayout";

            UcPreferenciasUsuario uc = new UcPreferenciasUsuario();
            uc.ID = "preferencia_usuario_" + menu.Id.ToString();
            uc.MenuId = menu.Id.ToInteger();
            uc.HideButtonCancelar = true;
            uc.UcGenericEntityList = this.genericUsuarioList;
            uc.ConfirmarText = "Confirmar apenas esta aba";

            uc.ChangeListener += "changeListener({0})";

            child.ContentControls.Add(uc);

            this.tabPanelUsuario.Items.Add(child);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            // Search-field setup and button wiring below run on every request so the direct events
            // still reach their handlers on postbacks.
            base.Page_Load(sender, e);

            _empresa = PageUtils.GetEmpresaVWLogada(this.Page);
            _usuario = PageUtils.GetUsuarioLogado(this.Page);

            EmpresaVW empresaVW = new EmpresaVW();
            // Binds the search field to the EmpresaVW type and makes txtEmpresaDescricao show the
            // chosen company's text; GetEntity<EmpresaVW> later reads the selection back from it.
            this.txtEmpresa.SetDataColumn(() => empresaVW, null);
            this.txtEmpresa.DefaultTextControl = this.txtEmpresaDescricao;
            this.txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            this.txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.btnAdicionarEmpresa.DirectClick += btnAdicionarEmpresa_Click;
            this.btnBuscarEmpresa.DirectClick += btnBuscarEmpresa_Click;
            this.btnBuscarTodasEmpresas.DirectClick += btnBuscarTodasEmpresas_Click;

            UsuarioVO usuarioVO = new UsuarioVO();
            this.txtUsuario.SetDataColumn(() => usuarioVO, null);
            this.txtUsuario.DefaultTextControl = this.txtUsuarioDescricao;
            this.txtUsuario.ConsultaUrl = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";
            this.txtUsuario.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtUsuario.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.btnAdicionarUsuario.DirectClick += btnAdicionarUsuario_Click;
            this.btnBuscarUsuario.DirectClick += btnBuscarUsuario_Click;
            this.btnBuscarTodosUsuarios.DirectClick += btnBuscarTodosUsuarios_Click;

            if (!IsPostBack)
            {
                // The client-side handler runs whenever a row is added to or removed from the
                // company grid, passing the grid and the company tab panel.
                this.genericEmpresaList.Store.Listeners.Add.Handler += "AlterarTitleAdicionarGrid(" + genericEmpresaList.gridPanel.ClientID + ", " + tabPanelEmpresa.ClientID + ");";
                this.genericEmpresaList.Store.Listeners.Remove.Handler += "AlterarTitleAdicionarGrid(" + genericEmpresaList.gridPanel.ClientID + ", " + tabPanelEmpresa.ClientID + ");";

                this.genericUsuarioList.Store.Listeners.Add.Handler += "AlterarTitleAdicionarGrid(" + genericUsuarioList.gridPanel.ClientID + ", " + tabPanelUsuario.ClientID + ");";
                this.genericUsuarioList.Store.Listeners.Remove.Handler += "AlterarTitleAdicionarGrid(" + genericUsuarioList.gridPanel.ClientID + ", " + tabPanelUsuario.ClientID + ");";

                _empresa = PageUtils.GetEmpresaVWLogada(this.Page);
                // The logged user is filled before going into the user grid, while the company is
                // filled inside the AddGrid call instead.
                _usuario = PageUtils.GetUsuarioLogado(this.Page).FillEntity<UsuarioVO>();


                this.genericEmpresaList.PrepareGrid();
                // Seeds the company grid with the logged company, keyed by its primary key, so the
                // grid starts with one row.
                this.genericEmpresaList.AddGrid(this._empresa.PrimaryKey, this._empresa.FillEntity<EmpresaVW>());

                this.genericUsuarioList.PrepareGrid();
                this.genericUsuarioList.AddGrid(this._usuario.PrimaryKey, this._usuario);

                this.tabPanelEmpresa.Listeners.TabChange.Handler += "AlterarBotaoCarregarTitulo(" + tabPanelEmpresa.ClientID + ", " + btnBuscarEmpresa.ClientID + ", " + cpfButtonsEmpresa.ClientID + ");";
                this.tabPanelUsuario.Listeners.TabChange.Handler += "AlterarBotaoCarregarTitulo(" + tabPanelUsuario.ClientID + ", " + btnBuscarUsuario.ClientID + ", " + cpfButtonsUsuario.ClientID + ");";

                // Opens a Yes/No dialog; the answer reaches confirmarTodos_Click as its value
                // argument, which returns at once on No.
                this.btnConfirmarTodos.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmar", "Deseja salvar todas as preferências?", confirmarTodos_Click);
                // The outer tab change handler receives tabPanel and btnConfirmarTodos, so the
                // confirm-all button can follow the selected section.
                this.tabPanel.Listeners.TabChange.Handler += "AlterarBotaoConfirmarTodosTitulo(" + tabPanel.ClientID + ", " + btnConfirmarTodos.ClientID + ");";

                this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");

                // On the first request the search fields are empty, so both loaders fall back to
                // the logged company and user; this leaves the fields non-null for the title loops
                // below.
                LoadEmpresa();
                LoadUsuario();

                // Sends one client call per tab to set its default title text to "[Id - name]" for
                // the logged company; a company with Id 3 gives a text starting "[3 - ".
                foreach (Component component in this.tabPanelEmpresa.Items)
                {
                    var uc = (UcPreferenciasEmpresa)(component).ContentControls[0];
                    // The name is encoded before it is inserted into a single-quoted JavaScript
                    // string.
                    ControlUtils.Call("AlterarTitleCarregarDefaultText(" + genericEmpresaList.gridPanel.ClientID + ", " + component.ClientID + ", '[" + _empresa.Id + " - " + System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(_empresa.PessoaJuridica.Pessoa.NomeRazao)) + "]');");
                }

                // Same title call for the user tabs, using the logged user's Id and Nome.
                foreach (Component component in this.tabPanelUsuario.Items)
                {
                    var uc = (UcPreferenciasUsuario)(component).ContentControls[0];
                    ControlUtils.Call("AlterarTitleCarregarDefaultText(" + genericUsuarioList.gridPanel.ClientID + ", " + component.ClientID + ", '[" + _usuario.Id + " - " + System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(_usuario.Nome)) + "]');");
                }
            }
        }

        /// <summary>
        /// Exposed as a direct method so the confirm dialog's client script can call it, with a
        /// loading mask shown during the call.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Sistema", ShowMask = true)]
        public void confirmarTodos_Click(bool value)
        {
            if (!value)
                return;

            using (Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
            {
                try
                {
                    PTabPanel tabPanelObj;
                    String txt;
                    // The hidden field holds the client ID of the selected outer section, compared
                    // here to each section panel's ClientID; a value matching neither throws and
                    // is reported through the catch below.
                    var sel = hiddenAbaSelected.StatelessValue.ToString();
                    if (sel == pnlEmpresaPreferencias.ClientID)
                    {
                        tabPanelObj = this.tabPanelEmpresa;
                        txt = "Empresa";
                    }
                    else if (sel == pnlUsuarioPreferencias.ClientID)
                    {
                        tabPanelObj = this.tabPanelUsuario;
                        txt = "Usuário";
                    }
                    else
                    {
                        throw new Exception("Nenhuma aba selecionada.");
                    }

                    // Asks every tab's control to confirm in order; the first exception ends the
                    // loop and skips the success notice, while tabs confirmed before it are not
                    // undone here.
                    foreach (Component component in tabPanelObj.Items)
                    {
                        // Cast through IUcPreferencias so the one loop serves both sections, each
                        // holding its own user control type.
                        var uc = ((IUcPreferencias)(component).ContentControls[0]);
                        uc.UcPreferencias.confirmar_Click(false);
                    }

                    ControlUtils.ShowNotification("Todas preferências de " + txt + " salvas com sucesso");
                }
                catch (Exception ex)
                {
                    ControlUtils.ShowNotificationError(ex);
                }
            }
        }

        /// <summary>
        /// Resolves the company to search: the one chosen in txtEmpresa, or on the first request
        /// only, the logged company with Id and NomeRazao filled.
        /// </summary>
        private void LoadEmpresa()
        {
            this._empresa = this.txtEmpresa.GetEntity<EmpresaVW>();
            if (!IsPostBack)
            {
                EmpresaVW vw = new EmpresaVW();
                this._empresa = _empresa ?? PageUtils.GetEmpresaVWLogada(this.Page).FillEntity<EmpresaVW>(ExpressionList.New(() => vw.Id, () => vw.PessoaJuridica.Pessoa.NomeRazao));
            }

            // On a postback with no company chosen there is no fallback, so the field gets focus
            // and the message goes to the caller's catch as a notification.
            if (this._empresa == null)
            {
                this.txtEmpresa.Focus();
                throw new Exception("Selecione uma empresa");
            }
        }

        /// <summary>
        /// Loads preferences only into the active company tab, then lets client script retitle that
        /// tab from the grid, tab panel and search field.
        /// </summary>
        private void btnBuscarEmpresa_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadEmpresa();

                // ActiveTab is one of the panels built in AddPanelEmpresa, so its first content
                // control is the company preferences control.
                UcPreferenciasEmpresa uc = (UcPreferenciasEmpresa)(tabPanelEmpresa.ActiveTab).ContentControls[0];
                uc.LoadPreferencias(this._empresa);

                ControlUtils.Call("AlterarTitleCarregarGrid(" + genericEmpresaList.gridPanel.ClientID + ", " + tabPanelEmpresa.ClientID + ", " + this.txtEmpresa.ClientID + ");");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Loads the same company into every company tab, with one client retitle call per tab.
        /// </summary>
        private void btnBuscarTodasEmpresas_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadEmpresa();

                foreach (Component component in this.tabPanelEmpresa.Items)
                {
                    UcPreferenciasEmpresa uc = (UcPreferenciasEmpresa)(component).ContentControls[0];
                    uc.LoadPreferencias(this._empresa);

                    ControlUtils.Call("AlterarTitleCarregarPanel(" + genericEmpresaList.gridPanel.ClientID + ", " + component.ClientID + ", " + this.txtEmpresa.ClientID + ");");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Appends the company chosen in txtEmpresa to the shared grid keyed by its primary key;
        /// with nothing chosen the click does nothing.
        /// </summary>
        private void btnAdicionarEmpresa_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var result = this.txtEmpresa.GetEntity<EmpresaVW>();

                if (result != null)
                    this.genericEmpresaList.AddGrid(result.PrimaryKey, result);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }


        /// <summary>
        /// Resolves the user to search the same way LoadEmpresa does for the company.
        /// </summary>
        private void LoadUsuario()
        {
            UsuarioVO usuarioVO = new UsuarioVO();
            this._usuario = this.txtUsuario.GetEntity<UsuarioVO>() ?? PageUtils.GetUsuarioLogado(this.Page);
            this._usuario.FillEntity<UsuarioVO>(ExpressionList.New(() => usuarioVO.Nome));

            // This assignment replaces the one above, so the result is the search field's user, or
            // on the first request the filled logged user; on a postback with an empty field it is
            // null and the method throws.
            this._usuario = this.txtUsuario.GetEntity<UsuarioVO>();
            if (!IsPostBack)
            {
                this._usuario = _usuario ?? PageUtils.GetUsuarioLogado(this.Page).FillEntity<UsuarioVO>();
            }

            if (this._usuario == null)
            {
                this.txtUsuario.Focus();
                throw new Exception("Selecione um usuário");
            }
        }

        /// <summary>
        /// Loads preferences for the resolved user into the active user tab only, then retitles it
        /// through client script.
        /// </summary>
        private void btnBuscarUsuario_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadUsuario();

                UcPreferenciasUsuario uc = (UcPreferenciasUsuario)(tabPanelUsuario.ActiveTab).ContentControls[0];
                uc.LoadPreferencias(this._usuario);

                ControlUtils.Call("AlterarTitleCarregarGrid(" + genericUsuarioList.gridPanel.ClientID + ", " + tabPanelUsuario.ClientID + ", " + this.txtUsuario.ClientID + ");");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Loads the resolved user into every user tab, one client retitle call per tab.
        /// </summary>
        private void btnBuscarTodosUsuarios_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadUsuario();

                foreach (Component component in this.tabPanelUsuario.Items)
                {
                    UcPreferenciasUsuario uc = (UcPreferenciasUsuario)(component).ContentControls[0];
                    uc.LoadPreferencias(this._usuario);

                    ControlUtils.Call("AlterarTitleCarregarPanel(" + genericUsuarioList.gridPanel.ClientID + ", " + component.ClientID + ", " + this.txtUsuario.ClientID + ");");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Appends the user chosen in txtUsuario to the shared user grid; a null selection is
        /// ignored.
        /// </summary>
        private void btnAdicionarUsuario_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var result = this.txtUsuario.GetEntity<UsuarioVO>();

                if (result != null)
                    this.genericUsuarioList.AddGrid(result.PrimaryKey, result);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }
    }
}
