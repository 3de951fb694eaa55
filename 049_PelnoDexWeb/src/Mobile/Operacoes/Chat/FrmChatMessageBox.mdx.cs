/*
 * Runs the mobile chat screen where the logged-in user talks with one other user or with a group.
 * Page_Load reads the chat type and target id from the query string, loads the sender, the
 * recipient or group, and group membership, then wires the buttons and a polling task. Three
 * hidden fields on sendPanel hold the paging state between direct events: the id of the newest
 * message shown, who sent it, and how many messages are loaded. chatInit rebuilds the newest ten
 * messages, RefreshMessages reloads when new ones exist, and InsertOlds prepends older pages.
 * ShowMessages renders the messages and advances that state, and CheckVisualization reads it to
 * show read status.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Domain;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Chat;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Enuns;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Validation;
using PelnoDex.Web.Util.Chat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using ExtNet=Ext.Net;
using System.Text.RegularExpressions;
using PelnoDex.Web.Mobile.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Mobile.Operacoes.Chat
{
    public class FrmChatMessageBox : WPGenerica
    {
        /// <summary>
        /// Chat type taken from the part of the query value before "@"; it is compared with the
        /// integer values of ChatEnum.Usuario and ChatEnum.Grupo to choose between a user chat and
        /// a group chat.
        /// </summary>
        private String nodeParent;

        /// <summary>
        /// Placeholder instances that Page_Load replaces with loaded entities; the one not matching
        /// nodeParent keeps its empty default and is still passed to the helper calls.
        /// </summary>
        private UsuarioVO destinatario = new UsuarioVO();
        private UsuarioVO remetente = new UsuarioVO();
        private ChatGrupoVO grupo = new ChatGrupoVO();

        private PHidden hiddenLastId;
        private PHidden hiddenLastUser;
        private PHidden hiddenSkip;

        /// <summary>
        /// Stays true for user chats; for group chats Page_Load sets it from membership, and it
        /// gates sending and message loading.
        /// </summary>
        private bool authorizedUser = true;

        #region ComponentsInstanceMembers
        /// <summary>
        /// Read only by BtnAvatarClick_Event, which saves it as it stands.
        /// </summary>
        private UsuarioVO usuarioLogado = new UsuarioVO();
        protected ExtNet.Viewport viewPortMessage;

        protected ExtNet.Store imageStore;
        protected PPanel messagesPanel;
        protected PPanel sendPanel;
        protected PTextBox txaMensagem;
        protected PButton btnRefresh;
        protected PButton btnSend;
        protected PButton btnIsertTop;
        protected PLabel lblVisualizado;
        protected ExtNet.TaskManager MainTaskManagerBox;
        #endregion
        #region Evento da Página

        protected override void Page_Load(object sender, EventArgs e)
        {

            base.Page_Load(sender, e);
            
            // The value is expected as "type@id", for example "X@42" gives nodeParent "X" and
            // destinoId 42; without an "@" the index [1] throws, and a missing parameter makes
            // Regex.Split throw.
            String[] stringSplit = Regex.Split(Request.QueryString["destinatarioId"], "@");
            nodeParent = stringSplit[0];
            Double destinoId = ConvertibleUtils.ToDouble(stringSplit[1]);
            //instancia os usuários (remetente e destinatário)

            if (nodeParent == ((int)ChatEnum.Usuario).ToString())
            {
                destinatario = EntityUtils.GetEntityByCriteria(destinatario, () => destinatario.Id == destinoId);
            }
            if (nodeParent == ((int)ChatEnum.Grupo).ToString())
            {
                grupo = EntityUtils.GetEntityByCriteria<ChatGrupoVO>(grupo, () => grupo.Id == destinoId);

                ChatGrupoUsuarioVO grupoUsuario = new ChatGrupoUsuarioVO();
                // True only when a ChatGrupoUsuarioVO row links this group to the logged-in user.
                authorizedUser = EntityUtils.GetEntityByCriteria(grupoUsuario, () => grupoUsuario.ChatGrupo.Id == destinoId, () => grupoUsuario.Usuario.Id == PageUtils.GetUsuarioLogado(Page).Id) != null;
            }

            try
            {
                // If loading the sender throws, Page_Load returns here, so no handlers, polling
                // task or hidden fields are set up for this request.
                remetente = EntityUtils.GetEntityByCriteria(remetente, () => remetente.Id == PageUtils.GetUsuarioLogado(Page).Id); ;

            }
            catch
            {
                return;
            }

            btnSend.DirectEvents.Click.Event += new ExtNet.ComponentDirectEvent.DirectEventHandler(SendMessage);

            btnRefresh.DirectEvents.Click.Event += new ExtNet.ComponentDirectEvent.DirectEventHandler(RefreshMessages);

            btnIsertTop.DirectEvents.Click.Event += new ExtNet.ComponentDirectEvent.DirectEventHandler(InsertOlds);

            //tarefa executando a atualização do chat a cada 2000ms
            ExtNet.Task atualizaChat = new ExtNet.Task
            {
                Interval = 2000,
                AutoRun = true
            };

            // The timer tick uses the same handler as the refresh button, so polling and manual
            // refresh behave identically.
            atualizaChat.DirectEvents.Update.Event += new ExtNet.ComponentDirectEvent.DirectEventHandler(RefreshMessages);

            MainTaskManagerBox.Tasks.Add(atualizaChat);

            // The hidden fields are created on every load, postbacks included, before the
            // IsPostBack check, so each direct event finds controls with these IDs and can read
            // their StatelessValue.
            hiddenLastUser = new PHidden()
            {
                ID = "hiddenLastUser"
            };
            hiddenLastId = new PHidden()
            {
                ID = "hiddenLastId"
            };
            hiddenSkip = new PHidden()
            {
                ID = "hiddenSkip"
            };

            sendPanel.Items.Add(hiddenLastUser);
            sendPanel.Items.Add(hiddenLastId);
            sendPanel.Items.Add(hiddenSkip);

            // Non-members of a group lose the input and send button; chatInit and InsertOlds also
            // load nothing for them.
            txaMensagem.Visible = this.authorizedUser;
            btnSend.Visible = this.authorizedUser;
            messagesPanel.BodyCssClass = "classMessage";

            // CheckVisualization writes into ToolTips[0], so this must be the first tooltip on
            // lblVisualizado; DismissDelay 0 keeps it open.
            ExtNet.ToolTip toolTipVis = new ExtNet.ToolTip()
            {
                ID = "toolTipVis" + ((int)ChatEnum.MessageVisualized).ToString(),
                DismissDelay = 0
            };
            lblVisualizado.ToolTips.Add(toolTipVis);

            // Only the first render loads messages and registers the client scripts for sending on
            // Enter and for the scroll that triggers btnIsertTop.
            if (!IsPostBack)
            {
                chatInit();

                ControlUtils.Call(ChatConsts.TextAreaEnterControl(txaMensagem, btnSend));

                ControlUtils.Call(ExtHelper.ScrollMessages("classMessage", btnIsertTop));
            }

            // Focus clears the placeholder text and blur puts it back when the field is empty.
            this.txaMensagem.Listeners.Focus.Handler = "if(this.getValue() === 'Digite aqui sua mensagem'){this.setValue('');}";

            this.txaMensagem.Listeners.Blur.Handler = "if(this.getValue() === ''){this.setValue('Digite aqui sua mensagem');}";

            this.btnSend.Listeners.Click.Handler = "$('body').css('border','#000');";
        }
        #endregion

        /// <summary>
        /// Saves usuarioLogado in its own transaction; any failure rolls back and rethrows the
        /// original exception.
        /// </summary>
        private void BtnAvatarClick_Event(object sender, ExtNet.DirectEventArgs e)
        {
            using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    manager.BeginTransaction();

                    manager.Update(this.usuarioLogado);

                    manager.CommitTransaction();
                }
                catch
                {
                    manager.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Resets the hidden state to "0" and clears the panel, then reloads the ten newest
        /// messages (offset 0). After ShowMessages, hiddenLastId holds the highest id and
        /// hiddenSkip the count, for example "10". hiddenLastUser is not reset here.
        /// </summary>
        private void chatInit()
        {
            try
            {
                hiddenLastId.StatelessValue = "0";

                hiddenSkip.StatelessValue = "0";

                messagesPanel.RemoveAll();

                List<ChatMensagemVO> messages = new List<ChatMensagemVO>();

                //mensagens enviadas pelo remetente
                if (nodeParent == ((int)ChatEnum.Usuario).ToString())
                {
                    messages = ChatGetMessageUtils.GetMessagesUsuarios(remetente, destinatario, 10,0);
                }
                if (nodeParent == ((int)ChatEnum.Grupo).ToString() && authorizedUser)
                {
                    messages = ChatGetMessageUtils.GetMessagesGrupo(grupo, 10, 0);
                }
                if(messages.Count > 0)
                {
                    // Ascending by id so that appending to the bottom places the oldest at the top
                    // and the newest last.
                    messages.Sort((x, y) => x.Id.ToDouble().CompareTo(y.Id.ToDouble()));

                    ShowMessages(messages, ChatEnum.Bottom);

                    ChatUpdateMessageUtils.MarkAsread(messages, remetente, this.destinatario, this.nodeParent);
                }

                // Scrolls to the bottom whether or not messages were found.
                ControlUtils.Call(ExtHelper.ScrollToBotton("classMessage"));
                
                CheckVisualization();
            }
            catch
            {
                throw;
            }
        }

        private void SendMessage(object sender, EventArgs e)
        {
            if (authorizedUser)
            {
                // Polling is stopped while sending, and every exit path below restarts it.
                MainTaskManagerBox.StopAll();

                if (txaMensagem.Text == "")
                {
                    ValidationNotification noti = new ValidationNotification
                    {
                        Message = "A Mensagem não pode ser vazia.",
                        ShowMassage = true
                    };

                    ControlUtils.ShowNotificationError(noti);

                    txaMensagem.Focus();

                    MainTaskManagerBox.StartAll();

                    return;
                }

                try
                {
                    // Line breaks are stored as "&#13;"; ShowMessages encodes it to "&amp;#13;"
                    // and turns that into "<br />", so "a\nb" displays as two lines while other
                    // markup stays escaped.
                    String msg = txaMensagem.Text.Replace("\n", "&#13;");

                    List<ChatMensagemVO> send = new List<ChatMensagemVO>
                    {
                        ChatSendMessageUtils.SaveMessage(msg, remetente, this.destinatario, this.grupo, this.nodeParent)
                    };

                    hiddenLastId.StatelessValue = send[0].Id.ToString();

                    // chatInit resets the hidden fields and reloads the newest ten messages, which
                    // include the one just saved.
                    chatInit();

                    txaMensagem.Clear();

                    txaMensagem.Focus();

                    // Clears the read status that chatInit's CheckVisualization set, so the label
                    // stays empty until the next poll.
                    lblVisualizado.Text = "";

                    MainTaskManagerBox.StartAll();
                }
                catch (Exception ex)
                {
                    //mensagem maior q campo destino
                    if (ex.Message.IndexOf("String or binary data would be truncated",StringComparison.Ordinal) >= 0 ||
                        ex.Message.IndexOf("Operation failed. The index entry of length",StringComparison.Ordinal) >= 0 )
                    {
                        ValidationNotification noti = new ValidationNotification
                        {
                            Message = "A Mensagem ultrapassou o limite de caracteres.",
                            ShowMassage = true
                        };

                        ControlUtils.ShowNotificationError(noti);

                        txaMensagem.Focus();

                        MainTaskManagerBox.StartAll();
                    }
                    else
                    {
                        ControlUtils.ShowNotificationError(new ValidationNotification
                        {
                            Message = "Não foi possível enviar a mensagem.",
                            ShowMassage = true
                        });

                        MainTaskManagerBox.StartAll();
                    }
                }
            }
        }

        private void RefreshMessages(object sender, EventArgs e)
        {
            // Counts messages newer than the id in hiddenLastId; any positive count triggers a
            // full reload, which also drops older pages added by InsertOlds and resets hiddenSkip.
            int quantNew = ChatGetMessageUtils.CountNewsMessages(remetente, destinatario, grupo, nodeParent, hiddenLastId.StatelessValue.ToString());

            if (quantNew > 0)
            {
                chatInit();
            }
            
            // Runs on every tick, even with no new messages, so read status updates after the
            // other side opens the chat.
            CheckVisualization();
        }
        
        /// <summary>
        /// Pages backwards using hiddenSkip as the offset: after chatInit it is 10, so ten more are
        /// fetched skipping ten, and ShowMessages raises it to 20.
        /// </summary>
        private void InsertOlds(object sender, EventArgs e)
        {
            List<ChatMensagemVO> olds = new List<ChatMensagemVO>();

            //mensagens enviadas pelo remetente
            if (nodeParent == ((int)ChatEnum.Usuario).ToString())
            {
                olds = ChatGetMessageUtils.GetMessagesUsuarios(remetente, destinatario, 10, hiddenSkip.StatelessValue.ToInteger());
            }
            if (nodeParent == ((int)ChatEnum.Grupo).ToString() && authorizedUser)
            {
                olds = ChatGetMessageUtils.GetMessagesGrupo(grupo, 10, hiddenSkip.StatelessValue.ToInteger());
            }

            if (olds.Count > 0)
            {
                // Each item is inserted at index 0 in list order, so the last item ends up at the
                // top; the sort that follows only orders the list passed to MarkAsread.
                ShowMessages(olds, ChatEnum.Top);

                olds.Sort((x, y) => x.Id.ToDouble().CompareTo(y.Id.ToDouble()));

                ChatUpdateMessageUtils.MarkAsread(olds, this.remetente, this.destinatario, this.nodeParent);
            }
        }

        private void ShowMessages(List<ChatMensagemVO> showMessages, ChatEnum place)
        {
            foreach (ChatMensagemVO item in showMessages)
            {
                String flagLogIsMineEntry = "css-class-chat-log-timestamp";
                // Own messages are detected by matching the sender's name, not the id, with
                // remetente.Nome.
                String classMessage = item.UsuarioRemetente.Nome;
                String classImage = ChatConsts.AVATAR_IMG_DICT_MOBILE[item.UsuarioRemetente.Avatar];

                if (classMessage == (remetente.Nome))
                {
                    classMessage = " css-class-chat-log-entry-mine";
                    flagLogIsMineEntry = "css-class-chat-log-timestamp-mine";
                    classImage = ChatConsts.AVATAR_IMG_DICT_MOBILE[item.UsuarioRemetente.Avatar];
                }
                else
                {
                    classMessage = "";
                    // A message from someone else clears the read-status label.
                    lblVisualizado.Text = "";
                }

                String nameMembersGroup = "";

                if (nodeParent == ((int)ChatEnum.Grupo).ToString())
                {
                    // Only group chats show the sender's name, HTML-encoded.
                    nameMembersGroup = HttpUtility.HtmlEncode(item.UsuarioRemetente.Nome);
                }
                
                item.Mensagem = HttpUtility.HtmlEncode(item.Mensagem).Replace("&amp;#13;","<br />");

                String itemMessage = ChatConsts.GetMessageBody(item.Mensagem, item.DataEnvio.ToShortDateString(), item.HoraEnvio.ToString(), classMessage, flagLogIsMineEntry, classImage, nameMembersGroup);

                // ItemID holds the message id, so each rendered panel maps to one message.
                PPanel panelItem = new PPanel
                {
                    ItemID = item.Id.ToString(),
                    Html = itemMessage
                };

                if (place == ChatEnum.Bottom)
                {
                    panelItem.AddTo(messagesPanel);
                }
                else
                {
                    panelItem.InsertTo(0, messagesPanel);
                }
            }

            int lastIndex = showMessages.Count - 1;

            if (lastIndex >= 0)
            {
                // Only a message whose id is not lower than the current one moves hiddenLastId and
                // hiddenLastUser; older pages from InsertOlds have lower ids and leave them
                // unchanged.
                if (showMessages[lastIndex].Id >= hiddenLastId.StatelessValue.ToDouble())
                {
                    hiddenLastId.StatelessValue = showMessages[lastIndex].Id.ToString();
                    hiddenLastUser.StatelessValue = showMessages[lastIndex].UsuarioRemetente.Id.ToString();
                }

                // hiddenSkip grows by the number shown, so the next InsertOlds continues past
                // everything already loaded.
                hiddenSkip.StatelessValue = (hiddenSkip.StatelessValue.ToInteger() + showMessages.Count()).ToString();
            }
        }

        private void CheckVisualization()
        {
            // Read status is shown only when the newest displayed message was sent by the
            // logged-in user.
            if (hiddenLastUser.StatelessValue.ToString() == remetente.Id.ToString())
            {
                if (nodeParent == ((int)ChatEnum.Usuario).ToString())
                {
                    String visualized = ChatUpdateMessageUtils.MessageAlreadyRead(hiddenLastId.StatelessValue.ToString());

                    lblVisualizado.Text = visualized;

                    // In a user chat the label and its tooltip both show the returned text.
                    lblVisualizado.ToolTips[0].Html = visualized;
                }

                if (nodeParent == ((int)ChatEnum.Grupo).ToString())
                {
                    String membersVisualized = ChatUpdateMessageUtils.MessageAlreadyRead(hiddenLastId.StatelessValue.ToString());
                    // In a group chat the label gets a fixed caption and the tooltip lists the
                    // returned members; when the result is empty the label is left unchanged.
                    if (membersVisualized != "")
                    {
                        lblVisualizado.Text = "Visualizado por...";
                        lblVisualizado.ToolTips[0].Html = membersVisualized;
                    }
                }
            }
        }
        /// <summary>
        /// Typed access to the master page; the cast throws if the page uses a master of another
        /// type.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
    }
}
