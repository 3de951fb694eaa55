/*
 * Builds a per-user dashboard of widget panels for the page whose id arrives in the WidgetPageId
 * query string, and lets the user choose, reset and rearrange those widgets. On the first request,
 * InitWidget reads the logged user's visible widget configurations in display order and creates
 * one iframe panel for each. BuildWidgetAcessosTree and FillWidgetAcessosTree then fill a checkbox
 * tree with every widget the user can access and tick the ones shown. Confirming the tree saves a
 * visibility flag for every accessible widget in one transaction, and the reorganize button
 * spreads the visible widgets over columns 0, 4 and 8. The shared fields Usuario and WidgetPageId
 * must be set before any query method runs, because the criteria lambdas read them when the
 * queries execute.
 */
namespace PelnoDex.Web.Sistema
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Veltatec.Base.Utils;
    using Veltatec.Common.Collections;
    using Veltatec.Data;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.SqlCommand;
    using Veltatec.Data.Utils;
    using PelnoDex.Domain.Entities.Cadastro.Seguranca;
    using PelnoDex.Domain.Entities.Sistema;
    using PelnoDex.Domain.Entities.Sistema.Usuario;
    using PelnoDex.Domain.Entities.Sistema.Widget;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Utils;
    using Ext.Net;
    using Veltatec.Serialization.Serializers;
    using Veltatec.Serialization.Enums;
    using Newtonsoft.Json;
    using PelnoDex.Domain.Contracts;
    using System.Linq.Expressions;

    public partial class FrmExibirWidgets : WPGenerica
    {
        /// <summary>
        /// Nó principal do filho root no treenodes de widgets
        /// </summary>
        private string rootWidgetAcessoNodeName = "widgetRoot";

        /// <summary>
        /// Dicionario onde armazena o caminho e treenode correspondente.
        /// </summary>
        private DictionaryTree<string, TreeNode> dictWidgetAcessosTreeNodes;

        /// <summary>
        /// Maps each access record's primary key to its widget. It is filled by
        /// BuildWidgetAcessosTree alongside the tree dictionary, and SaveWidgetAcessos reads it to
        /// turn checked node IDs back into widgets.
        /// </summary>
        private Dictionary<string, WidgetVO> widgetDictionary = new Dictionary<string, WidgetVO>();

        /// <summary>
        /// Filter expressions for the access-record query in BuildWidgetAcessosTree. Each call to
        /// InitWidgetCriterias appends two more expressions to this list.
        /// </summary>
        List<Expression<Func<bool>>> widgetCriteriaExpression = new List<Expression<Func<bool>>>();

        /// <summary>
        /// Set by InitWidget, NodeChance and btnWidgetReorganize_Click. The criteria lambdas
        /// capture this field, so it must hold the logged user before their queries run.
        /// </summary>
        private UsuarioVO Usuario;
        /// <summary>
        /// Read from the query string on every request, and used by each query to limit results to
        /// widgets of this page.
        /// </summary>
        public Double WidgetPageId { get; set; }

        /// <summary>
        /// Método padrão Page_Load.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            // Any failure while loading, including an unusable page id, is shown in a message box,
            // and the client is then told to destroy the parent control.
            try
            {
                base.Page_Load(sender, e);
                try
                {

                    // Any exception from reading or converting the parameter is replaced by a
                    // single generic message, which the outer catch then displays.
                    WidgetPageId = Request.QueryString["WidgetPageId"].ToDouble();
                }
                catch
                {
                    throw new Exception("Página de widgets inválida.");
                }
              
                ((Button)btnCancelar).DirectEvents.Click.Event += this.btnCancelar_Click;
                ((Button)btnWidgetConfig).DirectClick += this.btnWidgetConfig_Click;
                ((Button)btnWidgetReorganize).DirectClick += this.btnWidgetReorganize_Click;

                ((Ext.Net.Button)this.btnConfirmar).DirectClick += this.btnConfirmar_Click;
                // The handlers are attached on every request, but the panels and the tree are
                // built only on the initial GET.
                if (!IsPostBack)
                {
                    // Order matters here. InitWidget sets Usuario, which the criteria in
                    // BuildWidgetAcessosTree and FillWidgetAcessosTree read. Build must also run
                    // before Fill, because Fill walks the node dictionary that Build creates.
                    InitWidget();
                    BuildWidgetAcessosTree();
                    FillWidgetAcessosTree();
                }
            }
            catch (Exception ex)
            {

                ControlUtils.ShowMessageBox(ex.Message);
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
        }

        /// <summary>
        /// Loads the visible configurations for the logged user on this page, in display order, and
        /// adds one iframe panel per widget. Each panel gets forwarded query parameters, refresh
        /// and optional config tools, and a client call that places it in its column and position.
        /// </summary>
        private void InitWidget()
        {
            Usuario = new UsuarioVO();
            // Reloads the logged user by id, selecting only the Id column, and replaces the empty
            // instance created above.
            Usuario = EntityUtils.GetEntityByCriteria(Usuario, ExpressionList.New(() => Usuario.Id),
                                      DetachedCriteria.New(() => Usuario.Id == this.Page.GetUsuarioLogado().Id));
            var widgetConfigVO = new UsuarioConfigWidgetVO();

            // Only this user's configurations for widgets of this page are returned, and only
            // those marked to be shown.
            DetachedCriteria criteria = DetachedCriteria.New(
            () => widgetConfigVO.UsuarioAcessoWidget.Usuario.Id == Usuario.Id,
            () => widgetConfigVO.UsuarioAcessoWidget.Widget.Page.Id == WidgetPageId,
            () => widgetConfigVO.Exibir == true);

            
            // Orders by the user's saved position, then by the widget's default position, and
            // finally by widget id as a tie-breaker.
            var ordertyBy = OrderByList.NewArray(() => widgetConfigVO.Position,
                                                 () => widgetConfigVO.UsuarioAcessoWidget.Widget.Position,
                                                 () => widgetConfigVO.UsuarioAcessoWidget.Widget.Id);

            // Only the listed columns are loaded. The panel-building code below reads no other
            // fields.
            var widgetList = EntityUtils.GetAllSorted(widgetConfigVO, ordertyBy, ExpressionList.New(() => widgetConfigVO.ColumnIndex,
                                                                                                              () => widgetConfigVO.Position,
                                                                                                              () => widgetConfigVO.ConfigJson,
                                                                                                              () => widgetConfigVO.UsuarioAcessoWidget.Widget.Descricao, 
                                                                                                              () => widgetConfigVO.UsuarioAcessoWidget.Widget.QueryStringRequested,
                                                                                                              () => widgetConfigVO.UsuarioAcessoWidget.Widget.Url,
                                                                                                              () => widgetConfigVO.UsuarioAcessoWidget.Widget.Height,
                                                                                                              () => widgetConfigVO.UsuarioAcessoWidget.Widget.Width,
                                                                                                              () => widgetConfigVO.UsuarioAcessoWidget.Widget.Coluna, 
                                                                                                              () => widgetConfigVO.UsuarioAcessoWidget.Widget.Position,
                                                                                                              () => widgetConfigVO.UsuarioAcessoWidget.Widget.UrlConfig,
                                                                                                              () => widgetConfigVO.UsuarioAcessoWidget.Widget.HeightConfig,
                                                                                                              () => widgetConfigVO.UsuarioAcessoWidget.Widget.WidthConfig),
                                                                                                              criteria);

            foreach (var widgetItem in widgetList)
            {
                var widget = widgetItem.UsuarioAcessoWidget.Widget;

                var panel = new PPanel
                {
                    ID = "widg_" + FormaterUtils.FormatInteger(widget.Id),
                    Title = widget.Descricao,
                };

                var serializer = SerializerFactory.CreateSerializer(SerializationType.Json);
                // QueryStringRequested holds an encrypted JSON list of parameter names. If
                // deserializing yields null, an empty set is used, and the widget URL then
                // receives no forwarded parameters.
                var queryStringRequested = serializer.Deserialize<HashSet<String>>(widget.QueryStringRequested.Decrypt()) 
                    ?? new HashSet<String>();
                var urlWiget = QueryStringArray.New();


                // Copies each requested parameter from this page's own query string. For example,
                // if the set holds X and this page was opened with X=7, the widget URL carries
                // X=7.
                foreach (var item in queryStringRequested)
                {
                    urlWiget.Add(QueryString.New(item, this.Request.QueryString[item]));
                 
                }

                // A value saved by the user wins over the widget default. For example, a null
                // ColumnIndex with Coluna 4 places the widget in column 4.
                var columnIndex = widgetItem.ColumnIndex ?? widget.Coluna;

                var position = widgetItem.Position ?? widget.Position;
                var width = widget.Width;
                var height = widget.Height;


                // The widget URL is resolved relative to the application, and the forwarded
                // parameters are appended to it.
                panel.AutoLoad.Url = urlWiget.Url(Page.ResolveUrl(widget.Url), false);

                panel.AutoLoad.ShowMask = true;
                panel.AutoLoad.Mode = LoadMode.IFrame;
                // The iframe gets hidden overflow. Its CSS class is suffixed with the widget
                // height, so a Height of 300 yields the class css-widgetDisplay-iframe-300.
                panel.AutoLoad.ConfigOptions.Add("frameConfig", "overflow:hidden;", "overflow:hidden;");
                panel.AutoLoad.Cls += $"css-widgetDisplay-iframe css-widgetDisplay-iframe-{widget.Height}";
                panel.Cls = "css-class-widget-panel";


                // The context menu, the gear tool and the top-window registration are added only
                // for widgets that have a configuration URL.
                if (!String.IsNullOrEmpty(widget.UrlConfig))
                {
                    // This payload carries the configuration's primary key and the panel's client
                    // id. It passes through the confirmation dialog to ResetConfig, which uses the
                    // key to find the record and the client id to reload the panel.
                    dynamic usuarioConfigWidget = new System.Dynamic.ExpandoObject();
                    usuarioConfigWidget.usuarioConfigWidget = widgetItem.PrimaryKey;
                    usuarioConfigWidget.widgetDisplay = panel.ClientID;
                    string serializeJson = JsonConvert.SerializeObject(usuarioConfigWidget);
                    var menu = new Menu();
                    menu.ID = "contextMenuWidget_" + widget.Id.ToString();
                    panel.ContentControls.Add(menu);

                    var itemMenu = new MenuItem();
                    itemMenu.ID = "menuItemConfig";
                    itemMenu.Text = "Configurações";
                    itemMenu.IconCls = "css-class-Preferences";

                    // Opens a configuration window that loads the widget's UrlConfig with its own
                    // width and height. The panel's client id is passed encrypted.
                    itemMenu.Listeners.Click.Handler = ControlUtils.GetWindowWidgetConfig(Page, "widgetConfig_" + panel.ID
                         , panel.Title + " Configurações",
                         widget.UrlConfig,
                         widget.WidthConfig,
                         widget.HeightConfig,
                         panel.ClientID.Encrypt(),
                         false,
                         false,
                         null,
                         false);

                    var itemMenuConfigReset = new MenuItem();
                    itemMenuConfigReset.ID = "menuItemResetConfig";
                    itemMenuConfigReset.Text = "Restaurar Padrão";
                    itemMenuConfigReset.IconCls = "css-class-reset-config";
                    // Asks for confirmation and then calls ResetConfig with the answer and the
                    // JSON payload built above.
                    itemMenuConfigReset.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigureJson(
                                                    "Atenção",
                                                    "Deseja realmente apagar as configurações definidas",
                                                    ResetConfig,
                                                    serializeJson);
                    menu.Items.Add(itemMenu);
                    menu.Items.Add(itemMenuConfigReset);

                    panel.ContextMenuID = menu.ID;

                    // The gear tool opens the same context menu through the client function
                    // showWidgetMenu.
                    panel.Tools.Add(new Ext.Net.Tool
                    {
                        Type = ToolType.Gear,
                        Qtip = "Menu",
                        Handler = $"showWidgetMenu({panel.ClientID}, {menu.ClientID});"
                    });

                    // Publishes the panel on the top window under its client id. ResetConfig later
                    // reloads the panel through top[clientId].
                    ControlUtils.Call($"top.{panel.ClientID} = {panel.ClientID};");
                }

                // Every widget gets a refresh tool that reloads its iframe content.
                panel.Tools.Add(new Ext.Net.Tool
                {
                    Type = ToolType.Refresh,
                    Qtip = "Recarregar Widget",
                    Handler = $"{panel.ClientID}.reload()"
                });



                // Before rendering, the client function addNewWidget receives the resolved column,
                // position, width, height and widget id.
                panel.Listeners.BeforeRender.Handler += $"addNewWidget('', {columnIndex}, {position}, {width}, {height}, {widget.Id})";

                this.Controls.Add(panel);
                // The panel renders into the element whose id is widShell_ followed by the widget
                // id, for example widShell_12 for widget 12.
                panel.RenderTo = "widShell_" + widget.Id.ToString();



            }
        }

        /// <summary>
        /// Called from the reset confirmation with the user's answer and the JSON payload built in
        /// InitWidget. A "no" answer returns without doing anything.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace ="PelnoDex.Web.Sistema", ShowMask =true)]
        public void ResetConfig(bool value, string json)
        {
            if (!value)
            {
                return;
            }

            try
            {
                dynamic jsonObject = JsonConvert.DeserializeObject(json);

                string usuarioConfigWidget = jsonObject.usuarioConfigWidget;
                string widgetDisplay = jsonObject.widgetDisplay;

                var usuarioConfigWidgetVO = new UsuarioConfigWidgetVO();
                
                // Loads the configuration by the primary key taken from the payload, selecting
                // only its ConfigJson and the owning user's id.
                var usuarioConfigWidgetResult = EntityUtils.GetEntityByCriteria(usuarioConfigWidgetVO, ExpressionList.New(() => usuarioConfigWidgetVO.ConfigJson,
                                                                                                                          () => usuarioConfigWidgetVO.UsuarioAcessoWidget.Usuario.Id),
                                DetachedCriteria.NewFromKeys(usuarioConfigWidgetVO, usuarioConfigWidget));

                // The configuration is cleared only when there is saved configuration and the
                // record belongs to the logged user. Otherwise nothing changes and no message is
                // shown.
                if (usuarioConfigWidgetResult.ConfigJson != null
                    && usuarioConfigWidgetResult.UsuarioAcessoWidget != null
                    && usuarioConfigWidgetResult.UsuarioAcessoWidget.Usuario != null
                    && usuarioConfigWidgetResult.UsuarioAcessoWidget.Usuario.Id == this.Page.GetUsuarioLogado().Id)
                {
                    usuarioConfigWidgetResult.MakeLoaded();
                    usuarioConfigWidgetResult.ConfigJson = null;
                    // Writes only the ConfigJson column, now null, so column and position stay as
                    // they are.
                    EntityUtils.SaveSingleOperation(usuarioConfigWidgetResult, ()=>usuarioConfigWidgetResult.ConfigJson);

                    ControlUtils.ShowMessageBox("Configuração apagada com sucesso.");
                    // widgetDisplay is serialized so that it becomes a quoted JavaScript string
                    // index. It reloads the panel that InitWidget registered on the top window.
                    ControlUtils.Call($"top[{JsonConvert.SerializeObject(widgetDisplay)}].reload();");

                }
                
                

            }
            catch (Exception ex)
            {

                // Errors are shown to the user and not rethrown.
                ControlUtils.ShowMessageBox(ex);
            }
           
        }


        /// <summary>
        /// Receives a JSON array of nodes, each holding a widget id plus an x column and a y
        /// position, and stores them for the logged user in one transaction. A node without a
        /// matching configuration is skipped. Any failure rolls back all the updates and shows an
        /// error notification.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Sistema")]
        public void NodeChance(string nodes)
        {
            var jsonNodes = JSON.Deserialize<List<dynamic>>(nodes);

            this.Usuario = this.Page.GetUsuarioLogado();
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    foreach (var jsonNode in jsonNodes)
                    {
                        // The id is a widget id, not a configuration key, so the lookup below
                        // matches on widget id and user together.
                        int id = Convert.ToInt32(jsonNode.id.Value);

                        var usuarioConfigWidgetVO = new UsuarioConfigWidgetVO();

                        var usuarioConfigWidget = EntityUtils.GetEntityByCriteria(em, usuarioConfigWidgetVO, ExpressionList.New(() => usuarioConfigWidgetVO.UsuarioAcessoWidget.Id),
                                DetachedCriteria.New(() => usuarioConfigWidgetVO.UsuarioAcessoWidget.Widget.Id == id,
                                () => usuarioConfigWidgetVO.UsuarioAcessoWidget.Usuario.Id == this.Usuario.Id));


                        if (usuarioConfigWidget != null)
                        {
                            // x becomes the column and y becomes the position, and only these two
                            // columns are saved.
                            usuarioConfigWidget.ColumnIndex = (int)jsonNode.x.Value;
                            usuarioConfigWidget.Position = (int)jsonNode.y.Value;

                            em.Save(usuarioConfigWidget, () => usuarioConfigWidget.ColumnIndex, () => usuarioConfigWidget.Position);
                        }
                    }
                    em.CommitTransaction();

                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();
                    ControlUtils.ShowNotificationError(ex);
                }
            }
        }

        /// <summary>
        /// InitWidget runs first because on a postback Usuario is unset, and the criteria built
        /// while saving read Usuario.Id.
        /// </summary>
        private void btnConfirmar_Click(object sender, DirectEventArgs e)
        {

            InitWidget();
            this.SaveWidgetAcessos();
            this.winWidgetConfiguration.Hide();
            // A full page reload rebuilds the panels from the flags that were just saved.
            ControlUtils.Call("document.location.reload()");
            
        }

        /// <summary>
        /// The lambdas capture this, so Usuario and WidgetPageId are read when the query runs, not
        /// when the expressions are added.
        /// </summary>
        private void InitWidgetCriterias()
        {
            var usuarioAcessoWidget = new UsuarioAcessoWidgetVO();

            widgetCriteriaExpression.Add(() => usuarioAcessoWidget.Usuario.Id == this.Usuario.Id);
            widgetCriteriaExpression.Add(() => usuarioAcessoWidget.Widget.Page.Id == WidgetPageId);

        }

        /// <summary>
        /// Preenche a arvore de caminhos.
        /// </summary>
        private void BuildWidgetAcessosTree()
        {
            this.InitWidgetCriterias();
            this.dictWidgetAcessosTreeNodes = new DictionaryTree<string, TreeNode>();

            var widgetAcessoVO = new UsuarioAcessoWidgetVO();

            // Loads every widget the user can access on this page, selecting only the widget
            // description.
            var widgetAcessoList = EntityUtils.GetAll(widgetAcessoVO, ExpressionList.New(
                                                                        () => widgetAcessoVO.Widget.Descricao),
                                                                       EntityUtils.GetCriteria(widgetCriteriaExpression.ToArray()));

            foreach (var widgetAcesso in widgetAcessoList)
            {
                var newNode = new TreeNode
                {
                    Text = widgetAcesso.Widget.Descricao,
                    Checked = ThreeStateBool.False,
                    NodeID = widgetAcesso.PrimaryKey,
                };




                // The node ID equals the access-record primary key, so the checked IDs submitted
                // later match the keys in both dictionaries. A repeated key would make Add throw.
                this.dictWidgetAcessosTreeNodes.Add(widgetAcesso.PrimaryKey, newNode);
                widgetDictionary.Add(widgetAcesso.PrimaryKey, widgetAcesso.Widget);
            }

            var rootNode = new TreeNode
            {
                NodeID = this.rootWidgetAcessoNodeName,
                Text = "Widgets",
                Checked = ThreeStateBool.False,
                Expanded = true
            };

            // The first-level nodes of the dictionary become the children of a visible "Widgets"
            // root. The root's fixed ID lets SaveWidgetAcessos skip it.
            rootNode.Nodes.AddRange(dictWidgetAcessosTreeNodes.Root.Nodes.Select(x => x.Value.Value));

            this.treePanelWidget.Root.Add(rootNode);
        }

        /// <summary>
        /// Marca os nós do treenode conforme os widgets habilitados para o usuário.
        /// </summary>
        private void FillWidgetAcessosTree()
        {
            var widgetConfigVO = new UsuarioConfigWidgetVO();

            // Uses the same filter as InitWidget, so the ticked nodes match the panels displayed.
            var criteria = EntityUtils.GetCriteria(
            () => widgetConfigVO.UsuarioAcessoWidget.Usuario.Id == Usuario.Id,
            () => widgetConfigVO.UsuarioAcessoWidget.Widget.Page.Id == WidgetPageId,
            () => widgetConfigVO.Exibir == true);

            // Keyed by access-record primary key so it can be matched against node IDs.
            // ToDictionary throws if one access record has two visible configurations.
            var widgetList = EntityUtils.GetAll(widgetConfigVO, ExpressionList.New(() => widgetConfigVO.UsuarioAcessoWidget.Id), criteria).ToDictionary(x => x.UsuarioAcessoWidget.PrimaryKey);

            var listTreeNode = this.dictWidgetAcessosTreeNodes.GetSortedValues();
            foreach (var treeNodeItem in listTreeNode)
            {
                if (widgetList.ContainsKey(treeNodeItem.NodeID))
                {
                    treeNodeItem.Checked = ThreeStateBool.True;
                }
            }

            // Compares counts only. For example, with 5 tree nodes and 5 visible configurations,
            // the root is ticked as well.
            if(listTreeNode.Count == widgetList.Count)
            {
                this.treePanelWidget.Root.Primary.Checked = ThreeStateBool.True;
            }

            // After rendering, the client-side updateCheckSelection refreshes the tree's check
            // state.
            this.treePanelWidget.Listeners.AfterRender.Handler = "this.updateCheckSelection();";
        }

        /// <summary>
        /// Rebuilds the tree so that widgetDictionary is filled on this postback, then collects the
        /// checked node IDs except the root. Next, for each of the user's access records on this
        /// page, it loads or creates the configuration, sets its visibility and default layout, and
        /// saves it. All of this runs in one transaction, and any failure rolls back and rethrows
        /// to the caller.
        /// </summary>
        private void SaveWidgetAcessos()
        {
            this.BuildWidgetAcessosTree();

            Dictionary<string, WidgetVO> widgetsDic = new Dictionary<string, WidgetVO>();

            // Verifica os nós marcados e pegar os seus id's.
            if (this.treePanelWidget.CheckedNodes != null)
            {
                foreach (SubmittedNode item in this.treePanelWidget.CheckedNodes)
                {
                    if (item.NodeID != this.rootWidgetAcessoNodeName)
                    {
                        // The indexer throws if a submitted node ID is not among the keys built
                        // above.
                        widgetsDic.Add(item.NodeID, this.widgetDictionary[item.NodeID]);
                    }
                }
            }

            var usuario = this.Page.GetUsuarioLogado();
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    var widgetAcessoVO = new UsuarioAcessoWidgetVO();

                    var widgetAcessoList = em.GetAllList(widgetAcessoVO, ExpressionList.New(() => widgetAcessoVO.Id,
                                                                                            () => widgetAcessoVO.Widget.Id,
                                                                                            () => widgetAcessoVO.Usuario.Id,
                                                                                            () => widgetAcessoVO.Widget.Coluna,
                                                                                            () => widgetAcessoVO.Widget.Position),
                                                                                    DetachedCriteria.New(() => widgetAcessoVO.Usuario.Id == usuario.Id,
                                                                                                         () => widgetAcessoVO.Widget.Page.Id == WidgetPageId));

                    foreach (var widgetAcesso in widgetAcessoList)
                    {
                        var widgetConfig = new UsuarioConfigWidgetVO();
                        // Finds the existing configuration for this user and widget. When there is
                        // none, a new empty instance takes its place and gets its access record
                        // attached just below.
                        widgetConfig = EntityUtils.GetEntityByCriteria(em,  widgetConfig, ExpressionList.New(() => widgetConfig.UsuarioAcessoWidget.Id,
                                                                                                             () => widgetConfig.UsuarioAcessoWidget.Usuario.Id,
                                                                                                             () => widgetConfig.UsuarioAcessoWidget.Widget.Id,
                                                                                                             () => widgetConfig.UsuarioAcessoWidget.Widget.Coluna,
                                                                                                             () => widgetConfig.UsuarioAcessoWidget.Widget.Position,
                                                                                                             () => widgetConfig.Exibir, 
                                                                                                             () => widgetConfig.ColumnIndex,
                                                                                                             () => widgetConfig.Position
                                                                                                             ),
                                                                                                      DetachedCriteria.New(() => widgetConfig.UsuarioAcessoWidget.Usuario.Id == usuario.Id,
                                                                                                      () => widgetConfig.UsuarioAcessoWidget.Widget.Id == widgetAcesso.Widget.Id)) ?? new UsuarioConfigWidgetVO();
                        if (widgetConfig.UsuarioAcessoWidget == null)
                        {
                            widgetConfig.UsuarioAcessoWidget = widgetAcesso;
                        }

                        if (widgetsDic.ContainsKey(widgetAcesso.PrimaryKey))
                        {
                            // A widget is shown exactly when its node was checked, and every
                            // unchecked accessible widget is saved as hidden.
                            widgetConfig.Exibir = true;                            
                        }
                        else
                        {
                            widgetConfig.Exibir = false;
                        }

                        // Only an unset column falls back to the widget's default column when the
                        // choices are confirmed. The same holds for Position below.
                        if (widgetConfig.ColumnIndex == null)
                        {
                            // For a new record, this reads from widgetAcesso, whose query above
                            // selected Widget.Coluna and Widget.Position.
                            widgetConfig.ColumnIndex = widgetConfig.UsuarioAcessoWidget.Widget.Coluna;
                        }

                        if (widgetConfig.Position == null)
                        {
                            widgetConfig.Position = widgetConfig.UsuarioAcessoWidget.Widget.Position;
                        }

                        // Only the access link, the visibility flag, the column and the position
                        // are written.
                        em.Save(widgetConfig, () => widgetConfig.UsuarioAcessoWidget, () => widgetConfig.Exibir, () => widgetConfig.ColumnIndex, () => widgetConfig.Position);
                    }

                    em.CommitTransaction();
                }
                catch (Exception)
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

        }

        /// <summary>
        /// Opens the widget selection window. The tree it shows was filled on the initial load.
        /// </summary>
        private void btnWidgetConfig_Click(object sender, DirectEventArgs e)
        {

            this.winWidgetConfiguration.Show();
        }

        /// <summary>
        /// Assigns the visible widgets to columns in rotation following display order, while
        /// positions stay untouched. For example, five widgets get the columns 0, 4, 8, 0, 4.
        /// Errors are shown as a notification.
        /// </summary>
        private void btnWidgetReorganize_Click(object sender, DirectEventArgs e)
        {

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    // Usuario is set here because the criteria lambdas below read it.
                    this.Usuario = Page.GetUsuarioLogado();

                    var widgetConfigVO = new UsuarioConfigWidgetVO();

                    DetachedCriteria detachedCriteria = DetachedCriteria.New(
                                                                            () => widgetConfigVO.UsuarioAcessoWidget.Usuario.Id == Usuario.Id,
                                                                            () => widgetConfigVO.UsuarioAcessoWidget.Widget.Page.Id == WidgetPageId,
                                                                            () => widgetConfigVO.Exibir == true);

                    // Uses the same ordering as InitWidget, so the rotation follows the order in
                    // which the widgets are displayed.
                    var ordertyBy = OrderByList.NewArray(() => widgetConfigVO.Position,
                                                         () => widgetConfigVO.UsuarioAcessoWidget.Widget.Position,
                                                         () => widgetConfigVO.UsuarioAcessoWidget.Widget.Id);

                    var  widgetConfigList = em.GetAllList<UsuarioConfigWidgetVO>(widgetConfigVO, ordertyBy, ExpressionList.New(() => widgetConfigVO.ColumnIndex,
                                                                                                                  () => widgetConfigVO.Position,
                                                                                                                  () => widgetConfigVO.ConfigJson,
                                                                                                                  () => widgetConfigVO.UsuarioAcessoWidget.Widget.Descricao,
                                                                                                                  () => widgetConfigVO.UsuarioAcessoWidget.Widget.QueryStringRequested,
                                                                                                                  () => widgetConfigVO.UsuarioAcessoWidget.Widget.Url,
                                                                                                                  () => widgetConfigVO.UsuarioAcessoWidget.Widget.Height,
                                                                                                                  () => widgetConfigVO.UsuarioAcessoWidget.Widget.Width,
                                                                                                                  () => widgetConfigVO.UsuarioAcessoWidget.Widget.Coluna,
                                                                                                                  () => widgetConfigVO.UsuarioAcessoWidget.Widget.Position,
                                                                                                                  () => widgetConfigVO.UsuarioAcessoWidget.Widget.UrlConfig,
                                                                                                                  () => widgetConfigVO.UsuarioAcessoWidget.Widget.HeightConfig,
                                                                                                                  () => widgetConfigVO.UsuarioAcessoWidget.Widget.WidthConfig),
                                                                                                                  detachedCriteria);
                    int columnIndex = 0;
                    foreach (var widgetConfig in widgetConfigList)
                    {
                        widgetConfig.ColumnIndex = columnIndex;
                        columnIndex = this.GetProximaColuna(columnIndex);
                        em.Save(widgetConfig, ()=>widgetConfig.ColumnIndex);
                    }

                    em.CommitTransaction();
                    // The page reloads so the panels are rebuilt with their new columns.
                    ControlUtils.Call("location.reload();");


                }
                catch (Exception ex)
                {
                    ControlUtils.ShowNotificationError(ex);
                }
            }
            
        }

        /// <summary>
        /// Cycles 0 to 4, 4 to 8 and 8 back to 0. Any other value also returns 0.
        /// </summary>
        private int GetProximaColuna(int colunaAtual)
        {
            switch (colunaAtual)
            {
                case 0: return 4; 
                case 4: return 8; 
                case 8: return 0; 
                default: return 0;
            }
        }

        /// <summary>
        /// Closes the selection window without saving anything.
        /// </summary>
        private void btnCancelar_Click(object sender, EventArgs e)
        {
            this.winWidgetConfiguration.Hide();
        }

        #region Master
        /// <summary>
        /// Typed access to the page's master. The cast throws if the master is of another type.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)this.Page.Master;
            }
        }
        #endregion

    }
}
