/*
 * Builds the mobile home page for the logged-in user and the company whose encrypted id arrives in
 * the "hb" query string. Page_Load checks that the user has access to that company, stores the
 * company in session and then builds the page in order: the side menu tree, the button handlers,
 * the notification poller, the menu tiles and the widget tiles. The menu tree and the menu tiles
 * both come from the user's mobile menu access rows passed through Repository.GetMenusMobile. Both
 * tile builders add their pixel width to metroWidth, which then sizes the .metro container. Logout
 * is exposed to the client as a direct method.
 */
using Veltatec.Base.Utils;
using Veltatec.Common;
using Veltatec.Common.Collections;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Enums;
using Veltatec.Serialization.Serializers;
using Ext.Net;
using PelnoDex.Common.Sistema;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Supervisao;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Domain.Entities.Sistema.Widget;
using PelnoDex.Liberacao;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Mobile.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Sistema;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Enum;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Web;

namespace PelnoDex.Web.Mobile.Sistema
{
    public partial class FrmPrincipal : WPGenerica
    {
        public IList<UsuarioConfigWidgetVO> UsuarioConfigWidgetList;
        /// <summary>
        /// Maps an item count from 1 to 20 to a CSS class name for a tile group, for example 5 to
        /// "four" and 12 to "six". A count of 0 or above 20 has no entry, so the group gets no size
        /// class.
        /// </summary>
        public Dictionary<int, string> dictionaryNumers;

        /// <summary>
        /// Filled only when "hb" is present. BuildMenuAcessosTree and InitMenusDesktop both pass it
        /// to GetMenusMobile, so they must run after it is loaded.
        /// </summary>
        EmpresaVO empresa = new EmpresaVO();
        /// <summary>
        /// The logged-in user from PageUtils. Its Id drives every access query on this page.
        /// Usuario below is a separate copy that InitWidget reloads on its own.
        /// </summary>
        UsuarioVO usuario = new UsuarioVO();
        UsuarioVO Usuario;
        /// <summary>
        /// Tile colours are taken by position modulo the array length. The 28 entries repeat the
        /// same seven colours, so tile 8 gets the same colour as tile 1.
        /// </summary>
        public String[] WidgetBackgroundList = new string[] { "bg-lightBlue", "bg-darkGreen", "bg-violet", "bg-darkRed", "bg-green", "bg-darkPink", "bg-steel", "bg-lightBlue", "bg-darkGreen", "bg-violet", "bg-darkRed", "bg-green", "bg-darkPink", "bg-steel", "bg-lightBlue", "bg-darkGreen", "bg-violet", "bg-darkRed", "bg-green", "bg-darkPink", "bg-steel", "bg-lightBlue", "bg-darkGreen", "bg-violet", "bg-darkRed", "bg-green", "bg-darkPink", "bg-steel" };
        /// <summary>
        /// Fourteen entries, the same seven colours in reverse order, repeated twice. They cycle
        /// the same way for the menu tiles.
        /// </summary>
        public String[] MenuBackgroundList = new string[] { "bg-steel", "bg-darkPink", "bg-green", "bg-darkRed", "bg-violet", "bg-darkGreen", "bg-lightBlue", "bg-steel", "bg-darkPink", "bg-green", "bg-darkRed", "bg-violet", "bg-darkGreen", "bg-lightBlue" };
        public String[] MenuWidth = new string[] { "half", "double", "triple", "quadro" };

        string rootMenuAcessoNodeName = "menuRoot";
        /// <summary>
        /// Keyed by the dot-separated parts of each menu's Nivel. Its AfterAdd event links each new
        /// node under its parent's TreeNode.
        /// </summary>
        private DictionaryTree<string, TreeNode> dictMenuAcessosTreeNodes;
        Veltatec.Data.Framework.SqlCommand.OrderBy menuOrderBy;
        Dictionary<string, MenuVO> menuDictionary = new Dictionary<string, MenuVO>();
        List<Expression<Func<bool>>> menuCriteriaExpression = new List<Expression<Func<bool>>>();
        /// <summary>
        /// The running pixel width of all tile groups. InitMenusDesktop and InitWidget each add to
        /// it before Page_Load writes it into the .metro CSS.
        /// </summary>
        double metroWidth = 0;

        /// <summary>
        /// Everything below the access-button setup runs only when "hb" is present. Without it,
        /// neither base.Page_Load nor any menu or widget code runs.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            dictionaryNumers = new Dictionary<int, string>()
            {
                {1,"one" },
                {2,"one" },
                {3,"two" },
                {4,"two" },
                {5,"four" },
                {6,"four" },
                {7,"four" },
                {8,"four" },
                {9,"five" },
                {10,"five" },
                {11,"six" },
                {12,"six" },
                {13,"seven" },
                {14,"seven" },
                {15,"eight" },
                {16,"eight" },
                {17,"nine" },
                {18,"nine" },
                {19,"ten" },
                {20,"ten" },
            };

            // This must come first, because SetSubMenuAcesso and every later query filter on this
            // user's Id.
            usuario = PageUtils.GetUsuarioLogado(this.Page);
            SetSubMenuAcesso(usuario);

            if (this.Page.Request.QueryString["hb"] != null)
            {
                NameValueCollection Request = this.Page.Request.QueryString;
                double empresaId = Convert.ToDouble(EncryptUtils.Decrypt(Request["hb"]));

                empresa = new EmpresaVO();
                empresa.SetEntityId(empresaId);
                empresa.MakeLoaded();

                if (empresa != null)
                {
                    UsuarioAcessoEmpresaVO empresaAcesso = new UsuarioAcessoEmpresaVO();
                    // Looks for an access row that ties this user to this company. An empty result
                    // means the user may not open it.
                    var empresaVO = EntityUtils.GetAll(empresaAcesso, () => empresaAcesso.Usuario.Id == this.usuario.Id, () => empresaAcesso.Empresa.Id == empresa.Id);
                    if (empresaVO.Count == 0)
                    {
                        // With no access, the user sees a message, the session is dropped and a
                        // script reopens the login URL in the top window. The early return skips
                        // the rest of the page build.
                        ControlUtils.ShowMessageBox(string.Format("Este usuário não possui acesso a empresa {0:0}!", empresa.Id));
                        this.Page.Session.Abandon();
                        string msgContent = string.Format("<script>window.open('{0}/','_top');</script>", this.Page.Request.ApplicationPath.TrimEnd('/') + GlobalObjetos.Sistema.LoginUrl);
                        this.Page.Response.Write(msgContent);
                        return;
                    }
                }

                // Loads only Id and the company's display name, which lblEmpresa shows below. The
                // result is stored in session.
                empresa = EntityUtils.FillEntity(empresa, () => empresa.Id, () => empresa.PessoaJuridica.Pessoa.ApelidoFantasia);
                SisUtils.SetSessionEmpresa(empresa, this.Page);

                base.Page_Load(sender, e);
                // Builds the side tree. It needs both empresa and usuario set, which is why it
                // follows the access check.
                BuildMenuAcessosTree();

                // Appends to any click handler already set, while the handlers below replace
                // theirs outright.
                btnMenu.Listeners.Click.Handler += ExtHelper.MobileShowPanel(this.pnlWest.ClientID);
                btnChat.DirectClick += btnChat_Click;
                btnNotificacaoSupervisao.DirectClick += btnSupervisao_Click;
                btnSearch.Listeners.Click.Handler = ExtHelper.MobileShowMenuSearch();
                btnSearchClose.Listeners.Click.Handler = ExtHelper.MobileHideMenuSearch();
                pnlEast.Listeners.AfterLayout.Handler = ExtHelper.UnblockScreen();
                pnlWest.Listeners.Collapse.Handler = ExtHelper.UnblockScreen();
                pnlWest.Listeners.AfterLayout.Handler = ExtHelper.UnblockScreen();
                btnWestBack.Listeners.Click.Handler = ExtHelper.MobileHidePanel(this.pnlWest.ClientID);
                btnEastClose.Listeners.Click.Handler = ExtHelper.MobileHidePanel(this.pnlEast.ClientID);

                // Reloads the full user so that Nome is available for the header label.
                this.usuario = EntityUtils.FillEntity(usuario);
                this.lblUsuario.Text = this.usuario.Nome;
                this.lblEmpresa.Text = this.empresa.PessoaJuridica.Pessoa.ApelidoFantasia;

                // The notification poller is registered only on the first request, so postbacks do
                // not start a second polling loop.
                if (!this.IsPostBack && PageUtils.GetUsuarioLogado(this.Page) != null)
                {
                    GereciadorTasks();
                }

                // Both calls add to metroWidth, so they must finish before the next line reads it.
                // For example, 3 menu tiles (about 259.8) plus 2 widgets (261) give a .metro width
                // of about 521px.
                this.InitMenusDesktop();
                this.InitWidget();
                ControlUtils.Call("$('.metro').css('width', '" + metroWidth.ToInteger() + "px'); $('.x-plain-body').css('padding', 0);");
            }
        }

        /// <summary>
        /// AfterAdd callback: attaches the newly added node's TreeNode to its parent's TreeNode,
        /// giving the Ext.Net tree the same shape as the Nivel hierarchy.
        /// </summary>
        private void OnAddMenuAcessosTreeNodes(DictionaryTreeNode<string, TreeNode, object> father, DictionaryTreeNode<string, TreeNode, object> current)
        {
            father.Value.Nodes.Add(current.Value);
        }

        /// <summary>
        /// Builds a mobile-only filter and a Nivel sort into the fields menuCriteriaExpression and
        /// menuOrderBy. It runs once per BuildMenuAcessosTree call and appends to the list each
        /// time.
        /// </summary>
        private void InitMenuCriterias()
        {
            MenuVO menuVO = new MenuVO();
            menuCriteriaExpression.Add(() => menuVO.IsMobile == true);
            menuOrderBy = new OrderBy(() => menuVO.Nivel);
        }

        /// <summary>
        /// Shows the page of the menu with Id 10003 in the east panel. The panel is cleared first
        /// so that the new content replaces the old. The chat menu must exist and have a Page, or
        /// ResolveUrlMobile fails.
        /// </summary>
        public void btnChat_Click(object sender, EventArgs e)
        {
            pnlEast.ClearContent();
            MenuVO chatMenu = new MenuVO();
            chatMenu = EntityUtils.GetEntityByCriteria(chatMenu, () => chatMenu.Id == 10003);
            ControlUtils.Call(ExtHelper.MobileAddAjaxContent(this.pnlEast.ClientID, chatMenu.Page.Descricao, ResolveUrlMobile(chatMenu), this.btnMenu.ClientID));
            ControlUtils.Call(ExtHelper.MobileShowPanel(this.pnlEast.ClientID));
        }

        /// <summary>
        /// Same flow as btnChat_Click, but for the menu with Id 10004.
        /// </summary>
        public void btnSupervisao_Click(object sender, EventArgs e)
        {
            pnlEast.ClearContent();
            MenuVO supervisaoMenu = new MenuVO();
            supervisaoMenu = EntityUtils.GetEntityByCriteria(supervisaoMenu, () => supervisaoMenu.Id == 10004);
            ControlUtils.Call(ExtHelper.MobileAddAjaxContent(this.pnlEast.ClientID, supervisaoMenu.Page.Descricao, ResolveUrlMobile(supervisaoMenu), this.btnMenu.ClientID));
            ControlUtils.Call(ExtHelper.MobileShowPanel(this.pnlEast.ClientID));
        }

        private void BuildMenuAcessosTree()
        {
            InitMenuCriterias();
            this.dictMenuAcessosTreeNodes = new DictionaryTree<string, TreeNode>();
            this.dictMenuAcessosTreeNodes.AfterAdd += OnAddMenuAcessosTreeNodes;

            UsuarioAcessoMenuMobileVO menuAcessoVO = new UsuarioAcessoMenuMobileVO();
            // Keys the user's mobile access rows by menu Id. Two rows for the same menu make
            // ToDictionary throw.
            Dictionary<double, UsuarioAcessoMenuMobileVO> menuAcessos = EntityUtils.GetAll(menuAcessoVO, () => menuAcessoVO.Usuario.Id == usuario.Id, () => menuAcessoVO.Menu.IsMobile == true)
                                            .ToDictionary(x => x.Menu.Id.Value);

            // Sorting by Nivel as a string puts each parent ahead of its children, so a parent
            // node already exists when a child is added under it.
            List<KeyValuePair<double, MenuVO>> menus = PelnoDex.Core.Repository.GetMenusMobile(empresa, menuAcessos).OrderBy(x => x.Value.Nivel).ToList();

            foreach (KeyValuePair<double, MenuVO> entry in menus)
            {
                var treeNode = new TreeNode();
                treeNode.Text = entry.Value.Descricao;
                treeNode.NodeID = entry.Value.Nivel;
                // By default, a click only expands or collapses the node. Menus with a Page
                // replace this with a handler that loads content.
                treeNode.Listeners.Click.Handler = string.Format("this.toggle()");

                if (entry.Value.Page != null)
                {
                    // Blocks the screen, hides and collapses the west panel, then shows the east
                    // panel and loads the menu URL into it as an iframe, using Page.Descricao as
                    // the title.
                    treeNode.Listeners.Click.Handler = ExtHelper.BlockScreen() + string.Format(@"
                        {4}.el.setStyle('background','none');
                        {0}.hide();
                        {0}.toggleCollapse();
                        {1}.show();
                        {1}.toggleCollapse();
                        {1}.load({{ url:'{3}',scripts:true, mode:""iframe"", showMask:false }});
                        {1}.setTitle('{2}')",
                        this.pnlWest.ClientID,
                        this.pnlEast.ClientID,
                        entry.Value.Page.Descricao,
                        ResolveUrlMobile(entry.Value),
                        this.btnMenu.ClientID);
                }

                // Nivel lengths 3, 7, 11 and 15 match one to four dot-separated parts of three
                // characters, for example "001.002" has length 7 and gets the level-2 class. Any
                // other length leaves Cls unset.
                if (entry.Value.Nivel.Length == 3)
                {
                    treeNode.Cls = "css-class-mobile-menu-treenodes";
                }
                else if (entry.Value.Nivel.Length == 7)
                {
                    treeNode.Cls = "css-class-mobile-menu-treenodes-nivel2";
                }
                else if (entry.Value.Nivel.Length == 11)
                {
                    treeNode.Cls = "css-class-mobile-menu-treenodes-nivel3";
                }
                else if (entry.Value.Nivel.Length == 15)
                {
                    treeNode.Cls = "css-class-mobile-menu-treenodes-nivel4";
                }

                // Splitting Nivel gives the path in the tree, so "001.002" goes under the node
                // "001". menuDictionary.Add throws if two menus share a Nivel.
                this.dictMenuAcessosTreeNodes.Add(entry.Value.Nivel.Split('.'), treeNode);
                menuDictionary.Add(entry.Value.Nivel, entry.Value);
            }

            var rootNode = new TreeNode();
            rootNode.NodeID = rootMenuAcessoNodeName;
            rootNode.Expanded = true;
            rootNode.Cls = "css-class-mobile-menu-root-treenodes";

            // Only the tree's top-level nodes are copied under the visible root. Deeper nodes are
            // already attached to their parents through OnAddMenuAcessosTreeNodes.
            rootNode.Nodes.AddRange(this.dictMenuAcessosTreeNodes.Root.Nodes.Select(x => x.Value.Value).ToArray());

            var sairTreeNode = new TreeNode();
            sairTreeNode.Text = "Sair";
            sairTreeNode.NodeID = "nodeLogout";
            sairTreeNode.Cls = "css-class-mobile-menu-treenodes";
            // Calls the Logout direct method through the namespace set on its DirectMethod
            // attribute.
            sairTreeNode.Listeners.Click.Handler = "PelnoDex.Web.Mobile.Sistema.Logout();";

            rootNode.Nodes.Add(sairTreeNode);

            this.treePanelMenuAcessos.Root.Add(rootNode);
        }

        /// <summary>
        /// Requires menu.Page to be non-null. For a menu with Id 5 whose Page has Id 7, it returns
        /// the resolved page URL followed by "/?MenuId=5&amp;PageId=7".
        /// </summary>
        private string ResolveUrlMobile(MenuVO menu)
        {
            return string.Format("{0}/?MenuId={1}&PageId={2}", ResolveUrl(menu.Page.Url), menu.Id, menu.Page.Id);
        }

        /// <summary>
        /// Decides which notification badges to poll for. It builds notificacoes as "msg-", "sup-"
        /// or "msg-sup-" and, when at least one applies, registers a client script that polls the
        /// handler.
        /// </summary>
        private void GereciadorTasks()
        {
            string notificacoes = "";
            bool exibirGereciador = false;
            UsuarioAcessoMenuMobileVO usuarioAcessoMenuVO = new UsuarioAcessoMenuMobileVO();
            // Fetches at most one access row that the user has for the menu with Id 10003, the
            // menu the chat button opens.
            usuarioAcessoMenuVO = EntityUtils.GetAll(usuarioAcessoMenuVO,
                                                     ExpressionList.New(() => usuarioAcessoMenuVO),
                                                     EntityUtils.GetCriteria(() => usuarioAcessoMenuVO.Menu.Id == 10003,
                                                                                       () => usuarioAcessoMenuVO.Usuario.Id == this.usuario.Id)).FirstOrDefault();
            if (usuarioAcessoMenuVO != null)
            {
                btnChat.Visible = true;
                notificacoes += "msg-";
                exibirGereciador = true;
            }

            //Verifica se é supervidor para exibir o notificador
            SupervisorOperacionalVO supervisorOperacionalVO = new SupervisorOperacionalVO();
            supervisorOperacionalVO = EntityUtils.GetAll(supervisorOperacionalVO,
                                                     ExpressionList.New(() => supervisorOperacionalVO),
                                                     EntityUtils.GetCriteria(() => supervisorOperacionalVO.Usuario.Id == this.usuario.Id)).FirstOrDefault();
            if (supervisorOperacionalVO != null)
            {
                btnNotificacaoSupervisao.Visible = true;
                notificacoes += "sup-";
                exibirGereciador = true;
            }

            // The generic notification button is always hidden, although the script still writes a
            // badge next to it when one exists.
            this.btnNotificacao.Hidden = true;
            if (exibirGereciador)
            {
                // Argument {5} is a double quote, used to build JavaScript string literals inside
                // this C# format string, and doubled braces stand for literal braces. The handler
                // returns comma-separated counts: index 0 is for btnNotificacao, 1 for chat and 2
                // for supervision. A badge is drawn only for a count above 0. setTimeout repeats
                // the request every 10 seconds.
                ControlUtils.Call(string.Format(@"
        
            function ContUpdade () {{                    
                $('#{4}').siblings()
                $('#{3}').siblings().html('');
                $('#{2}').siblings().html('');
                var xmlhttp = new XMLHttpRequest();
                
                xmlhttp.onreadystatechange = function () {{
                    if (xmlhttp.readyState == 4 && xmlhttp.status == 200) {{
                        var array = xmlhttp.responseText.split(',');
                        if(document.getElementById('{2}')){{
                           $('#{2}').siblings().html( ((array[0] > 0) ? {5}<div style='width: 23px;height:18px;font-size:12px; color:#FFFFFF; background-color:#000;z-index:90;position:relative;top:5px;left:15px'>{5} + array[0] + {5}</div>{5} : {5}{5})  );
                           
                        }}
                        if(document.getElementById('{3}')){{

                              $('#{3}').siblings().html( ((array[1] > 0) ? {5} </div> <div style='width: 23px;height:15px;font-size:12px; color:#FFFFFF; background-color:#FF0000;z-index:90;position:static;margin-left:30px;margin-top:-50px;'>{5} + array[1] + {5}</div>{5} : {5}{5})  );
                        }}
                        if(document.getElementById('{4}')){{
                            
                             $('#{4}').siblings().html( ((array[2] > 0) ? {5} </div> <div style='width: 23px;height:15px;font-size:12px; color:#FFFFFF; background-color:#FF0000;z-index:90;position:static;margin-left:30px;margin-top:-50px;'>{5} + array[2] + {5}</div>{5} : {5}{5}) );
                        }}
                    }}
                }};
                xmlhttp.open('POST', '../../Util/Notificacao/NotificacaoHandler.ashx?us={1}&lib={0}', true);
                xmlhttp.send();

                setTimeout(ContUpdade, 10000);
            }};
            
            $('#{2}, #{3}, #{4}').parent().append('<div class=\'notification\'></div>');
            
            ContUpdade();", notificacoes, PageUtils.GetUsuarioLogado(this.Page).Id, this.btnNotificacao.ClientID, this.btnChat.ClientID, this.btnNotificacaoSupervisao.ClientID, "\""));
            }
        }

        /// <summary>
        /// Hides the chat and supervision buttons when the user has no access row for their menus
        /// (Ids 10003 and 10004). It runs on every request, before the "hb" check.
        /// </summary>
        private void SetSubMenuAcesso(UsuarioVO usuario)
        {
            MenuVO chatMenu = new MenuVO();
            chatMenu = EntityUtils.GetEntityByCriteria(chatMenu, () => chatMenu.Id == 10003);

            MenuVO supervisaoMenu = new MenuVO();
            supervisaoMenu = EntityUtils.GetEntityByCriteria(supervisaoMenu, () => supervisaoMenu.Id == 10004);

            UsuarioAcessoMenuMobileVO chatAcesso = new UsuarioAcessoMenuMobileVO();
            chatAcesso = EntityUtils.GetEntityByCriteria(chatAcesso, () => chatAcesso.Usuario.Id == usuario.Id,
                                                                     () => chatAcesso.Menu.Id == chatMenu.Id);

            UsuarioAcessoMenuMobileVO supervisaoMenuAcesso = new UsuarioAcessoMenuMobileVO();
            supervisaoMenuAcesso = EntityUtils.GetEntityByCriteria(supervisaoMenuAcesso,
                                                                     () => supervisaoMenuAcesso.Usuario.Id == usuario.Id,
                                                                     () => supervisaoMenuAcesso.Menu.Id == supervisaoMenu.Id);

            if (chatAcesso == null) { this.btnChat.Hidden = true; }
            if (supervisaoMenuAcesso == null) { this.btnNotificacaoSupervisao.Hidden = true; }
        }

        private void InitWidget()
        {
            Usuario = new UsuarioVO();
            // Reloads the logged user by Id, which fills the Usuario field the widget criteria
            // use.
            Usuario = EntityUtils.GetEntityByCriteria(Usuario, () => Usuario.Id == PageUtils.GetUsuarioLogado(this.Page).Id);

            UsuarioConfigWidgetVO widgetConfig = new UsuarioConfigWidgetVO();
            // Selects this user's widget settings that are marked to be shown and whose widget
            // belongs to page Id 1. They are sorted by widget Id, so the tile order and colours
            // stay stable.
            DetachedCriteria criteria = DetachedCriteria.New(() => widgetConfig.UsuarioAcessoWidget.Usuario.Id == Usuario.Id,
                                                             () => widgetConfig.UsuarioAcessoWidget.Widget.Page.Id == 1,
                                                             () => widgetConfig.Exibir == true);
            OrderBy orderBy = new Veltatec.Data.Framework.SqlCommand.OrderBy(() => widgetConfig.UsuarioAcessoWidget.Widget.Id);
            IList<UsuarioConfigWidgetVO> list = EntityUtils.GetAllSorted(widgetConfig, orderBy, criteria);

            StringBuilder sb = new StringBuilder();

            sb.Append("<div class=\"tile-group-title\">Widget</div>");

            PPanel panel = new PPanel();
            panel.Unstyled = true;

            int colPosition = 0;

            int countelement = list.Count();
            string widgetConteinerClass = "";
            double Width = 0;

            // The group class depends on the total widget count. For example, 3 widgets give
            // "two".
            if (dictionaryNumers.ContainsKey(countelement))
            {
                widgetConteinerClass = dictionaryNumers[countelement];
            }

            foreach (UsuarioConfigWidgetVO widgetVO2 in list)
            {
                WidgetVO widgetVO = widgetVO2.UsuarioAcessoWidget.Widget;

                Portlet portlet = new Portlet();
                portlet.ID = StringUtils.RemoveSpecials(widgetVO.Descricao).Replace(" ", "");

                portlet.Title = widgetVO.Descricao;

                ISerializer serializer = SerializerFactory.CreateSerializer(SerializationType.Json);

                // When the deserializer returns null, an empty set is used, so the loop below
                // simply adds nothing.
                HashSet<string> querysNames = serializer.Deserialize<HashSet<string>>(EncryptUtils.Decrypt(widgetVO.QueryStringRequested)) ?? new HashSet<string>();

                QueryStringArray qsCollection =
                    QueryStringArray.New();

                foreach (var querName in querysNames)
                {
                    qsCollection.Add(QueryString.New(querName, Request.QueryString[querName]));
                }
                // Clicking a tile shows the east panel and loads the widget URL there, titled with
                // DescricaoResumida.
                string tileMenuAction = ExtHelper.MobileShowPanel(this.pnlEast.ClientID) + "" + ExtHelper.MobileAddAjaxContent(this.pnlEast.ClientID, widgetVO.DescricaoResumida, this.ResolveUrl(widgetVO.Url));

                sb.Append($"<a onclick=\"{tileMenuAction}\">");
                sb.Append($"<div class=\"tile {this.WidgetBackgroundList[colPosition % this.WidgetBackgroundList.Length]}\" data-click=\"transform\">");
                sb.Append("<div class=\"tile-content icon\">");
                sb.Append($"<div class=\"{widgetVO.IconeClass}  css-img-icon\"></div>");
                sb.Append("</div>");
                sb.Append("<div class=\"brand\">");
                sb.Append($"<div class=\"label\">{widgetVO.DescricaoResumida}</div>");
                sb.Append("</div>");
                sb.Append("</div>");
                sb.Append("</a>");
                // Each tile adds 87, and every odd position adds another 87. For 3 widgets the
                // widths go 87, then 261, then 348.
                Width = Width + 87;
                if (colPosition % 2 != 0)
                {
                    Width = Width + 87;
                }
                panel.Cls = $"tile-group {widgetConteinerClass}";
                // Restyled on each pass, so it ends with the last total. With an empty list it is
                // never set, but the panel is still added with only its title.
                panel.StyleSpec = $"height:300px;width:{Width};";
                colPosition += 1;
            }
            // The widget width adds to the menu width that InitMenusDesktop has already summed.
            metroWidth += Width;
            panel.Html = sb.ToString();

            this.pnlWidgets.Items.Add(panel);
        }

        /// <summary>
        /// Builds one tile per menu that has a Page, from the same access query and menu list as
        /// the side tree. Menus without a Page count neither toward the group class nor toward the
        /// width.
        /// </summary>
        private void InitMenusDesktop()
        {
            try
            {
                UsuarioAcessoMenuMobileVO menuAcessoVO = new UsuarioAcessoMenuMobileVO();
                Dictionary<double, UsuarioAcessoMenuMobileVO> menuAcessos = EntityUtils.GetAll(menuAcessoVO, () => menuAcessoVO.Usuario.Id == usuario.Id, () => menuAcessoVO.Menu.IsMobile == true)
                                                .ToDictionary(x => x.Menu.Id.Value);

                List<KeyValuePair<double, MenuVO>> menus = PelnoDex.Core.Repository.GetMenusMobile(empresa, menuAcessos).OrderBy(x => x.Value.Nivel).ToList();

                if (menus == null)
                {
                    return;
                }

                PPanel panel = new PPanel();
                panel.Unstyled = true;

                StringBuilder sb = new StringBuilder();

                sb.Append("<div class=\"tile-group-title\">Menus</div>");

                int colPosition = 0;

                // Only menus with a Page count here, matching the tiles that the loop actually
                // emits.
                int countelement = menus.Where(x => x.Value.Page != null).Count();
                string widgetConteinerClass = "";
                double Width = 0;

                if (dictionaryNumers.ContainsKey(countelement))
                {
                    widgetConteinerClass = dictionaryNumers[countelement];
                }

                foreach (KeyValuePair<double, MenuVO> entry in menus)
                {
                    if (entry.Value.Page != null)
                    {
                        string tileMenuAction = ExtHelper.MobileShowPanel(this.pnlEast.ClientID) + "" + ExtHelper.MobileAddAjaxContent(this.pnlEast.ClientID, entry.Value.Descricao, ResolveUrlMobile(entry.Value));

                        sb.Append($"<a onclick=\"{tileMenuAction}\">");
                        sb.Append($"<div class=\"tile {this.MenuBackgroundList[colPosition % this.MenuBackgroundList.Length]}\" data-click=\"transform\">");
                        sb.Append("<div class=\"tile-content icon\">");
                        sb.Append($"<div class=\"{entry.Value.CssClass}  css-img-icon\"></div>");
                        sb.Append("</div>");
                        sb.Append("<div class=\"brand\">");
                        sb.Append($"<div class=\"label\">{entry.Value.Descricao}</div>");
                        sb.Append("</div>");
                        sb.Append("</div>");
                        sb.Append("</a>");

                        // Each tile adds 86.6, so 3 tiles give about 259.8.
                        Width = Width + 86.6;

                        colPosition += 1;
                        panel.Cls = $"tile-group {widgetConteinerClass}";
                        // The panel is added to pnlMenus at most once, at the first tile or
                        // after the loop.
                        panel.StyleSpec = $"height:300px;width:'{Width}px';";
                        panel.Html = sb.ToString();
                        if (!this.pnlMenus.Items.Contains(panel)) this.pnlMenus.Items.Add(panel);
                    }
                }
                // Width stays 0 when no menu has a Page. When an exception is thrown in this
                // method, nothing is added.
                metroWidth += Width;
                panel.Html = sb.ToString();

                if (!this.pnlMenus.Items.Contains(panel)) this.pnlMenus.Items.Add(panel);
            }
            catch (Exception e)
            {
                ControlUtils.ShowMessageBox(e);
            }
        }

        /// <summary>
        /// The Namespace value makes this callable from the client as
        /// PelnoDex.Web.Mobile.Sistema.Logout(), which the "Sair" tree node does.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Mobile.Sistema", ShowMask = true)]
        public void Logout()
        {
            this.Page.Session.Abandon();
            SisUtils.ClearCookies(this.Page);
            // Builds an absolute URL from the request's scheme, host and application path plus the
            // resolved mobile login path.
            String loginUrl = this.Page.Request.Url.Scheme + "://" + this.Page.Request.Url.Authority + this.Page.Request.ApplicationPath.TrimEnd('/') + this.Page.ResolveUrl(GlobalObjetos.Sistema.LoginMobileUrl);
            Response.Redirect(loginUrl);
        }

        /// <summary>
        /// Hides the inherited Master and casts it to WMGenericBase. The cast throws if the page is
        /// used under a different master type.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
    }
}
