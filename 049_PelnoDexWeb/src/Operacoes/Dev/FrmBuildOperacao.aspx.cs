/*
 * Backs a page that creates or edits a build for a project by choosing which change requests go
 * into it. Picking a project loads that project's active requests in the Desenvolvida state into
 * gridSolicitacoes. The user moves rows into gridSolicitacoesSelecionadas, mostly on the client,
 * and btnConfirmar sends the PrimaryKey of every selected row back to be saved in one transaction.
 * When the query string carries a PrimaryKey, the first request loads that build, fills project
 * and version and preloads its linked requests, and Detalhar mode makes the page read-only. Both
 * grids share context menus, rebuilt each request from the user's preferences, that open, annotate
 * or change a request's state through a confirmation window whose pending choice is kept in hidden
 * fields between requests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Xml.Serialization;

using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Extensions;

using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;

using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Business.Operacoes.Dev;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Domain.Enums.Dev;
using PelnoDex.Business.Preferencias.Usuario.Dev;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Domain.Entities.Dev;

namespace PelnoDex.Web.Operacoes.Dev
{
    public partial class FrmBuildOperacao : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        #region [ Properties ]

        /// <summary>
        /// Raw TabId from the query string. Handlers pass it as "parent." + TabId to
        /// ControlUtils.ShowTabCadOperacao and forward it unchanged in the URLs they build.
        /// </summary>
        public string TabId { get; set; }
        /// <summary>
        /// Decrypted build key from the query string. Empty means a new build. A non-empty key
        /// switches Page_Load, the selected grid's filter and btnConfirmar_Click to work on an
        /// existing build.
        /// </summary>
        public string PrimaryKey { get; set; }

        /// <summary>
        /// Mode decrypted from the query string. Only Detalhar is tested in this page; on the first
        /// request it turns the form read-only.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipo { get; set; }

        #endregion

        #region [ Events ]

        /// <summary>
        /// Grid handlers and settings are attached here, after base.OnInit, so they exist on every
        /// request before Page_Load runs. Both stores start with AutoLoad off. Page_Load turns the
        /// selected grid's store on only for an existing build. The available grid fills only after
        /// a project is picked.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.gridSolicitacoes.PrepareGrid += GridSolicitacoesPrepareGrid;
            this.gridSolicitacoes.PrepareGridFiltersNotPostBack += GridSolicitacoesPrepareGridFilters;
            // Each grid gets its own hidden field for pre-filters. txtProjeto_SearchComplete reads
            // gridSolicitacoesHiddenPreFilters to decide whether filters from an earlier project
            // choice must be cleared.
            this.gridSolicitacoes.HiddenPreFilters = gridSolicitacoesHiddenPreFilters;
            this.gridSolicitacoes.StorePrimary.AutoLoad = false;
            this.gridSolicitacoes.PagingToolbar.HideRefresh = false;
            // Keeps pre-filters when refresh is pressed, so the project, IsAtiva and Estado
            // filters added in txtProjeto_SearchComplete still apply after a refresh.
            this.gridSolicitacoes.IgnoreClearPreFiltersOnRefresh = true;
            this.gridSolicitacoes.HasPageId = false;
            // With 1000 rows per page, a project's list normally fits on one page. This matters
            // because btnAddAll and btnRemoveAll move only the records currently loaded in the
            // client store.
            this.gridSolicitacoes.SetPageLimit(1000);

            this.gridSolicitacoesSelecionadas.PrepareGrid += GridSolicitacoesSelecionadasPrepareGrid;
            this.gridSolicitacoesSelecionadas.PrepareGridFiltersNotPostBack += GridSolicitacoesSelecionadasPrepareGridFilters;
            this.gridSolicitacoesSelecionadas.HiddenPreFilters = gridSolicitacoesSelecionadasHiddenPreFilters;
            this.gridSolicitacoesSelecionadas.StorePrimary.AutoLoad = false;
            this.gridSolicitacoesSelecionadas.HasPageId = false;
            this.gridSolicitacoesSelecionadas.PagingToolbar.HideRefresh = false;
            this.gridSolicitacoesSelecionadas.SetPageLimit(1000);

            // The load handler script is built by ExtHelper.RemoveMatchingRecords, with the
            // selected grid given first and the available grid second. It is set once here and
            // runs in the browser each time the selected store loads, including the AutoLoad for
            // an existing build.
            this.gridSolicitacoesSelecionadas.StorePrimary.Listeners.Load.Handler = ExtHelper.RemoveMatchingRecords(gridSolicitacoesSelecionadas, gridSolicitacoes);
        }

        /// <summary>
        /// Fills both context menus with the same items. Most items are added only when the
        /// logged-in user's developer preferences allow them; Detalhar and Exibir Arquivos are
        /// added for everyone. Page_Load calls this on every request, postbacks included, because
        /// menu items created in code, and their DirectEvents handlers, must be created again on
        /// the request that handles their click.
        /// </summary>
        private void InitMenus()
        {
            var usuario = PageUtils.GetUsuarioLogado(this.Page);
            // Four preferences are read once here and reused for both menus.
            // IsAnexarArquivoSolicitacaoMudanca is instead queried inside the loop, once per menu.
            var isPreferenciaEditarSolicitacaoMudanca = PreferenciaUsuarioDeveloperBusiness.IsEditarSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario);
            var isPreferenciaAtenderSolicitacaoMudanca = PreferenciaUsuarioDeveloperBusiness.IsAtenderSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario);
            var isPreferenciaAutorizarSolicitacaoMudanca = PreferenciaUsuarioDeveloperBusiness.IsAutorizarSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario);
            var isPreferenciaTarefa = PreferenciaUsuarioDeveloperBusiness.IsEditarTarefa(PageUtils.GetEmpresaLogada(Page), usuario);

            // Each menu's ParentComponent is the grid it is attached to, so the same loop body
            // serves the available list and the selected list.
            var menus = new Ext.Net.Menu[] { this.gridSolicitacoesContextMenu, this.gridSolicitacoesSelecionadasContextMenu };

            foreach (var menu in menus)
            {
                // This is a JavaScript expression, not a value. Sent with ParameterMode.Raw, it is
                // evaluated in the browser at click time and yields the id of the row selected in
                // that menu's own grid.
                var script = String.Format("{0}.getSelectionModel().getSelected().id", menu.ParentComponent.ClientID);

                if (isPreferenciaEditarSolicitacaoMudanca)
                {
                    var menuEditar = new Ext.Net.MenuItem();
                    // Suffixing the ID with the menu's ClientID keeps IDs distinct, since the loop
                    // creates one menuEditar for each of the two menus.
                    menuEditar.ID = "menuEditar_" + menu.ClientID;
                    menuEditar.Text = "Editar";
                    menuEditar.IconCls = "css-class-btnEditar";
                    menuEditar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuEditar_DirectClick);
                    menuEditar.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("solicitacaoId", script, Ext.Net.ParameterMode.Raw));
                    menu.Items.Add(menuEditar);
                }

                var menuDetalhar = new Ext.Net.MenuItem();
                menuDetalhar.ID = "menuDetalhar_" + menu.ClientID;
                menuDetalhar.Text = "Detalhar";
                menuDetalhar.IconCls = "css-class-btnDetalhar";
                menuDetalhar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuDetalhar_DirectClick);
                menuDetalhar.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("solicitacaoId", script, Ext.Net.ParameterMode.Raw));
                menu.Items.Add(menuDetalhar);

                if (isPreferenciaAtenderSolicitacaoMudanca)
                {
                    var menuPendente = new Ext.Net.MenuItem();
                    menuPendente.ID = "menuPendente_" + menu.ClientID;
                    menuPendente.Text = "Pendente";
                    menuPendente.IconCls = "css-class-btnEditar";
                    // Tag holds the target state and CommandName the success message.
                    // AlterarEstadoMenu_DirectClick reads both back from the clicked item, which
                    // lets every state item share one handler.
                    menuPendente.Tag = SolicitacaoMudancaEstadoEnum.Pendente;
                    menuPendente.CommandName = "Solicitação pendente.";
                    menuPendente.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.AlterarEstadoMenu_DirectClick);
                    menuPendente.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("solicitacaoId", script, Ext.Net.ParameterMode.Raw));
                    menu.Items.Add(menuPendente);
                }

                if (isPreferenciaAutorizarSolicitacaoMudanca)
                {
                    var menuAutorizar = new Ext.Net.MenuItem();
                    menuAutorizar.ID = "menuAutorizar_" + menu.ClientID;
                    menuAutorizar.Text = "Autorizar";
                    menuAutorizar.IconCls = "css-class-btnEditar";
                    menuAutorizar.Tag = SolicitacaoMudancaEstadoEnum.Autorizada;
                    menuAutorizar.CommandName = "Solicitação autorizada.";
                    menuAutorizar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.AlterarEstadoMenu_DirectClick);
                    menuAutorizar.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("solicitacaoId", script, Ext.Net.ParameterMode.Raw));
                    menu.Items.Add(menuAutorizar);
                }

                // The task preference controls four state items: EmAnalise, EmDesenvolvimento,
                // Desenvolvida and Rejeitado.
                if (isPreferenciaTarefa)
                {
                    var menuAnalisar = new Ext.Net.MenuItem();
                    menuAnalisar.ID = "menuAnalisar_" + menu.ClientID;
                    menuAnalisar.Text = "Analisar";
                    menuAnalisar.IconCls = "css-class-btnEditar";
                    menuAnalisar.Tag = SolicitacaoMudancaEstadoEnum.EmAnalise;
                    menuAnalisar.CommandName = "Solicitação em análise.";
                    menuAnalisar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.AlterarEstadoMenu_DirectClick);
                    menuAnalisar.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("solicitacaoId", script, Ext.Net.ParameterMode.Raw));
                    menu.Items.Add(menuAnalisar);

                    var menuDesenvolvimento = new Ext.Net.MenuItem();
                    menuDesenvolvimento.ID = "menuDesenvolvimento_" + menu.ClientID;
                    menuDesenvolvimento.Text = "Desenvolvimento";
                    menuDesenvolvimento.IconCls = "css-class-btnEditar";
                    menuDesenvolvimento.Tag = SolicitacaoMudancaEstadoEnum.EmDesenvolvimento;
                    menuDesenvolvimento.CommandName = "Solicitação em desenvolvimento.";
                    menuDesenvolvimento.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.AlterarEstadoMenu_DirectClick);
                    menuDesenvolvimento.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("solicitacaoId", script, Ext.Net.ParameterMode.Raw));
                    menu.Items.Add(menuDesenvolvimento);

                    var menuDesenvolvida = new Ext.Net.MenuItem();
                    menuDesenvolvida.ID = "menuDesenvolvida_" + menu.ClientID;
                    menuDesenvolvida.Text = "Desenvolvida";
                    menuDesenvolvida.IconCls = "css-class-btnEditar";
                    menuDesenvolvida.Tag = SolicitacaoMudancaEstadoEnum.Desenvolvida;
                    menuDesenvolvida.CommandName = "Solicitação desenvolvida.";
                    menuDesenvolvida.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.AlterarEstadoMenu_DirectClick);
                    menuDesenvolvida.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("solicitacaoId", script, Ext.Net.ParameterMode.Raw));
                    menu.Items.Add(menuDesenvolvida);

                    var menuRejeitar = new Ext.Net.MenuItem();
                    menuRejeitar.ID = "menuRejeitar_" + menu.ClientID;
                    menuRejeitar.Text = "Rejeitar";
                    menuRejeitar.IconCls = "css-class-btnEditar";
                    menuRejeitar.Tag = SolicitacaoMudancaEstadoEnum.Rejeitado;
                    menuRejeitar.CommandName = "Solicitação rejeitada.";
                    menuRejeitar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.AlterarEstadoMenu_DirectClick);
                    menuRejeitar.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("solicitacaoId", script, Ext.Net.ParameterMode.Raw));
                    menu.Items.Add(menuRejeitar);
                }

                // The attend preference appears in three blocks: Pendente above, this group with
                // Falha, and Cancelar below. Its items are therefore interleaved with those of the
                // other preferences in the menu order.
                if (isPreferenciaAtenderSolicitacaoMudanca)
                {
                    var menuEnviadaRevisao = new Ext.Net.MenuItem();
                    menuEnviadaRevisao.ID = "menuEnviadaRevisao_" + menu.ClientID;
                    menuEnviadaRevisao.Text = "Enviar para Revisão";
                    menuEnviadaRevisao.IconCls = "css-class-btnEditar";
                    menuEnviadaRevisao.Tag = SolicitacaoMudancaEstadoEnum.EnviadaRevisao;
                    menuEnviadaRevisao.CommandName = "Solicitação enviada para revisão.";
                    menuEnviadaRevisao.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.AlterarEstadoMenu_DirectClick);
                    menuEnviadaRevisao.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("solicitacaoId", script, Ext.Net.ParameterMode.Raw));
                    menu.Items.Add(menuEnviadaRevisao);

                    var menuConcluir = new Ext.Net.MenuItem();
                    menuConcluir.ID = "menuConcluir_" + menu.ClientID;
                    menuConcluir.Text = "Concluir";
                    menuConcluir.IconCls = "css-class-btnEditar";
                    menuConcluir.Tag = SolicitacaoMudancaEstadoEnum.Concluido;
                    menuConcluir.CommandName = "Solicitação concluída.";
                    menuConcluir.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.AlterarEstadoMenu_DirectClick);
                    menuConcluir.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("solicitacaoId", script, Ext.Net.ParameterMode.Raw));
                    menu.Items.Add(menuConcluir);

                    var menuFalha = new Ext.Net.MenuItem();
                    menuFalha.ID = "menuFalha_" + menu.ClientID;
                    menuFalha.Text = "Falha";
                    menuFalha.IconCls = "css-class-btnCancelar";
                    menuFalha.Tag = SolicitacaoMudancaEstadoEnum.Falha;
                    menuFalha.CommandName = "Solicitação enviada para falha.";
                    menuFalha.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.AlterarEstadoMenu_DirectClick);
                    menuFalha.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("solicitacaoId", script, Ext.Net.ParameterMode.Raw));
                    menu.Items.Add(menuFalha);
                }

                if (PreferenciaUsuarioDeveloperBusiness.IsAnexarArquivoSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario))
                {
                    var menuAnexarArquivo = new Ext.Net.MenuItem();
                    menuAnexarArquivo.ID = "menuAnexar_" + menu.ClientID;
                    menuAnexarArquivo.Text = "Anexar Arquivo";
                    menuAnexarArquivo.IconCls = "css-class-icon-anexar";
                    menuAnexarArquivo.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuAnexar_DirectClick);
                    menuAnexarArquivo.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("solicitacaoId", script, Ext.Net.ParameterMode.Raw));
                    menu.Items.Add(menuAnexarArquivo);
                }

                // Unlike the other items this is a PMenuItem. Like Detalhar, it is added for every
                // user.
                var menuExibirAnexos = new PMenuItem();
                menuExibirAnexos.ID = "menuExibirAnexos_" + menu.ClientID;
                menuExibirAnexos.Text = "Exibir Arquivos";
                menuExibirAnexos.IconCls = "css-class-icon-exibir-anexo";
                menuExibirAnexos.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuExibirAnexos_DirectClick);
                menuExibirAnexos.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("solicitacaoId", script, Ext.Net.ParameterMode.Raw));
                menu.Items.Add(menuExibirAnexos);

                if (isPreferenciaAtenderSolicitacaoMudanca)
                {
                    var menuCancelar = new Ext.Net.MenuItem();
                    menuCancelar.ID = "menuCancelar_" + menu.ClientID;
                    menuCancelar.Text = "Cancelar";
                    menuCancelar.IconCls = "css-class-btnCancelar";
                    menuCancelar.Tag = SolicitacaoMudancaEstadoEnum.Cancelado;
                    menuCancelar.CommandName = "Solicitação cancelada.";
                    menuCancelar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.AlterarEstadoMenu_DirectClick);
                    menuCancelar.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("solicitacaoId", script, Ext.Net.ParameterMode.Raw));
                    menu.Items.Add(menuCancelar);
                }
            }

            // Wired inside InitMenus, which runs once per request, so the confirm handler is
            // attached exactly once on each request.
            this.btnConfirmarAlterarEstado.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.ConfirmarAlterarEstadoMenu_DirectClick);
            // Cancelling only hides the window on the client. The hidden fields keep the last
            // choice until the next state item overwrites them.
            this.btnCancelarAlterarEstado.Listeners.Click.Handler += ExtHelper.Hide(this.windowAlterarEstado);
        }

        /// <summary>
        /// Reads the page parameters and wires the buttons on every request. On the first request
        /// only, it loads an existing build into the form. Any exception is reported through
        /// ControlUtils.ShowApplicationError instead of propagating.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);

                this.TabId = Request.QueryString["TabId"];
                // PrimaryKey arrives encrypted. An empty result later means "new build" for every
                // branch that tests it.
                this.PrimaryKey = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
                // OperacaoTipo is decrypted, converted to an integer and mapped to the enum. This
                // mirrors how menuEditar_DirectClick builds the same parameter: enum to integer,
                // formatted as text, then encrypted.
                this.OperacaoTipo = EnumUtils.GetEnumByValue<OperacaoTipoEnum>(ConvertibleUtils.ToInteger(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"])));

                this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                this.btnConfirmar.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.btnConfirmar_Click);
                // Sends the whole selected grid, not only the highlighted rows (selectedOnly
                // false), as a JSON string. filterField keeps only the PrimaryKey field, so
                // btnConfirmar_Click receives an array of one-key objects such as
                // [{"PrimaryKey":"..."}]. The doubled braces are String.Format escapes for literal
                // braces.
                this.btnConfirmar.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("gridRecords", string.Format("Ext.encode({0}.getRowsValues({{selectedOnly : false, filterField : function (record, fieldName, value) {{ if (fieldName == 'PrimaryKey') return true; else return false;  }} }}))", this.gridSolicitacoesSelecionadas.ClientID), Ext.Net.ParameterMode.Raw));

                btnAdd.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnAdd_Click);
                btnAddAll.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnAddAll_Click);
                btnRemove.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnRemove_Click);
                btnRemoveAll.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnRemoveAll_Click);

                InitMenus();

                // For an existing build, the selected grid keeps its Build.Id filter across
                // refreshes.
                if (!StringUtils.IsEmpty(this.PrimaryKey))
                    this.gridSolicitacoesSelecionadas.IgnoreClearPreFiltersOnRefresh = true;

                // A fresh ProjetoVO serves as the entity template for the lookup field.
                // AddSearchComplete, called with the same instance below, routes a chosen project
                // to txtProjeto_SearchComplete.
                var projeto = new ProjetoVO();
                this.txtProjeto.SetDataColumn(() => projeto);
                this.txtProjeto.DefaultTextControl = this.txtProjetoNome;
                this.txtProjeto.ConsultaUrl = "~/Cadastros/Projeto/FrmCad_Projeto.aspx";                
                
                // Trigger clicks and special keys use the shared lookup handlers from
                // UserControlsExtension. They are registered on every request so the events can be
                // handled on postback.
                this.txtProjeto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtProjeto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                this.txtProjeto.AddSearchComplete(projeto, this.txtProjeto_SearchComplete);                

                if (!IsPostBack)
                {
                    this.txtProjeto.Focus();

                    if (!StringUtils.IsEmpty(PrimaryKey))
                    {
                        // Only an existing build loads the selected grid on first render. Its
                        // Build.Id filter is added by
                        // GridSolicitacoesSelecionadasPrepareGridFilters.
                        this.gridSolicitacoesSelecionadas.StorePrimary.AutoLoad = true;

                        if (this.OperacaoTipo == OperacaoTipoEnum.Detalhar)
                        {
                            // In detail mode the available grid and the move buttons disappear.
                            // The client script then widens the selected grid to its container's
                            // width while keeping its current height.
                            this.gridSolicitacoes.Hide();
                            this.panelButtons.Visible = false;
                            ControlUtils.Call(String.Format("{0}.setSize({0}.container.getSize().width, {0}.getSize().height);", gridSolicitacoesSelecionadas.ClientID));

                            this.txtProjeto.Disabled = true;
                            this.txtVersao.Disabled = true;

                            this.btnConfirmar.Visible = false;
                        }

                        // Only Id, Versao and the project's Id and Nome are loaded, which is what
                        // the form needs to fill txtProjeto and txtVersao.
                        var build = new BuildVO();
                        build = EntityUtils.GetEntityByCriteria(build, ExpressionList.New(
                            () => build.Id,
                            () => build.Versao,
                            () => build.Projeto.Id,
                            () => build.Projeto.Nome),
                            DetachedCriteria.NewFromKeys(build, this.PrimaryKey));

                        this.txtProjeto.SearchEntity(build.Projeto);
                        this.txtVersao.SetTextValue(build.Versao, false);
                    }
                    else
                    {
                        // New build: nothing has been chosen yet, so the selected grid starts
                        // empty.
                        this.gridSolicitacoesSelecionadas.StorePrimary.AutoLoad = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Refilters the available grid to the chosen project's active requests in the Desenvolvida
        /// state, then reloads it synchronously. When the hidden field holds any pre-filters, they
        /// are cleared first so that filters from an earlier project choice are removed before the
        /// new three are added.
        /// </summary>
        private void txtProjeto_SearchComplete(Veltatec.Domain.Contracts.Contracts.IEntity obj)
        {
            try
            {
                // The cast relies on the lookup having been set up with a ProjetoVO, as Page_Load
                // does.
                ProjetoVO projeto = (ProjetoVO)obj;

                var solicitacao = new SolicitacaoMudancaVO();

                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.gridSolicitacoesHiddenPreFilters.StatelessValue)))
                    this.gridSolicitacoes.ClearPreFilters();

                this.gridSolicitacoes.AddPreFilter(() => solicitacao.Projeto.Id, projeto.Id);
                this.gridSolicitacoes.AddPreFilter(() => solicitacao.IsAtiva, true);
                this.gridSolicitacoes.AddPreFilter(() => solicitacao.Estado, SolicitacaoMudancaEstadoEnum.Desenvolvida);
                this.gridSolicitacoes.ReloadSync();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the upload page for the operation that owns the clicked request, in a new tab
        /// titled "Anexar Docs e Imagens". Only the operation's Id and its company's Id are loaded.
        /// That is enough to form the operation key, which is encrypted into the cOperacao
        /// parameter.
        /// </summary>
        private void menuAnexar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                string solicitacaoId = e.ExtraParams["solicitacaoId"];

                // A key with more than two '|'-separated parts, such as "a|b|c" (three parts), is
                // treated as a BuildSolicitacao key. Assigning it to a BuildSolicitacaoVO fills
                // its Solicitacao reference, whose key then replaces the original. Keys with one
                // or two parts are used directly as the request key. The same test is repeated in
                // every menu handler and in btnConfirmar_Click.
                if (e.ExtraParams["solicitacaoId"].Split('|').Length > 2)
                {
                    var buildSolicitacao = new BuildSolicitacaoVO();
                    ManagedEntityUtils.SetPrimaryKey(buildSolicitacao, solicitacaoId);

                    solicitacaoId = buildSolicitacao.Solicitacao.PrimaryKey;
                }

                var solicitacaoMudancaCriteria = new SolicitacaoMudancaVO();
                var solicitacaoMudanca = EntityUtils.GetEntityByCriteria(solicitacaoMudancaCriteria, ExpressionList.New(
                    () => solicitacaoMudancaCriteria.Operacao.Id,
                    () => solicitacaoMudancaCriteria.Operacao.Empresa.Id), DetachedCriteria.NewFromKeys(solicitacaoMudancaCriteria, solicitacaoId));

                string primaryKey = EncryptUtils.Encrypt(solicitacaoMudanca.Operacao.PrimaryKey);
                string url = string.Format("~/Operacoes/Upload/FrmUpload.aspx?cOperacao={0}", primaryKey);

                ControlUtils.ShowTabCadOperacao("parent." + this.TabId, null, "Anexar Docs e Imagens", this.Page, url, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the upload listing for the request's operation. Besides the encrypted operation
        /// key, the URL carries the Id of the page registered in PelnoDex.Core.Repository.Paginas
        /// and an encrypted tag. The tag is the text "solicitação de mudança " followed by the
        /// request Id formatted as an integer.
        /// </summary>
        private void menuExibirAnexos_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                string solicitacaoId = e.ExtraParams["solicitacaoId"];

                // Same composite-key unwrapping as in menuAnexar_DirectClick.
                if (e.ExtraParams["solicitacaoId"].Split('|').Length > 2)
                {
                    var buildSolicitacao = new BuildSolicitacaoVO();
                    ManagedEntityUtils.SetPrimaryKey(buildSolicitacao, solicitacaoId);

                    solicitacaoId = buildSolicitacao.Solicitacao.PrimaryKey;
                }

                var solicitacaoMudancaCriteria = new SolicitacaoMudancaVO();
                var solicitacaoMudanca = EntityUtils.GetEntityByCriteria(solicitacaoMudancaCriteria, ExpressionList.New(
                    () => solicitacaoMudancaCriteria.Operacao.Id,
                    () => solicitacaoMudancaCriteria.Operacao.Empresa.Id), DetachedCriteria.NewFromKeys(solicitacaoMudancaCriteria, solicitacaoId));

                // The lookup uses the page's app-relative path as its key. The returned page's Id
                // becomes the PageId parameter.
                PageVO page = PelnoDex.Core.Repository.Paginas["~/Operacoes/Upload/FrmUploadRetorno.aspx"];
                string primaryKey = EncryptUtils.Encrypt(solicitacaoMudanca.Operacao.PrimaryKey);
                string tag = EncryptUtils.Encrypt("solicitação de mudança " + FormaterUtils.FormatInteger(solicitacaoMudanca.Id));

                string url = String.Format("~/Operacoes/Upload/FrmUploadRetorno.aspx?cOperacao={0}&PageId={1}&tag={2}", primaryKey, page.Id, tag);
                ControlUtils.ShowTabCadOperacao("parent." + this.TabId, null, "Exibir Arquivos", this.Page, url, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the change-request form in edit mode in a new tab. The tab title keeps only the
        /// numeric characters of the request key.
        /// </summary>
        protected void menuEditar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                string solicitacaoId = e.ExtraParams["solicitacaoId"];

                if (e.ExtraParams["solicitacaoId"].Split('|').Length > 2)
                {
                    var buildSolicitacao = new BuildSolicitacaoVO();
                    ManagedEntityUtils.SetPrimaryKey(buildSolicitacao, solicitacaoId);

                    solicitacaoId = buildSolicitacao.Solicitacao.PrimaryKey;
                }

                PageVO page = PelnoDex.Core.Repository.Paginas["~/Operacoes/Dev/FrmSolicitacaoMudancaOperacao.aspx"];
                // The OperacaoTipo parameter is built as enum, then integer, then text, then
                // encrypted, the reverse of what Page_Load does with its own query string. The
                // page URL comes from the registered page, and TabId is forwarded without
                // encryption.
                ControlUtils.ShowTabCadOperacao("parent." + this.TabId, null, "Solicitação Mudança - " + (StringUtils.OnlyNumericChars(solicitacaoId)), this.Page, String.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}", page.Url, EncryptUtils.Encrypt(solicitacaoId), EncryptUtils.Encrypt(FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(OperacaoTipoEnum.Editar))), TabId), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Same as menuEditar_DirectClick, except that it opens the form with OperacaoTipo
        /// Detalhar.
        /// </summary>
        protected void menuDetalhar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                string solicitacaoId = e.ExtraParams["solicitacaoId"];

                if (e.ExtraParams["solicitacaoId"].Split('|').Length > 2)
                {
                    var buildSolicitacao = new BuildSolicitacaoVO();
                    ManagedEntityUtils.SetPrimaryKey(buildSolicitacao, solicitacaoId);

                    solicitacaoId = buildSolicitacao.Solicitacao.PrimaryKey;
                }

                PageVO page = PelnoDex.Core.Repository.Paginas["~/Operacoes/Dev/FrmSolicitacaoMudancaOperacao.aspx"];
                ControlUtils.ShowTabCadOperacao("parent." + this.TabId, null, "Solicitação Mudança - " + (StringUtils.OnlyNumericChars(solicitacaoId)), this.Page, String.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}", page.Url, EncryptUtils.Encrypt(solicitacaoId), EncryptUtils.Encrypt(FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(OperacaoTipoEnum.Detalhar))), TabId), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// First step of a state change. It only records the choice and opens windowAlterarEstado;
        /// nothing is saved until ConfirmarAlterarEstadoMenu_DirectClick runs on a later request.
        /// The hidden fields carry the target state, the message and the request key between the
        /// two requests.
        /// </summary>
        private void AlterarEstadoMenu_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // The sender is the clicked menu item, whose Tag and CommandName were set in
                // InitMenus.
                var estado = (SolicitacaoMudancaEstadoEnum)((Ext.Net.MenuItem)sender).Tag;
                var mensagem = ((Ext.Net.MenuItem)sender).CommandName;

                string solicitacaoId = e.ExtraParams["solicitacaoId"];

                if (e.ExtraParams["solicitacaoId"].Split('|').Length > 2)
                {
                    var buildSolicitacao = new BuildSolicitacaoVO();
                    ManagedEntityUtils.SetPrimaryKey(buildSolicitacao, solicitacaoId);

                    solicitacaoId = buildSolicitacao.Solicitacao.PrimaryKey;
                }

                this.hiddenEstado.Value = estado;
                this.hiddenMensagem.Value = mensagem;
                this.hiddenPrimaryKey.Value = solicitacaoId;

                // The window's fields are cleared before it is shown, so an earlier change's
                // inputs are not offered again.
                ControlUtils.LimpaTodosOsCamposNoContainer(this.windowAlterarEstado);
                this.windowAlterarEstado.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Applies the state chosen in AlterarEstadoMenu_DirectClick to the request whose key is in
        /// hiddenPrimaryKey. The steps run in order: write history with the observation and
        /// forecast, adjust fields, save only the listed properties, notify users, then reload the
        /// selected grid and close the window. An exception at any step shows a message box and
        /// leaves the window open. The history call and the request save are separate calls, with
        /// no transaction around them.
        /// </summary>
        private void ConfirmarAlterarEstadoMenu_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var solicitacaoMudanca = new SolicitacaoMudancaVO();
                solicitacaoMudanca = EntityUtils.GetEntityByCriteria(solicitacaoMudanca, ExpressionList.New(
                    () => solicitacaoMudanca.Id,
                    () => solicitacaoMudanca.IsAtiva,
                    () => solicitacaoMudanca.Projeto.Id,
                    () => solicitacaoMudanca.Projeto.Nome,
                    () => solicitacaoMudanca.PrioridadeOrdem,
                    () => solicitacaoMudanca.Estado,
                    () => solicitacaoMudanca.Operacao.Id,
                    () => solicitacaoMudanca.Operacao.Empresa.Id), DetachedCriteria.NewFromKeys(solicitacaoMudanca, FormaterUtils.FormatString(hiddenPrimaryKey.Value)));

                // The state travels as text in the hidden field and is parsed back into the enum
                // here.
                var estado = ConvertibleUtils.ToEnum<SolicitacaoMudancaEstadoEnum>(FormaterUtils.FormatString(this.hiddenEstado.Value));
                var mensagem = FormaterUtils.FormatString(this.hiddenMensagem.Value);

                var usuario = PageUtils.GetUsuarioLogado(this.Page);

                // Combines the date input and the time input into one nullable value. Only a value
                // with HasValue is copied into DataUltimaPrevisao below.
                var dataPrevisao = DateTimeUtils.CreateDateTime(txtDataPrevisao.GetDateTime(), txtHoraPrevisao.GetTime());
                var empresa = PageUtils.GetEmpresaLogada(this.Page);

                // History is saved with the new state before the request itself is changed.
                SolicitacaoMudancaBusiness.SaveHistorico(empresa, solicitacaoMudanca, usuario, estado, this.txtObservacao.Text, dataPrevisao);

                // Moving a request back to Pendente or to Falha clears its priority order.
                if (estado == SolicitacaoMudancaEstadoEnum.Pendente ||
                    estado == SolicitacaoMudancaEstadoEnum.Falha)
                {
                    solicitacaoMudanca.PrioridadeOrdem = null;
                }

                if (dataPrevisao.HasValue)
                    solicitacaoMudanca.DataUltimaPrevisao = dataPrevisao;

                // SaveSingleOperation writes only these properties, so other loaded fields such as
                // Projeto are not saved.
                var propriedades = ExpressionList.NewList(
                    () => solicitacaoMudanca.Estado,
                    () => solicitacaoMudanca.IsModificada,
                    () => solicitacaoMudanca.PrioridadeOrdem,
                    () => solicitacaoMudanca.DataUltimaPrevisao);

                // Concluido and Revisada also store the observation text as the release note and
                // add that property to the save list.
                if (estado == SolicitacaoMudancaEstadoEnum.Concluido ||
                    estado == SolicitacaoMudancaEstadoEnum.Revisada)
                {
                    solicitacaoMudanca.ObservacaoRelease = this.txtObservacao.Text;
                    propriedades.Add(() => solicitacaoMudanca.ObservacaoRelease);
                }

                solicitacaoMudanca.Estado = estado;
                // IsModificada is set to true on every state change made here.
                solicitacaoMudanca.IsModificada = true;

                EntityUtils.SaveSingleOperation(solicitacaoMudanca, propriedades.ToArray());

                // The logged-in user is reloaded with only Nome filled before being passed to the
                // notification.
                usuario = new UsuarioVO();
                usuario = EntityUtils.FillEntity(PageUtils.GetUsuarioLogado(this.Page), ExpressionList.New(() => usuario.Nome));
                SolicitacaoMudancaBusiness.NotificarUsuariosEstado(usuario, solicitacaoMudanca, 357);

                // Only the selected grid is reloaded; the available grid is not refreshed here.
                this.gridSolicitacoesSelecionadas.Reload();
                this.windowAlterarEstado.Hide();

                ControlUtils.ShowMessageBox(mensagem);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Moves the one selected row of the available grid into the selected grid, entirely on the
        /// client. Nothing is written to the database until btnConfirmar_Click runs. The request is
        /// read again so the new row can be rendered with the same renderers as the selected grid's
        /// columns.
        /// </summary>
        private void btnAdd_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var rowSelectionModel = this.gridSolicitacoes.RowSelecionModel;

                // A SelectedIndex below zero means no row is selected. The user is warned and
                // nothing changes.
                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var solicitacao = new SolicitacaoMudancaVO();

                solicitacao = EntityUtils.GetEntityByCriteria(solicitacao, ExpressionList.New(
                    () => solicitacao.Id,
                    () => solicitacao.Estado,
                    () => solicitacao.DataHoraSolicitacao,
                    () => solicitacao.Observacao,
                    () => solicitacao.Cliente.Pessoa.NomeRazao),
                    DetachedCriteria.NewFromKeys(solicitacao, rowSelectionModel.SelectedRecordID));

                // Keys "0" to "4" follow the column order set in
                // GridSolicitacoesSelecionadasPrepareGrid: Código, Estado, Cliente, Data,
                // Observação. "PrimaryKey" holds the request key, which is the only field
                // btnConfirmar sends back.
                var infoGrid = new Dictionary<string, object>();
                infoGrid.Add("PrimaryKey", rowSelectionModel.SelectedRecordID);
                infoGrid.Add("0", solicitacao.Id);
                infoGrid.Add("1", new EnumRenderer().Renderize(solicitacao.Estado));
                // The null-conditional operator means a request without Cliente renders null
                // instead of throwing. The client name is passed through EnumRenderer as written.
                infoGrid.Add("2", new EnumRenderer().Renderize(solicitacao.Cliente?.Pessoa.NomeRazao));
                infoGrid.Add("3", new DateTimeRenderer().Renderize(solicitacao.DataHoraSolicitacao));
                infoGrid.Add("4", new TextRenderer().Renderize(solicitacao.Observacao));

                // The three scripts run in this order: remove the row from the available grid,
                // append it to the selected grid, then clear the old selection so the removed row
                // is no longer selected.
                ControlUtils.Call(ControlUtils.RemoveGridScript(this.gridSolicitacoes, rowSelectionModel.SelectedRecordID));
                ControlUtils.Call(ControlUtils.AddGridScript(this.gridSolicitacoesSelecionadas, infoGrid));
                ControlUtils.Call(ExtHelper.ClearSelections(this.gridSolicitacoes.RowSelecionModel));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Moves every record currently in the available store to the selected store on the client,
        /// then clears both selections and refreshes both views. Only records already loaded move,
        /// and no database call is made.
        /// </summary>
        private void btnAddAll_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                ControlUtils.Call(String.Format(@"
                    var records = {0}.store.getRange();
                    {0}.store.removeAll();
                    {1}.store.add(records);
                    {0}.getSelectionModel().clearSelections();
                    {1}.getSelectionModel().clearSelections();
                    {0}.getView().refresh();
                    {1}.getView().refresh();
                ", this.gridSolicitacoes.ClientID, this.gridSolicitacoesSelecionadas.ClientID));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Unlike btnAdd, removing a row deletes its BuildSolicitacao link in the database right
        /// away, then reloads both grids from the server. The selected record id is used as a
        /// BuildSolicitacao key for NewFromKeys.
        /// </summary>
        private void btnRemove_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var rowSelectionModel = this.gridSolicitacoesSelecionadas.RowSelecionModel;

                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var buildSolicitacao = new BuildSolicitacaoVO();

                buildSolicitacao = EntityUtils.GetEntityByCriteria(buildSolicitacao, ExpressionList.New(
                    () => buildSolicitacao.Solicitacao.Id,
                    () => buildSolicitacao.Solicitacao.Estado,
                    () => buildSolicitacao.Solicitacao.DataHoraSolicitacao,
                    () => buildSolicitacao.Solicitacao.Observacao),
                    DetachedCriteria.NewFromKeys(buildSolicitacao, rowSelectionModel.SelectedRecordID));

                // This deletion runs outside btnConfirmar's transaction, so leaving the page
                // without confirming does not undo it.
                EntityUtils.DeleteSingleOperation(buildSolicitacao);

                // Both grids are reloaded synchronously. The removed request leaves the selected
                // list and reappears in the available list when it still matches that grid's
                // project, IsAtiva and Estado filters.
                this.gridSolicitacoesSelecionadas.ReloadSync();
                this.gridSolicitacoes.ReloadSync();
                
                ControlUtils.Call(ExtHelper.ClearSelections(this.gridSolicitacoesSelecionadas.RowSelecionModel));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Moves every loaded record back to the available grid on the client. It then deletes
        /// every BuildSolicitacao whose Build.Id matches this.PrimaryKey, in one call outside any
        /// transaction.
        /// </summary>
        private void btnRemoveAll_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                ControlUtils.Call(String.Format(@"
                    var records = {0}.store.getRange();
                    {0}.store.removeAll();
                    {1}.store.add(records);
                    {0}.getSelectionModel().clearSelections();
                    {1}.getSelectionModel().clearSelections();
                    {0}.getView().refresh();
                    {1}.getView().refresh();
                ", this.gridSolicitacoesSelecionadas.ClientID, this.gridSolicitacoes.ClientID));

                var build = new BuildVO();
                // Setting the key fills the build's Id for the delete condition without reading
                // the build from the database.
                ManagedEntityUtils.SetPrimaryKey(build, this.PrimaryKey);

                var buildSolicitacao = new BuildSolicitacaoVO();
                EntityUtils.DeleteSingleOperation(buildSolicitacao, DetachedCriteria.New(() => buildSolicitacao.Build.Id == build.Id));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Validates the form, then saves the build and its request links in one transaction. A
        /// validation failure throws, focusing txtProjeto or txtVersao where relevant, and is shown
        /// as a message box by the outer catch. On success the tab is closed.
        /// </summary>
        protected void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                string gridRecords = e.ExtraParams["gridRecords"];
                // Each element is one row of the selected grid, reduced to its PrimaryKey by the
                // extra parameter built in Page_Load.
                var gridRecordsValue = Ext.Net.JSON.Deserialize<Dictionary<string, string>[]>(gridRecords);

                // An empty selected grid, which arrives as the JSON "[]", stops here before any
                // database work.
                if (gridRecordsValue.Length == 0)
                    throw new Exception("É necessário selecionar pelo menos uma solicitação para confirmar.");

                var projeto = new ProjetoVO();
                // Only Id and Nome are requested. A null result means no project was chosen and is
                // turned into an error below.
                projeto = this.txtProjeto.GetEntity<ProjetoVO>(ExpressionList.New(() => projeto.Id, () => projeto.Nome));

                if (projeto == null)
                {
                    this.txtProjeto.Focus();
                    throw new Exception("É necessário selecionar um projeto.");
                }

                var versao = this.txtVersao.Text;

                if (StringUtils.IsEmpty(versao))
                {
                    this.txtVersao.Focus();
                    throw new Exception("É necessário preencher a versão.");
                }

                var empresa = PageUtils.GetEmpresaLogada(this.Page);
                var usuario = PageUtils.GetUsuarioLogado(this.Page);

                // The saves, deletes and request lookups below go through em, so a failure rolls
                // all of them back together.
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        var build = new BuildVO();

                        // Edit path: the build's existing links are deleted and then rebuilt from
                        // the grid, so the grid's content fully replaces the stored set.
                        if (!StringUtils.IsEmpty(this.PrimaryKey))
                        {
                            // This read does not take em, so it runs outside the transaction.
                            build = EntityUtils.GetEntityByCriteria(build, ExpressionList.New(
                                () => build.Id,
                                () => build.Versao,
                                () => build.Projeto.Id,
                                () => build.Projeto.Nome),
                                DetachedCriteria.NewFromKeys(build, this.PrimaryKey));

                            var buildSolicitacaoDeletar = new BuildSolicitacaoVO();

                            var deleteBuildSolicitacao = DeleteCommand.Delete(em, buildSolicitacaoDeletar)
                                .Where(DetachedCriteria.New(() => buildSolicitacaoDeletar.Build.Id == build.Id));
                            deleteBuildSolicitacao.Execute();

                            build.Projeto = projeto;
                            build.Versao = versao;

                            // For an existing build, only Projeto and Versao are written.
                            em.Save(build, () => build.Projeto, () => build.Versao);

                            // Notification goes through em, inside the transaction. Its text holds
                            // the version and DateTime.Now in dd/MM/yyyy HH:mm format.
                            DesenvolvimentoBusiness.NotificarUsuarios(em, usuario, build.Projeto, 379, String.Format("Build {0} editada em {1:dd/MM/yyyy HH:mm}.", build.Versao, DateTime.Now));
                        }
                        else
                        {
                            // New path: a new operation is generated and saved before the build,
                            // so build.Operacao refers to an operation already saved in this
                            // transaction.
                            var operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                            operacao.Descricao = "Operação de Build";
                            em.Save(operacao);

                            build.Operacao = operacao;
                            build.Projeto = projeto;
                            build.Versao = versao;

                            em.Save(build);

                            DesenvolvimentoBusiness.NotificarUsuarios(em, usuario, build.Projeto, 379, String.Format("Build {0} lançada em {1:dd/MM/yyyy HH:mm}.", build.Versao, DateTime.Now));
                        }

                        foreach (var item in gridRecordsValue)
                        {
                            string primaryKey = item["PrimaryKey"];
                            var buildSolicitacao = new BuildSolicitacaoVO();
                            var solicitacaoMudanca = new SolicitacaoMudancaVO();

                            // Same rule as in the menu handlers: more than two '|' parts means a
                            // BuildSolicitacao key, whose Solicitacao is used; otherwise the key
                            // belongs to the request itself.
                            if (primaryKey.Split('|').Length > 2)
                            {
                                ManagedEntityUtils.SetPrimaryKey(buildSolicitacao, primaryKey);
                                solicitacaoMudanca = buildSolicitacao.Solicitacao;
                            }
                            else
                            {
                                ManagedEntityUtils.SetPrimaryKey(solicitacaoMudanca, primaryKey);
                            }

                            // The request is read again inside the transaction to get its current
                            // Estado and its operation.
                            solicitacaoMudanca = EntityUtils.GetEntityByCriteria(em, solicitacaoMudanca, ExpressionList.New(
                                () => solicitacaoMudanca.Id,
                                () => solicitacaoMudanca.Estado,
                                () => solicitacaoMudanca.Operacao.Id,
                                () => solicitacaoMudanca.Operacao.Empresa.Id), DetachedCriteria.NewFromKeys(solicitacaoMudanca, solicitacaoMudanca.PrimaryKey));

                            // A new BuildSolicitacaoVO is saved for each row. On the edit path,
                            // the delete above has already removed the old links, so links are not
                            // duplicated.
                            buildSolicitacao.Build = build;
                            buildSolicitacao.Solicitacao = solicitacaoMudanca;

                            em.Save(buildSolicitacao);

                            // Only requests still in Desenvolvida move to EnviadaRevisao, with a
                            // history entry whose text is "Build " plus the version. Requests in
                            // other states are linked without change.
                            if (solicitacaoMudanca.Estado == SolicitacaoMudancaEstadoEnum.Desenvolvida)
                            {
                                SolicitacaoMudancaBusiness.SaveHistorico(em, empresa, solicitacaoMudanca, usuario, SolicitacaoMudancaEstadoEnum.EnviadaRevisao, String.Format("Build {0}", build.Versao), null);

                                solicitacaoMudanca.Estado = SolicitacaoMudancaEstadoEnum.EnviadaRevisao;
                                em.Save(solicitacaoMudanca, () => solicitacaoMudanca.Estado);
                            }
                        }

                        em.CommitTransaction();
                    }
                    catch
                    {
                        // Rolls back, then rethrows so the outer catch shows the error and the
                        // success message is skipped.
                        em.RollbackTransaction();
                        throw;
                    }
                }

                ControlUtils.ShowMessageBox("Build confirmada com sucesso.");
                // Closes the hosting tab only after the commit has succeeded.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Subscribed in OnInit but adds no filters. The available grid's filters come only from
        /// txtProjeto_SearchComplete.
        /// </summary>
        private void GridSolicitacoesPrepareGridFilters()
        {
        }

        /// <summary>
        /// Sets up the available grid over SolicitacaoMudancaVO, ordered by Id, with five
        /// non-sortable columns. Their order matches the "0" to "4" keys btnAdd uses when it adds
        /// rows to the selected grid.
        /// </summary>
        private void GridSolicitacoesPrepareGrid(ConsultaEventArgs args)
        {
            var entityInstance = new SolicitacaoMudancaVO();

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData() { Sortable = false, Header = "Código", Width = 10 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new ColumnMetaData() { Sortable = false, Header = "Estado", Width = 20, Renderer = new EnumRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Cliente.Pessoa.NomeRazao, new ColumnMetaData() { Sortable = false, Header = "Cliente", Width = 30 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataHoraSolicitacao, new ColumnMetaData() { Sortable = false, Header = "Data", Width = 15, Renderer = new DateTimeRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Observacao, new ColumnMetaData() { Sortable = false, Header = "Observação", Width = 40 });
        }

        /// <summary>
        /// For an existing build, restricts the selected grid to that build's links; a new build
        /// adds no filter. The build is read again here only to get its Id.
        /// </summary>
        private void GridSolicitacoesSelecionadasPrepareGridFilters()
        {
            var entityInstance = new BuildSolicitacaoVO();

            if (!StringUtils.IsEmpty(this.PrimaryKey))
            {
                var build = new BuildVO();
                build = EntityUtils.GetEntityByCriteria(build, ExpressionList.New(
                    () => build.Id,
                    () => build.Versao,
                    () => build.Projeto.Id,
                    () => build.Projeto.Nome),
                    DetachedCriteria.NewFromKeys(build, this.PrimaryKey));

                this.gridSolicitacoesSelecionadas.AddPreFilter(() => entityInstance.Build.Id, build.Id);
            }
        }

        /// <summary>
        /// Sets up the selected grid over BuildSolicitacaoVO, but keys its rows by the request's
        /// PrimaryKey, the same kind of key btnAdd puts into the PrimaryKey field. Rows loaded from
        /// the database and rows added on the client therefore carry comparable ids. Rows are
        /// ordered by request priority, highest first.
        /// </summary>
        private void GridSolicitacoesSelecionadasPrepareGrid(ConsultaEventArgs args)
        {
            var entityInstance = new BuildSolicitacaoVO();

            args.GridPanel.SearchConfig.PrimaryKeyExpression = () => entityInstance.Solicitacao.PrimaryKey;
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Solicitacao.PrioridadeOrdem);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Solicitacao.Id, new ColumnMetaData() { Sortable = false, Header = "Código", Width = 10 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Solicitacao.Estado, new ColumnMetaData() { Sortable = false, Header = "Estado", Width = 20, Renderer = new EnumRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Solicitacao.Cliente.Pessoa.NomeRazao, new ColumnMetaData() { Sortable = false, Header = "Cliente", Width = 30 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Solicitacao.DataHoraSolicitacao, new ColumnMetaData() { Sortable = false, Header = "Data", Width = 15, Renderer = new DateTimeRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Solicitacao.Observacao, new ColumnMetaData() { Sortable = false, Header = "Observação", Width = 40 });
        }

        #endregion

        #region [ Helpers ]

        /// <summary>
        /// Hides the base Master property and returns the master page already cast to
        /// WMGenericBase. The cast throws if the page uses a different master type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master; }
        }

        #endregion
    }
}
