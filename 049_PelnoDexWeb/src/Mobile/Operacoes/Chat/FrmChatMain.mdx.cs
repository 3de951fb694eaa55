/*
 * Builds the mobile chat contact tree for the logged-in user and connects it to a message panel.
 * Page_Load rebuilds a hidden root on every request. The root holds a "Usuários" branch with every
 * other user and a "Grupos" branch with the user's own groups. Each leaf carries a "kind@id" node
 * ID that FrmChatMessageBox parses. Clicking a node blocks the screen and opens that message box
 * in pnlEastChat. On the first load only, a client script polls ChatHandlerMobile.ashx every five
 * seconds to replace the tree's nodes.
 */
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Chat;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Enuns;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util.Chat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelnoDex.Web.Mobile.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using Veltatec.Base.Utils;
using ExtNet=Ext.Net;

namespace PelnoDex.Web.Mobile.Operacoes.Chat
{
    public class FrmChatMain : WPGenerica
    {
        #region ComponentsInstanceMembers
        private UsuarioVO usuarioLogado;
        protected ExtNet.TreePanel treeMembros;
        protected ExtNet.Toolbar Toolbar1;
        protected PPanel PPanel1;
        protected PTextBox txtFilter;
        protected PButton btnFilter;
        protected ExtNet.Panel pnlEastChat;
        protected ExtNet.Toolbar Toolbar2;
        protected ExtNet.Image btnEastClose;
        protected ExtNet.TaskManager MainTaskManagerMain;

        #endregion

        /// <summary>
        /// Filled in Page_Load on each request: all users sorted by Nome, and the logged-in user's
        /// group memberships sorted by group description.
        /// </summary>
        IList<UsuarioVO> usuarios = new List<UsuarioVO>();
        IList<ChatGrupoUsuarioVO> grupoUsuarios = new List<ChatGrupoUsuarioVO>();

        /// <summary>
        /// Category branches; each is attached to the root only when it has at least one child, so
        /// an empty category never shows.
        /// </summary>
        ExtNet.TreeNode nodeUsuarios;
        ExtNet.TreeNode nodeGrupos;

        #region Evento da Página

        /// <summary>
        /// Runs on postbacks too, so the tree is rebuilt from the database on every request. The
        /// polling script and the unblock listener are registered only on the first load.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The hidden root only groups the two category branches, so they appear as top-level
            // items.
            treeMembros.RootVisible = false;

            ExtNet.TreeNode root = new ExtNet.TreeNode();
            root.NodeID = "root";

            treeMembros.Root.Add(root);

            // The panel ID and a URL ending in "destinatarioId=" are fixed here, and the clicked
            // node is passed as `node`. The screen stays blocked until pnlEastChat's AfterLayout
            // listener unblocks it.
            var queryHandler = ExtHelper.BlockScreen() + String.Format("loadPageChatMobile({0}, '{1}', node)"
                    , pnlEastChat.ClientID, this.Page.ResolveUrl("~/Mobile/Operacoes/Chat/FrmChatMessageBox.aspx?destinatarioId="));

            treeMembros.Listeners.Click.Handler = queryHandler;

            nodeUsuarios = new ExtNet.TreeNode
            {
                NodeID = "usuariosNode",
                Cls = "css-class-mobile-chat-treenode-root",
                Text = "Usuários",
                Expanded = false,
                IconCls = "css-class-chat-treenode-users-icon"
            };

            nodeUsuarios.Listeners.Click.Handler = String.Format("this.toggle()");

            nodeGrupos = new ExtNet.TreeNode()
            {
                NodeID = "grupoNode",
                Cls = "css-class-mobile-chat-treenode-root",
                Text = "Grupos",
                Expanded = false,
                IconCls = "css-class-chat-treenode-users-icon"
            };

            nodeGrupos.Listeners.Click.Handler = String.Format("this.toggle()");

            //usuários
            UsuarioVO usuarioVO = new UsuarioVO();

            //grupo de usuários
            ChatGrupoUsuarioVO grupoUsuarioVO = new ChatGrupoUsuarioVO();

            //grupos
            ChatGrupoVO grupoVO = new ChatGrupoVO();
            
            usuarios = EntityUtils.GetAllSorted<UsuarioVO>(usuarioVO, new Veltatec.Data.Framework.SqlCommand.OrderBy(() => usuarioVO.Nome));

            // Only membership rows of the logged-in user are loaded, so the Grupos branch lists
            // just that user's groups.
            grupoUsuarios = EntityUtils.GetAllSorted<ChatGrupoUsuarioVO>(grupoUsuarioVO, new Veltatec.Data.Framework.SqlCommand.OrderBy(() => grupoUsuarioVO.ChatGrupo.Descricao), 
                                                                   () => grupoUsuarioVO.Usuario.Id == PageUtils.GetUsuarioLogado(Page).Id);  

            foreach (UsuarioVO item in usuarios)
            {
                // The logged-in user is kept in usuarioLogado instead of being listed, so nobody
                // appears as their own chat partner.
                if (item.Id != PageUtils.GetUsuarioLogado(Page).Id)
                {
                    ExtNet.TreeNode node = new ExtNet.TreeNode();

                    node.Text = item.Nome;
                    node.Cls = "css-class-mobile-chat-treenode";
                    node.IconCls = "css-class-mobile-chat-treenode-icon";
                    // Node IDs read "<ChatEnum.Usuario as int>@<user id>". For example, user 42
                    // gets the kind number, then "@", then "42".
                    node.NodeID = ((int)ChatEnum.Usuario).ToString() + "@" + item.Id.ToString();

                    nodeUsuarios.Nodes.Add(node);
                }
                else
                {
                    this.usuarioLogado = item;
                }
            }

            if (nodeUsuarios.Nodes.Count > 0)
            {
                root.Nodes.Add(nodeUsuarios);
            }

            foreach (ChatGrupoUsuarioVO grupo in grupoUsuarios)
            {
                // Runs one query per membership row to read the group's description and ID.
                // grupoVO serves as both the query template and the result.
                grupoVO = EntityUtils.GetEntityByCriteria<ChatGrupoVO>(grupoVO, () => grupoVO.Id == grupo.ChatGrupo.Id);

                ExtNet.TreeNode node = new ExtNet.TreeNode();

                node.Text = grupoVO.Descricao;
                node.Cls = "css-class-mobile-chat-treenode-group";
                // The ChatEnum.Grupo number before '@' makes the message box open a group
                // conversation.
                node.NodeID = ((int)ChatEnum.Grupo).ToString() + "@" + grupoVO.Id.ToString();

                nodeGrupos.Nodes.Add(node);
            }

            if (nodeGrupos.Nodes.Count > 0)
            {
                root.Nodes.Add(nodeGrupos);
            }

            if (!IsPostBack)
            {
                // Adicionando o script para atualizar o chat
                String refreshJS = string.Format(@"
            function refreshTree() {{
                
                if({1}.el.dom.value === ''){{
                
                {0}.clearFilter();
                
                var expandedFirst = true;
                var expandedSecond = true;                

                if({0}.root.childNodes.length > 0){{
                    expandedFirst = {0}.root.childNodes[0].expanded;
                    if({0}.root.childNodes.length > 1){{
                        expandedSecond = {0}.root.childNodes[1].expanded;  
                     
                    }}
                }}

                var xmlhttp = new XMLHttpRequest();

                xmlhttp.onreadystatechange = function () {{
                    if (xmlhttp.readyState == 4 && xmlhttp.status == 200) {{
                        var nodes = eval(xmlhttp.responseText);
                        if (nodes.length > 0) {{

                            {0}.initChildren(nodes);
               
                            if(!expandedFirst){{
                                {0}.root.childNodes[0].collapse(false,false);
                            }}
                            if(!expandedSecond){{
                                {0}.root.childNodes[1].collapse(false,false);
                            }}

                        }} else {{
                            {0}.getRootNode().removeChildren();
                        }}
                    }}
                }};

                var pathArray = window.location.pathname.split( '/' );

                xmlhttp.open('POST', window.location.protocol + '//' + window.location.host + '/' + pathArray[1] + '/Util/Chat/ChatHandlerMobile.ashx?UsuarioID={2}&PanelEast={3}', true);
                
                xmlhttp.send();
                
                }}
                
                setTimeout(refreshTree, 5000);
                
                
            }};
                    
            refreshTree();", treeMembros.ClientID, txtFilter.ClientID, EncryptUtils.Encrypt(PageUtils.GetUsuarioLogado(Page).Id.ToString()), pnlEastChat.ClientID);

                // refreshTree fetches only while the filter box is empty. It clears the filter and
                // remembers whether the first two branches were expanded. It then POSTs the
                // encrypted user ID and panel ID, evaluates the response into nodes and
                // re-collapses the branches that were collapsed. An empty result clears the tree.
                // The 5000 ms reschedule sits outside the empty-filter check, so typing a filter
                // pauses updates without ending the loop.
                ControlUtils.Call(refreshJS);

                //filtra a árvore após a atualização do chat
                ControlUtils.Call(ChatConsts.FilterTree(treeMembros, txtFilter));
                
                // Releases the screen blocked by a node click once the message panel finishes its
                // layout.
                this.pnlEastChat.Listeners.AfterLayout.Handler = ExtHelper.UnblockScreen();
            }

            btnEastClose.Listeners.Click.Handler = ExtHelper.MobileHidePanel(pnlEastChat.ClientID);
        }

        #endregion
        
        /// <summary>
        /// Returns the master page cast to WMGenericBase; the cast throws if the page runs under
        /// another master type.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
    }
}
