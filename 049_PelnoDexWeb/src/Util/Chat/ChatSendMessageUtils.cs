/*
 * Records a chat message and the per-recipient log rows behind read tracking and unread
 * notifications, all in one transaction on a single session. SaveMessage uses the nodeParent
 * string as a mode switch: "0" sends a direct message to one user, and "1" sends to a chat group.
 * In direct mode one log row is written for the addressee. In group mode one log row is written
 * for each group member except the sender. Each recipient gets a notification increment through
 * the same session before the commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Chat;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data;
using PelnoDex.Domain;
using PelnoDex.Web.Util.Notificacao;

namespace PelnoDex.Web.Util.Chat
{
    public class ChatSendMessageUtils
    {
        public static ChatMensagemVO SaveMessage(String mensagem, UsuarioVO remetente, UsuarioVO destinatario, ChatGrupoVO grupo, String nodeParent)
        {
            using (var dataSess = EntityManagerHelper.CreateEntityManager())
            {
               
                // The message, its log rows and the notification updates are all written before
                // the CommitTransaction call below, so they are committed together.
                dataSess.BeginTransaction();

                ChatMensagemVO messageEnvio = new ChatMensagemVO()
                {
                    UsuarioRemetente = remetente,
                    Mensagem = mensagem,
                    DataEnvio = DateTime.Now,
                    HoraEnvio = DateTime.Now.TimeOfDay
                };
                // For any nodeParent other than "0" or "1", neither destination is set. The
                // message is still saved, but no log rows or notifications are created.
                if (nodeParent == 0.ToString())
                {
                    messageEnvio.UsuarioDestinatario = destinatario;
                    messageEnvio.ChatGrupo = null;
                }
                else if (nodeParent == 1.ToString())
                {
                    messageEnvio.UsuarioDestinatario = null;
                    messageEnvio.ChatGrupo = grupo;
                }
                dataSess.Save(messageEnvio);


                    if (nodeParent == 0.ToString())
                    {
                        //Registrando na tabela de mensagem antes de salvar a mensagem no banco e liberar no chat
                        ChatMensagemLogVO messageLogEnvio = new ChatMensagemLogVO()
                        {
                            ChatMensagem = messageEnvio,
                            UsuarioDestinatario = messageEnvio.UsuarioDestinatario,
                            UsuarioRemetente = messageEnvio.UsuarioRemetente
                        };
                        dataSess.Save(messageLogEnvio);

                        //Inserindo a notificação de chat negrito no lato esquerdo do usuario
                        NotificacaoUtils.NotificacaoChatUsuarioIncrement(dataSess, messageEnvio.UsuarioDestinatario);
                    }

                    if (nodeParent == 1.ToString())
                    {
                        ChatGrupoUsuarioVO grupoUsuario = new ChatGrupoUsuarioVO();
                        // Loads every membership row of the group. The filter below drops the
                        // sender, so they get no log row or notification for their own message.
                        IList<ChatGrupoUsuarioVO> users = dataSess.GetAllList(grupoUsuario, DetachedCriteria.New(() => grupoUsuario.ChatGrupo.Id == grupo.Id));
                        foreach (ChatGrupoUsuarioVO usuarioGrupo in users.Where(usuarioGrupo => usuarioGrupo.Usuario.Id != remetente.Id))
                        {
                            // The shared message object's UsuarioDestinatario is overwritten on
                            // each pass, so each log row copies the current member. After the
                            // loop, the returned message holds the last member processed.
                            messageEnvio.UsuarioDestinatario = usuarioGrupo.Usuario;

                            //Registrando na tabela de mensagem antes de salvar a mensagem no banco para colocar no
                            ChatMensagemLogVO messageLogEnvio = new ChatMensagemLogVO()
                            {
                                ChatMensagem = messageEnvio,
                                UsuarioDestinatario = messageEnvio.UsuarioDestinatario,
                                UsuarioRemetente = messageEnvio.UsuarioRemetente,
                                ChatGrupo = messageEnvio.ChatGrupo
                            };
                            dataSess.Save(messageLogEnvio);

                            //Inserindo a notificação de chat negrito no lato esquerdo do usuario
                            NotificacaoUtils.NotificacaoChatUsuarioIncrement(dataSess, messageEnvio.UsuarioDestinatario);
                        }

                    }
                    dataSess.CommitTransaction();
                    return messageEnvio;
            }
        }
    }
}
