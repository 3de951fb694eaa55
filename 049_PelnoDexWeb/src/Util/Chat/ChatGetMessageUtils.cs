using System;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Chat;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain;
using Veltatec.Data;
using Veltatec.Base.Utils;

namespace PelnoDex.Web.Util.Chat
{ 
    /// <summary>
    /// Query helpers for chat history; every query orders by descending message Id, so Id order
    /// stands in for send order and page 0 holds the newest messages.
    /// </summary>
    public class ChatGetMessageUtils
    {
        /// <summary>
        /// Returns one page of the conversation between the two users in either direction; skip and
        /// max page over the newest-first list, for example skip 20 and max 20 give messages 21 to
        /// 40 counting back from the latest.
        /// </summary>
        public static List<ChatMensagemVO> GetMessagesUsuarios(UsuarioVO remetente, UsuarioVO destinatario, int max, int skip)
        {

            try
            {  
                DetachedCriteria dCriteria = new DetachedCriteria();
                dCriteria.Disjunction = Restrictions.Disjunction();
                    ChatMensagemVO chatMensagemVO = new ChatMensagemVO();
                    // Two conjunctions are OR-ed so both directions of the conversation come back;
                    // dropping either one shows only half of it.
                    dCriteria.Disjunction.Add(
                       
                       Restrictions.Conjunction().Add(() => chatMensagemVO.UsuarioRemetente.Id == remetente.Id, () => chatMensagemVO.UsuarioDestinatario.Id == destinatario.Id),
                       Restrictions.Conjunction().Add(() => chatMensagemVO.UsuarioRemetente.Id == destinatario.Id, () => chatMensagemVO.UsuarioDestinatario.Id == remetente.Id)
                    );

                    List<ChatMensagemVO> messages;
                    using (var dataSess = EntityManagerHelper.CreateEntityManager())
                    {
                        //Listando mensagens em ordem de envio do servidor, com paginação
                        QueryCommand command = QueryCommand.Of(dataSess, chatMensagemVO)
                            .Where(dCriteria).Skip(skip).Max(max).OrderBy(new OrderByDesc(() => chatMensagemVO.Id));
                        messages = command.ToList<ChatMensagemVO>().ToList();
                        dataSess.CloseConnection();
                    }
                    return messages; 
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns one page of a group's messages, newest first, with the same skip and max meaning
        /// as the user conversation.
        /// </summary>
        public static List<ChatMensagemVO> GetMessagesGrupo(ChatGrupoVO grupo, int max, int skip)
        {
            try
            {
                DetachedCriteria dCriteria = new DetachedCriteria();
                dCriteria.Disjunction = Restrictions.Disjunction();
                ChatMensagemVO chatMensagemVO = new ChatMensagemVO();
                dCriteria.Disjunction.Add(

                   () => chatMensagemVO.ChatGrupo.Id == grupo.Id
                );

                List<ChatMensagemVO> messages;
                using (var dataSess = EntityManagerHelper.CreateEntityManager())
                {
                    //Listando mensagens em ordem de envio do servidor, com paginação
                    QueryCommand command = QueryCommand.Of(dataSess, chatMensagemVO)
                        .Where(dCriteria).Skip(skip).Max(max).OrderBy(new OrderByDesc(() => chatMensagemVO.Id));
                    messages = command.ToList<ChatMensagemVO>().ToList();
                    dataSess.CloseConnection();
                    dataSess.CloseConnection();
                }

                return messages;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Função para contar as novas mensagens não lidas
        /// </summary>
        public static int CountNewsMessages(UsuarioVO remetente, UsuarioVO destinatario, ChatGrupoVO grupo, String nodeParent, string hiddenCookieLastId)
        {
            try
            {
                // Counts messages with an Id above the last Id the client already shows, in the
                // user conversation or the group chosen by nodeParent.
                using (var dataSession = EntityManagerHelper.CreateEntityManager())
                {
                    ChatMensagemVO chatMensagemVO = new ChatMensagemVO();
                    DetachedCriteria dCriteria = new DetachedCriteria();
                    // nodeParent is compared as text: "0" means a user conversation and "1" means
                    // a group.
                    if (nodeParent == 0.ToString())//Conversar com usuario
                    {
                        //Se a mensagem for diferente de null ele faz a pesquisa de buscar novas mensagens se não e null ele carrega todas as mensagens
                        if (!StringUtils.IsEmpty(hiddenCookieLastId))
                        {
                            // Without a last Id, or with a nodeParent other than "0" or "1", no
                            // restriction is added and the count covers every chat message.
                            dCriteria.Disjunction = Restrictions.Disjunction();
                            dCriteria.Disjunction.Add(

                                Restrictions.Conjunction().Add(() => chatMensagemVO.UsuarioRemetente.Id == remetente.Id, () => chatMensagemVO.UsuarioDestinatario.Id == destinatario.Id, () => chatMensagemVO.Id > ConvertibleUtils.ToDouble(hiddenCookieLastId)),
                                Restrictions.Conjunction().Add(() => chatMensagemVO.UsuarioRemetente.Id == destinatario.Id, () => chatMensagemVO.UsuarioDestinatario.Id == remetente.Id, () => chatMensagemVO.Id > ConvertibleUtils.ToDouble(hiddenCookieLastId))
                            );
                        }
                    }
                    else if (nodeParent == 1.ToString()) //Conversar com Grupo
                    {
                        //Se a mensagem for diferente de null ele faz a pesquisa de buscar novas mensagens se não e null ele carrega todas as mensagens
                        if (!StringUtils.IsEmpty(hiddenCookieLastId))
                        {
                            dCriteria.Conjunction = Restrictions.Conjunction();
                            dCriteria.Conjunction.Add(

                                 () => chatMensagemVO.ChatGrupo.Id == grupo.Id, () => chatMensagemVO.Id > ConvertibleUtils.ToDouble(hiddenCookieLastId)
                            );
                        }
                    }

                    var command = QueryCommand.Of(dataSession, chatMensagemVO).Where(dCriteria);
                    // The transaction is opened only to run the count; nothing commits it before
                    // the session is disposed.
                    dataSession.BeginTransaction();
                    return dataSession.Count(command);
                }
            }
            catch
            {
                throw;
            }
        }
    }
 }
