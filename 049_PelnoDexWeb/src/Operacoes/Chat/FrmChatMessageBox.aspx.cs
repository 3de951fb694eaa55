/*
 * Renders a chat window that shows either a one-to-one conversation or a group conversation,
 * chosen by the destinatarioId query value. Page_Load parses that value, loads the other user or
 * the group, checks group membership, wires the send, refresh and older-messages buttons, and
 * starts a polling task that calls RefreshMessages. Three hidden fields carry the chat state from
 * one request to the next: the highest message Id shown, the sender of that message, and how many
 * messages are on screen. chatInit rebuilds the panel from scratch, ShowMessages renders messages
 * and advances that state, and CheckVisualization uses the state to show whether the user's own
 * last message was read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using System.Web.UI;
using PelnoDex.Domain.Entities.Cadastro.Chat;
using Veltatec.Data;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using Veltatec.Data.Utils;
using PelnoDex.Web.UI.Utils;
using Ext.Net;
using PelnoDex.Web.Util.Chat;
using PelnoDex.Web.Enuns;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using System.Text.RegularExpressions;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Validation;
using PelnoDex.Web.UI.Entity.Controls.Utils;

namespace PelnoDex.Web.Operacoes.Chat
{
    public partial class FrmChatMessageBox : WPGenerica
    {
        #region Declaracoes

        /// <summary>
        /// destinatario is the other user in a direct chat; in group mode it stays this empty
        /// instance, which is still passed to SaveMessage and MarkAsread.
        /// </summary>
        private UsuarioVO  
            destinatario = new UsuarioVO(),
            remetente = new UsuarioVO();
        private ChatGrupoVO grupo = new ChatGrupoVO();
        /// <summary>
        /// Conversation kind taken from the query value: "0" is a direct chat with a user and "1"
        /// is a group chat. It is compared as a string everywhere.
        /// </summary>
        private string nodeParent;
        /// <summary>
        /// Starts true, so direct chats are always allowed. Only the group branch of Page_Load can
        /// turn it off, which hides the input, blocks SendMessage and stops group messages from
        /// loading.
        /// </summary>
        private bool authorizedUser = true;
        /// <summary>
        /// Highest message Id on screen; RefreshMessages counts messages newer than this.
        /// </summary>
        private PHidden hiddenLastId;
        /// <summary>
        /// Id of the sender of the message held in hiddenLastId; CheckVisualization compares it
        /// with the current user.
        /// </summary>
        private PHidden hiddenLastUser;
        /// <summary>
        /// Number of messages already rendered, used as the skip offset when InsertOlds fetches the
        /// next page.
        /// </summary>
        private PHidden hiddenSkip;

        #endregion

        #region Page_Load

        /// <summary>
        /// Everything before the IsPostBack check runs on every request, including the polling and
        /// button direct events. The parameters, users, handlers, task and hidden fields are
        /// therefore rebuilt each time before a handler runs.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

                string url = Request.QueryString["destinatarioId"];
                // The value has the form kind@id. For example, "1@25" gives nodeParent "1" and
                // group Id 25.
                string[] parametros = Regex.Split(url, "@");

                nodeParent = parametros[0];
                double destinoId = ConvertibleUtils.ToDouble(parametros[1]);

                #region Verificação
                if (nodeParent == 0.ToString())
                {
                    #region 

                    destinatario = (UsuarioVO)EntityUtils.GetEntityByCriteria(destinatario,
                    () => destinatario.Id == destinoId);

                    #endregion
                }



                if (nodeParent == 1.ToString())
                {
                    #region 

                    grupo = (ChatGrupoVO)EntityUtils.GetEntityByCriteria(grupo,
                       () => grupo.Id == destinoId);

                    ChatGrupoUsuarioVO grupoUsuario = new ChatGrupoUsuarioVO();
                    // The user counts as a member only if a row links this group to the logged-in
                    // user. Without that row the chat is read-only and its messages are not
                    // loaded.
                    authorizedUser = EntityUtils.GetEntityByCriteria(grupoUsuario,
                       () => grupoUsuario.ChatGrupo.Id == destinoId, () => grupoUsuario.Usuario.Id == PageUtils.GetUsuarioLogado(Page).Id) != null;

                    #endregion
                }
                // If the logged-in user can't be loaded, the method returns before the events,
                // task and hidden fields are set up, and the first-load initialisation below is
                // skipped too.
                try
                {
                    remetente = (UsuarioVO)EntityUtils.GetEntityByCriteria(remetente,
                        () => remetente.Id == PageUtils.GetUsuarioLogado(Page).Id);
                }
                catch
                {
                    return;
                }
                #endregion

                #region Eventos
                btnEnviar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(SendMessage);
                btnAtualizar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(RefreshMessages);
                btnAntigas.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(InsertOlds);
                #endregion

                #region Tasking
                // Polls for new messages through RefreshMessages; SendMessage stops and restarts
                // this task manager around a send.
                Task task = new Task
                {
                    Interval = 2000, //2 segundos
                    AutoRun = true
                };

                task.DirectEvents.Update.Event += RefreshMessages;
                MainTaskManagerBox.Tasks.Add(task);
                #endregion

                #region Preenchimento da sendPanel

                hiddenLastUser = new PHidden
                {
                    ID = "hiddenLastUser"
                };

                hiddenLastId = new PHidden
                {
                    ID = "hiddenLastId"
                };

                hiddenSkip = new PHidden
                {
                    ID = "hiddenSkip"
                };

                sendPanel.Items.Add(hiddenLastUser);

                sendPanel.Items.Add(hiddenLastId);

                sendPanel.Items.Add(hiddenSkip);

                // Only the input controls are hidden for non-members; the refresh and
                // older-messages buttons stay visible.
                txtMensagem.Visible = authorizedUser;

                btnEnviar.Visible = authorizedUser;

                messagesPanel.BodyCssClass = "classMessage";

                #region ToolTip Visualizado
                var toolTipVis = new ToolTip
                {
                    ID = "toolTipVis" + 1,
                    DismissDelay = 0
                };


                lblVisualizado.ToolTips.Add(toolTipVis);
                #endregion

                #endregion
            // Only the first request fills the panel and installs the client scripts tied to the
            // text area, the scroll of the message panel and btnAntigas.
            if (!IsPostBack)
            {
                chatInit();

                ControlUtils.Call(ChatConsts.TextAreaEnterControl(txtMensagem, btnEnviar));

                ControlUtils.Call(PelnoDex.Web.UI.Entity.Utils.ExtHelper.ScrollMessages("classMessage", btnAntigas));

                ControlUtils.Call(String.Format("{0}.el.dom.isEnterTab = false;", txtMensagem.ClientID));
            }
        }
        #endregion

        #region 

        /// <summary>
        /// Resets the paging fields to zero and rebuilds the panel with the first page of 10
        /// messages (skip 0). The list is sorted by ascending Id before rendering, so the highest
        /// Id comes last and ShowMessages stores it in hiddenLastId. Example: Ids 41 to 50 leave
        /// hiddenLastId at 50 and hiddenSkip at 10. hiddenLastUser is not reset here; only
        /// ShowMessages overwrites it.
        /// </summary>
        private void chatInit()
        {
            hiddenLastId.StatelessValue = 0.ToString();
            hiddenSkip.StatelessValue = 0.ToString();
            messagesPanel.RemoveAll();

            var loadMessages = new List<ChatMensagemVO>();

            if (nodeParent == 0.ToString())
            {
                loadMessages = ChatGetMessageUtils.GetMessagesUsuarios(remetente, destinatario, 10, 0);
            }

            if (nodeParent == 1.ToString() && authorizedUser)
            {
                loadMessages = ChatGetMessageUtils.GetMessagesGrupo(grupo, 10, 0);
            }

            if (loadMessages.Count > 0)
            {
                loadMessages.Sort((x, y) => ConvertibleUtils.ToDouble(x.Id).CompareTo(ConvertibleUtils.ToDouble(y.Id)));

                ShowMessages(loadMessages, ChatEnum.Bottom);

                // Every loaded message is marked as read for the current user after it is shown.
                ChatUpdateMessageUtils.MarkAsread(loadMessages, remetente, destinatario, nodeParent);
            }

            #region Mover scrool
            ControlUtils.Call(ExtHelper.ScrollToBotton("classMessage"));
            #endregion

            CheckVisualization();
        }
        #endregion

        #region Send
        /// <summary>
        /// Polling is stopped for the whole send, so a RefreshMessages tick can't rebuild the panel
        /// mid-send. The empty-text branch restarts polling itself because the finally block covers
        /// only the other branch.
        /// </summary>
        private void SendMessage(object sender, EventArgs e)
        {
            if (authorizedUser)
            {
                #region

                MainTaskManagerBox.StopAll();

                if (txtMensagem.Text == "")
                {
                    var validationNotification = new ValidationNotification
                    {
                        Message = "A Mensagem não pode ser vazia.",
                        ShowMassage = true,
                    };
                    ControlUtils.ShowNotificationError(validationNotification);
                    txtMensagem.Focus();
                    MainTaskManagerBox.StartAll();
                }
                else
                {
                    try
                    {
                        // Line breaks are stored as the &#13; marker; ShowMessages splits on that
                        // marker and turns each one back into <br />.
                        string mensagem = txtMensagem.Text.Replace("\n", "&#13;");
                        var listMessages = new List<ChatMensagemVO>();

                        listMessages.Add(ChatSendMessageUtils.SaveMessage(mensagem, remetente, destinatario, grupo, nodeParent));

                        hiddenLastId.StatelessValue = listMessages[0].Id.ToString();

                        // Rebuilds the panel from scratch, which resets hiddenLastId and
                        // hiddenSkip and shows the new message at the bottom.
                        chatInit();

                        txtMensagem.Clear();

                        txtMensagem.Focus();

                        lblVisualizado.Text = "";
                    }

                    catch (Exception ex)
                    {
                        // These texts match database errors for a value longer than its column or
                        // index allows, so the user gets a length notice.
                        if (ex.Message.IndexOf("String or binary data would be truncated", StringComparison.Ordinal) >= 0 || 
                            ex.Message.IndexOf("Operation failed. The index entry of length", StringComparison.Ordinal) >= 0)
                        {
                            var validationNotification = new ValidationNotification
                            {
                                Message = "A Mensagem ultrapassou o limite de caracteres.",
                                ShowMassage = true,
                            };
                            ControlUtils.ShowNotificationError(validationNotification);

                            txtMensagem.Focus();
                        }
                    }
                    finally
                    {
                        MainTaskManagerBox.StartAll();
                    }
                }
                #endregion
            }
        }
        #endregion

        #region RefreshMessages
        /// <summary>
        /// Runs on each polling tick and on btnAtualizar. Any message newer than hiddenLastId
        /// triggers a full rebuild through chatInit, which also drops older pages loaded by
        /// InsertOlds and resets hiddenSkip to the first page.
        /// </summary>
        private void RefreshMessages(object sender, EventArgs e)
        {
            var count = ChatGetMessageUtils.CountNewsMessages(remetente, destinatario, grupo, nodeParent, hiddenLastId.StatelessValue.ToString());

            if(count > 0)
            {
                chatInit();
            }

            // Called even when no new messages arrive, so the read status of the user's last
            // message updates while they wait.
            CheckVisualization();
       }
        #endregion

        #region InsertsOlds
        /// <summary>
        /// Loads the next page of 10, using hiddenSkip as the offset. For example, with 10 messages
        /// on screen it skips 10, and after 10 more are rendered hiddenSkip becomes 20.
        /// </summary>
        private void InsertOlds(object sender, EventArgs e)
        {
            var loadMessages = new List<ChatMensagemVO>();

            if (nodeParent == 0.ToString())
            {
                loadMessages = ChatGetMessageUtils.GetMessagesUsuarios(remetente, destinatario, 10, ConvertibleUtils.ToInteger(hiddenSkip.StatelessValue));
            }

            if (nodeParent == 1.ToString() && authorizedUser)
            {
                loadMessages = ChatGetMessageUtils.GetMessagesGrupo(grupo, 10, ConvertibleUtils.ToInteger(hiddenSkip.StatelessValue));
            }

            if (loadMessages.Count > 0)
            {
                // Each message is inserted at index 0, so the last one in the list ends up on top.
                // The list is sorted only after rendering, so the on-screen order follows the
                // order ChatGetMessageUtils returns.
                ShowMessages(loadMessages, ChatEnum.Top);

                loadMessages.Sort((x, y) => ConvertibleUtils.ToDouble(x.Id).CompareTo(ConvertibleUtils.ToDouble(y.Id)));

                ChatUpdateMessageUtils.MarkAsread(loadMessages, remetente, destinatario, nodeParent);
            }
        }
        #endregion

        #region ShowMessages
        /// <summary>
        /// Renders each message as a panel keyed by its Id, then advances hiddenLastId,
        /// hiddenLastUser and hiddenSkip from the list. It also rewrites each message's Mensagem in
        /// place with the encoded HTML.
        /// </summary>
        private void ShowMessages(List<ChatMensagemVO> showMessages, ChatEnum place)
        {

            foreach (var message in showMessages)
            {
                #region

                var directionMessage = "css-class-chat-log-timestamp";
                string nomeUsuario = message.UsuarioRemetente.Nome;
                string imgAvatar = ChatConsts.AVATAR_IMG_DICT[message.UsuarioRemetente.Avatar];

                // Ownership is decided by comparing display names. From here on, nomeUsuario holds
                // a CSS class for the message body, not a name.
                if (nomeUsuario == remetente.Nome)
                {
                    nomeUsuario = " css-class-chat-log-entry-mine";
                    directionMessage = "css-class-chat-log-timestamp-mine";
                    imgAvatar = ChatConsts.AVATAR_IMG_DICT[message.UsuarioRemetente.Avatar];
                }
                else
                {
                    nomeUsuario = "";

                    // A message from someone else makes the read label of the user's previous
                    // message stale, so the label is cleared.
                    lblVisualizado.Text = "";
                }

                var nomeUsuarioGrupo = "";

                // Only group chats show the sender's name, HTML-encoded.
                if (nodeParent == 1.ToString())
                {
                    nomeUsuarioGrupo = HttpUtility.HtmlEncode(message.UsuarioRemetente.Nome);
                }

                // Each segment between &#13; markers is encoded separately, so characters typed by
                // users show literally while the joining <br /> tags stay real line breaks.
                message.Mensagem = String.Join("<br />",
                    message.Mensagem.Split(new[] { "&#13;" }, StringSplitOptions.None)
                        .Select(p => HttpUtility.HtmlEncode(p)));
                var strMessage = ChatConsts.GetMessageBody(message.Mensagem, message.DataEnvio.ToShortDateString(), message.HoraEnvio.ToString(), nomeUsuario, directionMessage, imgAvatar, nomeUsuarioGrupo);

                var control = new PPanel { ItemID = message.Id.ToString(), Html = strMessage };

                if (place == ChatEnum.Bottom)
                    control.AddTo(messagesPanel);
                else
                    control.InsertTo(0, messagesPanel);
                #endregion
            }

            #region Hidden
            var lastIndex = showMessages.Count - 1;

            if (lastIndex >= 0)
            {
                // hiddenLastId only moves forward. A last Id lower than the stored one, as from an
                // older page, leaves both fields unchanged, while hiddenSkip always grows by the
                // number of messages rendered.
                if (showMessages[lastIndex].Id >= ConvertibleUtils.ToDouble(hiddenLastId.StatelessValue))
                {
                    hiddenLastId.StatelessValue = showMessages[lastIndex].Id.ToString();
                    hiddenLastUser.StatelessValue = showMessages[lastIndex].UsuarioRemetente.Id.ToString();
                }
                hiddenSkip.StatelessValue = (ConvertibleUtils.ToInteger(hiddenSkip.StatelessValue) + showMessages.Count()).ToString();

            }
            #endregion
        }
        #endregion
        #region CheckVisualization

        /// <summary>
        /// Shows read status only when the last rendered message was sent by the current user;
        /// otherwise the label keeps its text. In a direct chat, the MessageAlreadyRead text goes
        /// into both the label and the tooltip added in Page_Load. In a group, a non-empty result
        /// shows a fixed label with the readers in the tooltip, and an empty result changes
        /// nothing.
        /// </summary>
        private void CheckVisualization()
        {
            if (FormaterUtils.FormatString(hiddenLastUser.StatelessValue) == remetente.Id.ToString())
            {
                if (nodeParent == 0.ToString())
                {
                    var v = ChatUpdateMessageUtils.MessageAlreadyRead(hiddenLastId.StatelessValue.ToString());

                    lblVisualizado.Text = v;
                    lblVisualizado.ToolTips[0].Html = v;
                }
                #region
                if (nodeParent == 1.ToString())
                {
                    string visualizadores = ChatUpdateMessageUtils.MessageAlreadyRead(hiddenLastId.StatelessValue.ToString());
                    if (visualizadores != "")
                    {
                        lblVisualizado.Text = "Visualizado por...";
                        lblVisualizado.ToolTips[0].Html = visualizadores;
                    }

                }
                #endregion
            }
        }
        #endregion

        #region Master
        /// <summary>
        /// Hides the base Master with the same page cast to WMGenericBase, so callers reach its
        /// members without casting.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
        #endregion

    }
}
