/*
 * Marks chat log rows as read and builds the read-receipt text shown for a message. MarkAsread
 * turns the first and last entries of a message list into an id range and finds the unread log
 * rows addressed to the reading user in that range. It stamps DataRecebimento on each with the
 * current time and decrements that user's chat notification, committing all updates together or
 * rolling back and rethrowing. MessageAlreadyRead reads those DataRecebimento stamps back for one
 * message and formats who saw it and when.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Chat;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using Veltatec.Data;
using PelnoDex.Domain;
using Veltatec.Data.Utils;
using PelnoDex.Web.Util.Notificacao;

namespace PelnoDex.Web.Util.Chat
{
    public class ChatUpdateMessageUtils
    {
        /// <summary>
        /// Here remetente is the reader: rows are matched on UsuarioDestinatario equal to remetente
        /// and, for direct chats, on UsuarioRemetente equal to destinatario. The list must be
        /// non-empty, since its first element is read unconditionally. The bounds assume ascending
        /// id order: for ids 10, 11 and 14 the range is 10 to 14, so unread rows for messages 12
        /// and 13 that match the other filters are marked too.
        /// </summary>
        public static void MarkAsread(List<ChatMensagemVO> markMessages, UsuarioVO remetente, UsuarioVO destinatario, String nodeParent)
        {
            ChatMensagemLogVO chatMensagemLogVO = new ChatMensagemLogVO();
            DetachedCriteria dCriteria = new DetachedCriteria();
            dCriteria.Conjunction = Restrictions.Conjunction();

            //Pegando o id da primeira mensagem não visualizada
            ChatMensagemVO messageIni = markMessages[0];
            //Pegando o id da ultima mensagem não visualizada
            ChatMensagemVO messageFin = markMessages[markMessages.Count() - 1];

            if (nodeParent == 0.ToString())
            {
                // Inserindo todas as mensagens lidas
                dCriteria.Conjunction.Add(
                   () => chatMensagemLogVO.ChatMensagem.Id >= messageIni.Id,
                   () => chatMensagemLogVO.ChatMensagem.Id <= messageFin.Id,
                   () => chatMensagemLogVO.UsuarioDestinatario.Id == remetente.Id,
                   () => chatMensagemLogVO.UsuarioRemetente.Id == destinatario.Id,
                   () => chatMensagemLogVO.DataRecebimento == null,
                   () => chatMensagemLogVO.ChatGrupo.Id == null);
            }
            else if (nodeParent == 1.ToString())
            {
                // Group mode takes the group from the first message, so messageIni.ChatGrupo must
                // be set, and it does not filter on the original sender.
                dCriteria.Conjunction.Add(
                   () => chatMensagemLogVO.ChatMensagem.Id >= messageIni.Id,
                   () => chatMensagemLogVO.ChatMensagem.Id <= messageFin.Id,
                   () => chatMensagemLogVO.UsuarioDestinatario.Id == remetente.Id,
                   () => chatMensagemLogVO.DataRecebimento == null,
                   () => chatMensagemLogVO.ChatGrupo.Id == messageIni.ChatGrupo.Id);
            }

            using (var dataSess = EntityManagerHelper.CreateEntityManager())
            {
                DetachedCriteria criterioBusca = dCriteria;

                var command = QueryCommand.Of(dataSess, new ChatMensagemLogVO())
                    .Where(criterioBusca);
                List<ChatMensagemLogVO> registrosChatMensageLog = command.ToList<ChatMensagemLogVO>().ToList();

                if (registrosChatMensageLog.Any())
                {
                    dataSess.BeginTransaction();
                    try
                    {
                        foreach (var registrosLog in registrosChatMensageLog)
                        {
                            registrosLog.DataRecebimento = DateTime.Now;
                            dataSess.Update(registrosLog);

                            //Inserindo a notificação de chat negrito no lato esquerdo do usuario
                            NotificacaoUtils.NotificacaoChatUsuarioDecrement(registrosLog.UsuarioDestinatario);
                        }

                        dataSess.CommitTransaction();
                    }
                    catch
                    {
                        dataSess.RollbackTransaction();
                        throw;
                    }
                }
            }
        }
        /// <summary>
        /// lastMessageId must parse as an int, or int.Parse throws. A single log row gives one
        /// sentence, or an empty string if that row is still unread. Zero or several rows give one
        /// line per read row, oldest read time first, each ending in a &lt;/br&gt; break. Unread
        /// rows are left out, so a message nobody has read yields an empty string.
        /// </summary>
        public static String MessageAlreadyRead(String lastMessageId)
        {
            ChatMensagemLogVO chatMensagemLogVO = new ChatMensagemLogVO();

            // Buscando as mensagens lidas com base na ultima mensagem enviada e buscando os usuarios no banco
            IList<ChatMensagemLogVO> allMensagensLog = EntityUtils.GetAll(chatMensagemLogVO,
                () => chatMensagemLogVO.ChatMensagem.Id == int.Parse(lastMessageId));

            String messageView = "";

            if (allMensagensLog.Count == 1)
            {
                return allMensagensLog[0].DataRecebimento == null ? messageView : 
                    "Visualizado por "+allMensagensLog[0].UsuarioDestinatario.Nome+" em "+allMensagensLog[0].DataRecebimento;
            }
            foreach (ChatMensagemLogVO mensageLogVO in allMensagensLog.OrderBy(x => x.DataRecebimento))
            {
                if (mensageLogVO.DataRecebimento != null)
                {
                    messageView += "Visualizado " + mensageLogVO.DataRecebimento +" por "+ mensageLogVO.UsuarioDestinatario.Nome +"</br>";
                }
            }
            return messageView;
        }
    }
}
