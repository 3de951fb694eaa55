/*
 * Builds the main chat page. On every request it loads the logged-in user's record. On the first
 * load it registers a client script that polls the chat handler every five seconds to refill the
 * member tree, wires a text filter to that tree, fills the avatar picker store and shows the
 * user's current avatar. Clicking a tree node opens a message box page in the tab panel. The
 * avatar combo and the apply and cancel buttons share usuarioLogado: selecting an image previews
 * it, cancel restores the stored avatar, and apply saves the choice in a transaction.
 */
using System;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;
using Ext.Net;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Enums;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Validation;
using System.Web.UI;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Util.Chat;

namespace PelnoDex.Web.Operacoes.Chat
{
    public partial class FrmChatMain : WPGenerica
    {
        /// <summary>
        /// Reloaded from the database in Page_Load on every request, before the avatar direct event
        /// handlers run, so they read the currently stored Avatar index.
        /// </summary>
        private UsuarioVO usuarioLogado;
        /// <summary>
        /// Single placeholder node that is attached to the tree only on a first, non-Ajax load; the
        /// polling script replaces its children on the client.
        /// </summary>
        private TreeNode root = new TreeNode
        {
            NodeID = "root",
        };
        #region Page_Load

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            ControlUtils.Call(String.Format("{0}.el.dom.isEnterTab = false;", txtFilter.ClientID));

            #region Usuario-Logado
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                usuarioLogado = EntityUtils.GetEntityByFirstKey<UsuarioVO>(em, PageUtils.GetUsuarioLogado(Page).Id);
            }
            #endregion

            // Keeps the filter button from blocking the screen, since filtering runs on the
            // client.
            btnFilter.IsBlockScreen = false;

            // The polling script, the filter script and the avatar store are registered only on
            // the initial load; later requests reuse the client state.
            if (!IsPostBack)
            {
                #region Abilita Treeview

                string usuarioID = PageUtils.GetUsuarioLogado(Page).Id.ToString();
                // While the filter box is empty, the script clears the tree filter and remembers
                // whether the first two top-level nodes are expanded, defaulting to true. It posts
                // to ChatHandler.ashx with the encrypted user id and rebuilds the tree from the
                // returned node array. It then re-collapses those nodes if they were collapsed, or
                // empties the tree if the array is empty. It reschedules itself every 5000 ms even
                // while a filter is typed, so filtering only pauses the refresh. Braces are
                // doubled for String.Format: {0} is the tree, {1} the filter box and {2} the
                // encrypted id.
                string script = String.Format(@"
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
                xmlhttp.open('POST', '../../Util/Chat/ChatHandler.ashx?UsuarioID={2}', true);
                xmlhttp.send();
                
                }}
                
                setTimeout(refreshTree, 5000);

            }};
                    
            refreshTree();",
                    treeMembros.ClientID,
                    txtFilter.ClientID,
                    EncryptUtils.Encrypt(usuarioID));

                ControlUtils.Call(script);

                // Adds the client-side filter that ChatConsts builds from the tree and the filter
                // box.
                ControlUtils.Call(ChatConsts.FilterTree(treeMembros, txtFilter));
                #endregion

                #region Load Images
                // Each store row is a pair of the index as a string and its image, so index 3
                // becomes ["3", AVATAR_IMG_DICT[3]]. The loop requires the dictionary keys to run
                // from 0 to Count-1, the same integer keys the avatar handlers look up.
                object[] avatarImg = new object[ChatConsts.AVATAR_IMG_DICT.Count];
                for (var i = 0; i < ChatConsts.AVATAR_IMG_DICT.Count; i++)
                {
                    avatarImg[i] = new object[]
                    {
                         i.ToString(),
                         ChatConsts.AVATAR_IMG_DICT[i]
                    };
                }
                imageStore.DataSource = avatarImg;
                imageStore.DataBind();
                #endregion

                // Reuses the cancel handler with null arguments to show the stored avatar with
                // both buttons disabled; this depends on usuarioLogado having been loaded above.
                btnAvatarCancelarClick_Event(null, null);
                
                // On Ajax requests the tree root is left as it is.
                if (!X.IsAjaxRequest)
                {
                    #region Bind Treeview
                    treeMembros.Title = "Membros";
                    treeMembros.RootVisible = false;
                    treeMembros.Root.Clear();
                    treeMembros.Root.Add(root);
                    #endregion
                }
            }

            #region Load Chat
            // Set on every request. FrmChatMessageBox expects the destinatarioId value as kind@id,
            // with kind 0 for a user and 1 for a group.
            treeMembros.Listeners.Click.Handler =  String.Format("loadPage({0}, '{1}', node);",tabPanelChatBoxes.ClientID,"FrmChatMessageBox.aspx?destinatarioId=");
            #endregion

            // Server-side subscriptions do not persist between requests, so the handlers are
            // attached again on each one.
            btnAvatarAplicar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnAvatarClick_Event);
            btnAvatarCancelar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(btnAvatarCancelarClick_Event);
            cbxImages.DirectEvents.Select.Event += new ComponentDirectEvent.DirectEventHandler(cbxImagesSelect_Event);
        }
        #endregion

        #region Avatar_Click

        /// <summary>
        /// Shows the stored avatar again and disables both buttons because no change is pending;
        /// the arguments are not used, which is why Page_Load can pass null.
        /// </summary>
        protected void btnAvatarCancelarClick_Event(object sender, DirectEventArgs e)
        {

            avatarImage.ImageUrl = ChatConsts.AVATAR_IMG_DICT[usuarioLogado.Avatar];

            btnAvatarCancelar.Disabled = true;
            btnAvatarAplicar.Disabled = true;
        }

        /// <summary>
        /// Previews the chosen index without saving it and enables apply and cancel.
        /// </summary>
        protected void cbxImagesSelect_Event(object sender, DirectEventArgs e)
        {
            avatarImage.ImageUrl = ChatConsts.AVATAR_IMG_DICT[ConvertibleUtils.ToInteger(cbxImages.SelectedItem.Value)];

            btnAvatarCancelar.Disabled = false;
            btnAvatarAplicar.Disabled = false;

        }

        /// <summary>
        /// Re-reads the user by Id in a new entity manager, sets Avatar from the combo value and
        /// updates it inside a transaction. On any error it rolls back and rethrows, which skips
        /// the lines that disable the buttons, so they stay enabled. The buttons are disabled only
        /// after a successful commit.
        /// </summary>
        protected void BtnAvatarClick_Event(object sender, DirectEventArgs e)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    UsuarioVO usuario = new UsuarioVO();
                    usuarioLogado = (UsuarioVO)EntityUtils.GetEntityByCriteria(em, usuario, () => usuario.Id == usuarioLogado.Id);
                    usuarioLogado.Avatar = ConvertibleUtils.ToInteger(cbxImages.SelectedItem.Value);
                    
                    em.BeginTransaction();
                    em.Update(usuarioLogado);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }

                btnAvatarCancelar.Disabled = true;
                btnAvatarAplicar.Disabled = true;
            }
        }
        #endregion

        /// <summary>
        /// Hides the base Master property and returns the master page typed as WMGenericBase; the
        /// cast throws if the page uses a different master.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
    }
}
