/*
 * Code-behind for a preferences page where the user picks companies and users, lists them in two
 * grids and loads each one's preferences into two preference user controls. OnInit binds each grid
 * to an entity type and a column callback, and on the first request it fills the header banner
 * with the logged-in company. Page_Load reads the menu id and builds both preference controls
 * under ids derived from it. It also wires the search fields and buttons, and on the first request
 * it seeds each grid with the logged-in company and user and starts a contract update. Search
 * buttons load preferences for the picked entity or the logged-in one, and add buttons put the
 * picked entity into its grid.
 */
using Veltatec.Api.Client.Dtos.Cliente;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using log4net;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Business.Operacoes.Calsalio;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Gui.Controls.Sistema;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Helpers;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq.Expressions;

namespace PelnoDex.Web.Sistema
{
    public partial class FrmPreferencias : WPGenerica
    {
        /// <summary>
        /// Both controls are created anew in Page_Load on every request, and the button handlers
        /// use these fields expecting that build to have run.
        /// </summary>
        UcPreferenciasEmpresa ucPreferenciasEmpresa;
        UcPreferenciasUsuario ucPreferenciasUsuario;

        /// <summary>
        /// Each grid's entity type and column callback are set here, ahead of Page_Load, where the
        /// grids are prepared and seeded on the first request.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.genericEmpresaList.EntityInstance = new EmpresaVW();
            this.genericEmpresaList.OnLoadColumns += GenericEmpresaList_OnLoadColumns;

            this.genericUsuarioList.EntityInstance = new UsuarioVO();
            this.genericUsuarioList.OnLoadColumns += GenericUsuarioList_OnLoadColumns;

            // The banner is built only on the first request and is not rebuilt on postbacks.
            if (!IsPostBack)
            {
                PrencherLabelUsuarioEmpresa();
            }
        }

        /// <summary>
        /// Only the Id and the name of the logged-in company are requested, and then the orange
        /// banner is built; an Id of 12 prints as "12" under the "0" format.
        /// </summary>
        private void PrencherLabelUsuarioEmpresa()
        {
            var empresaId = PageUtils.GetEmpresaLogada(Page).Id.Value;

            // This instance only gives the lambdas properties to name; the business call's result
            // replaces it.
            EmpresaVO empresa = new EmpresaVO();
            empresa = EmpresaBusiness.GetEmpresaVO(empresaId, ExpressionList.New(
                () => empresa.Id,
                () => empresa.PessoaJuridica.Pessoa.NomeRazao));

            // The company name is HTML-encoded before being inserted into HTML.
            labelUsuarioEmpresa.Html =
                $"<div style='background-color: #fb8c00; border-top: 3px solid #dd7b00; color: white; " +
                $"padding: 3px 7px 5px 7px; font-size: 14px; font-weight: bold;'>" +
                $"Preferências de Usuário da Empresa: {empresa.Id:0} - {System.Web.HttpUtility.HtmlEncode(empresa.PessoaJuridica.Pessoa.NomeRazao)}</div>";
        }

        /// <summary>
        /// The EmpresaVO instance is never filled and only serves as the target of the column
        /// expressions: a narrow code column of width 20 and a company name column.
        /// </summary>
        private void GenericEmpresaList_OnLoadColumns(Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments.LoadGridEventArgs args)
        {
            EmpresaVO empresa = new EmpresaVO();
            ControlUtils.AddColumn(args.Configure, () => empresa.Id, new ColumnMetaData() { Header = "Código", Width = 20 });
            ControlUtils.AddColumn(args.Configure, () => empresa.PessoaJuridica.Pessoa.NomeRazao, new ColumnMetaData() { Header = "Empresa" });
        }

        /// <summary>
        /// The UsuarioVO instance only serves as the target of the column expressions: a code
        /// column of width 20 and a user name column.
        /// </summary>
        private void GenericUsuarioList_OnLoadColumns(Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments.LoadGridEventArgs args)
        {
            UsuarioVO usuario = new UsuarioVO();
            ControlUtils.AddColumn(args.Configure, () => usuario.Id, new ColumnMetaData() { Header = "Código", Width = 20 });
            ControlUtils.AddColumn(args.Configure, () => usuario.Nome, new ColumnMetaData() { Header = "Usuário" });
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // The query string is read only when it has parameters; with none, MenuId keeps
                // whatever value it already held.
                if (Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection querystring = Page.Request.QueryString;

                    if (querystring[QUERY_STRING_MENU_ID] == null)
                    {
                        // This exception is caught below and shown as an application error, so
                        // neither preference control gets built on this request.
                        throw new InvalidOperationException("Menu não é válido.");
                    }

                    // Non-numeric text makes Convert.ToInt32 throw, and that is also handled by
                    // the catch below.
                    this.MenuId = Convert.ToInt32(querystring[QUERY_STRING_MENU_ID]);
                }

                // The control id follows the menu id, so menu 7 gives "preferencia_empresa_7", and
                // the same id comes back on postbacks for that menu.
                this.ucPreferenciasEmpresa = new UcPreferenciasEmpresa();
                this.ucPreferenciasEmpresa.ID = "preferencia_empresa_" + this.MenuId.ToString();
                this.ucPreferenciasEmpresa.MenuId = this.MenuId.ToInteger();
                this.ucPreferenciasEmpresa.UcGenericEntityList = this.genericEmpresaList;
                this.ucPreferenciasEmpresa.AfterSetComponents += UcPreferenciasEmpresa_AfterSetComponents;
                this.panelEmpresaPreferencias.ContentControls.Add(this.ucPreferenciasEmpresa);

                this.ucPreferenciasUsuario = new UcPreferenciasUsuario();
                this.ucPreferenciasUsuario.ID = "preferencia_usuario_" + this.MenuId.ToString();
                this.ucPreferenciasUsuario.MenuId = this.MenuId.ToInteger();
                this.ucPreferenciasUsuario.UcGenericEntityList = this.genericUsuarioList;
                this.ucPreferenciasUsuario.AfterSetComponents += UcPreferenciasUsuario_AfterSetComponents;
                this.panelUsuarioPreferencias.ContentControls.Add(this.ucPreferenciasUsuario);

                // The search field is bound to EmpresaVW, shows its text in the description box,
                // and opens the company register page for lookups.
                this.txtEmpresa.SetDataColumn(() => new EmpresaVW(), null);
                this.txtEmpresa.DefaultTextControl = this.txtEmpresaDescricao;
                this.txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
                this.txtEmpresa.DirectEvents.TriggerClick.Event += Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtEmpresa.DirectEvents.SpecialKey.Event += Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                this.txtUsuario.SetDataColumn(() => new UsuarioVO(), null);
                this.txtUsuario.DefaultTextControl = this.txtUsuarioDescricao;
                this.txtUsuario.ConsultaUrl = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";
                this.txtUsuario.DirectEvents.TriggerClick.Event += Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtUsuario.DirectEvents.SpecialKey.Event += Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                this.btnAdicionarEmpresa.DirectClick += BtnAdicionarEmpresa_Click;
                this.btnBuscarEmpresa.DirectClick += BtnBuscarEmpresa_Click;
                this.btnAdicionarUsuario.DirectClick += BtnAdicionarUsuario_Click;
                this.btnBuscarUsuario.DirectClick += BtnBuscarUsuario_Click;

                // Seeding the grids only on the first request keeps postbacks from adding the
                // logged-in company and user again.
                if (!IsPostBack)
                {
                    EmpresaVW empresa = PageUtils.GetEmpresaVWLogada(Page);
                    UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

                    this.genericEmpresaList.PrepareGrid();
                    this.genericUsuarioList.PrepareGrid();

                    this.genericEmpresaList.AddGrid(empresa.PrimaryKey, EntityUtils.FillEntity(empresa));
                    this.genericUsuarioList.AddGrid(usuario.PrimaryKey, EntityUtils.FillEntity(usuario));

                    // The company id is passed as a double, and AtualizarContrato catches and logs
                    // its own failures.
                    TaskUtils.StartNew(() => AtualizarContrato((double)empresa.Id.Value));
                }
            }
            catch (Exception ex)
            {
                // Any failure above, including a missing or non-numeric menu id, is shown through
                // ShowApplicationError and not rethrown.
                ex.ShowApplicationError();
            }
        }

        /// <summary>
        /// When the search field holds no user, the logged-in user's preferences are loaded
        /// instead.
        /// </summary>
        private void BtnBuscarUsuario_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            UsuarioVO usuario = this.txtUsuario.GetEntity<UsuarioVO>() ?? PageUtils.GetUsuarioLogado(Page);
            this.ucPreferenciasUsuario.LoadPreferencias(usuario);
        }

        /// <summary>
        /// Nothing is added when no user is selected in the search field.
        /// </summary>
        private void BtnAdicionarUsuario_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            UsuarioVO usuario = this.txtUsuario.GetEntity<UsuarioVO>();

            if (usuario != null)
            {
                this.genericUsuarioList.AddGrid(usuario.PrimaryKey, usuario);
            }
        }

        /// <summary>
        /// When the search field holds no company, the logged-in company's preferences are loaded
        /// instead.
        /// </summary>
        private void BtnBuscarEmpresa_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            EmpresaVW empresa = this.txtEmpresa.GetEntity<EmpresaVW>() ?? PageUtils.GetEmpresaVWLogada(Page);
            this.ucPreferenciasEmpresa.LoadPreferencias(empresa);
        }

        /// <summary>
        /// Nothing is added when no company is selected in the search field.
        /// </summary>
        private void BtnAdicionarEmpresa_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            EmpresaVW empresa = this.txtEmpresa.GetEntity<EmpresaVW>();

            if (empresa != null)
            {
                this.genericEmpresaList.AddGrid(empresa.PrimaryKey, empresa);
            }
        }

        /// <summary>
        /// An empty component list disables the company tab and switches to the user tab; this
        /// handler never re-enables the company tab.
        /// </summary>
        private void UcPreferenciasEmpresa_AfterSetComponents(List<Ext.Net.Component> list)
        {
            if (list.Count == 0)
            {
                this.pnlEmpresaPreferencias.Disabled = true;
                this.tabPanel.ActiveTab = pnlUsuarioPreferencias;
            }
        }

        /// <summary>
        /// The user tab is enabled or disabled on each call, depending on whether the list has any
        /// components.
        /// </summary>
        private void UcPreferenciasUsuario_AfterSetComponents(List<Ext.Net.Component> list)
        {
            this.pnlUsuarioPreferencias.Disabled = (list.Count == 0);
        }

        /// <summary>
        /// Loads the company's CPF/CNPJ, looks up the remote client, stores its contract key, and
        /// then configures the company remotely. Any exception along the way is only logged.
        /// </summary>
        private void AtualizarContrato(double empresaId)
        {
            try
            {
                var empresa = new EmpresaVO();
                empresa = EmpresaBusiness.GetEmpresaVO(empresaId, ExpressionList.New(
                    () => empresa.Id,
                    () => empresa.PessoaJuridica.Pessoa.CpfCnpj));

                // The null-conditional chain passes null on to IsCalsalio and GetCliente when the
                // company or its person data is missing.
                var cpfCnpj = empresa?.PessoaJuridica?.Pessoa?.CpfCnpj;

                // Companies for which IsCalsalio returns true are skipped entirely: no remote
                // lookup, no save, no config call.
                if (ContratoCalsalioBusiness.IsCalsalio(cpfCnpj))
                {
                    return;
                }

                var cliente = VeltatecApiClienteHelper.GetCliente(cpfCnpj);
                // Stops when there is no client or its key is empty, so a stored contract is never
                // overwritten with an empty value.
                if (string.IsNullOrEmpty(cliente?.ContratoKey))
                {
                    return;
                }

                empresa.Contrato = cliente.ContratoKey;
                // Only the Contrato property is passed to Save.
                EntityUtils.Save(empresa ,() => empresa.Contrato);

                // This runs only after the save returns; if the save throws, the config call is
                // skipped and the error is logged.
                VeltatecApiEmpresaHelper.ConfigEmpresa(cliente);
            }
            catch (Exception ex)
            {
                GetLogger().LogError("Falha ao atualizar contrato.", ex);
            }
        }

        /// <summary>
        /// The logger is looked up by the runtime type of the page.
        /// </summary>
        private ILog GetLogger() => LoggerUtils.GetLogger(GetType());

        /// <summary>
        /// Hides the base Master property with a cast to WMGenericDefault; the cast throws if the
        /// page uses a different master type.
        /// </summary>
        public new WMGenericDefault Master => (WMGenericDefault)base.Master;
    }
}
