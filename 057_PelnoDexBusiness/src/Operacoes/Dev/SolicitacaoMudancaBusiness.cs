/*
 * Keeps the state history of change requests and notifies project users about changes to them.
 * SaveHistorico first saves an operation record, then a history row that links to it. The row
 * holds the previous state read from the request, the new state, the acting user, the current time
 * and an optional forecast. PreencherOperacao adds an operation to a history row saved without
 * one. Three notification methods format a message about a state change, an edit or a new priority
 * order. Each passes it to DesenvolvimentoBusiness.NotificarUsuarios, which sends it to the
 * project members who can reach the given menu and want notifications.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Dev;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Dev;
using System;

namespace PelnoDex.Business.Operacoes.Dev
{
    public static class SolicitacaoMudancaBusiness
    {
        public static void PreencherOperacao(EmpresaVO empresa, UsuarioVO usuario, SolicitacaoMudancaHistoricoVO solicitacaoHistorico)
        {
            // Rows that already have an operation are skipped, so calling this again on the same
            // row changes nothing.
            if (solicitacaoHistorico.Operacao == null)
            {
                OperacaoVO operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                // {0:0} prints the request id with no decimals, so id 7 gives "RALBETO 7".
                operacao.Descricao = String.Format("Histórico de Solicitação de Mudança - RALBETO {0:0}", solicitacaoHistorico.Solicitacao.Id);
                // The operation must be stored before the history row links to it.
                operacao.SaveSingleOperation();
                solicitacaoHistorico.Operacao = operacao;
                // Only the Operacao property is passed as the selector, so this save targets the
                // new link.
                solicitacaoHistorico.SaveSingleOperation(() => solicitacaoHistorico.Operacao);
            }
        }

        public static SolicitacaoMudancaHistoricoVO SaveHistorico(EmpresaVO empresa, SolicitacaoMudancaVO solicitacao, UsuarioVO usuario, SolicitacaoMudancaEstadoEnum estado, String observacao = null, DateTime? dataHoraPrevisao = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    // The operation and the history row are written inside this one transaction,
                    // so neither stays stored if the other fails.
                    em.BeginTransaction();
                    var historico = SaveHistorico(em, empresa, solicitacao, usuario, estado, observacao, dataHoraPrevisao);
                    em.CommitTransaction();
                    return historico;
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static SolicitacaoMudancaHistoricoVO SaveHistorico
            (
                IEntityManager em,
                EmpresaVO empresa,
                SolicitacaoMudancaVO solicitacao,
                UsuarioVO usuario,
                SolicitacaoMudancaEstadoEnum estado,
                String observacao = null,
                DateTime? dataHoraPrevisao = null
            )
        {
            OperacaoVO operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
            operacao.Descricao = String.Format("Histórico de Solicitação de Mudança - RALBETO {0:0}", solicitacao.Id);
            // Saved on the caller's manager ahead of the history row that refers to it.
            em.Save(operacao);

            SolicitacaoMudancaHistoricoVO historico = new SolicitacaoMudancaHistoricoVO();
            historico.Operacao = operacao;
            historico.Solicitacao = solicitacao;
            // Taken from the request as it is now. The caller must call this before assigning the
            // new state, or both state fields hold the same value.
            historico.EstadoAnterior = solicitacao.Estado;
            historico.EstadoNovo = estado;
            // The acting user is stored on the history row.
            historico.Usuario = usuario;
            historico.Data = DateTime.Now;
            historico.Hora = DateTime.Now.TimeOfDay;
            historico.DataHora = DateTime.Now;
            // A forecast of 09:15 on some day becomes DataPrevisao at midnight of that day plus
            // HoraPrevisao 09:15. When no forecast is given, both fields keep the defaults of the
            // new object.
            if (dataHoraPrevisao.HasValue)
            {
                historico.DataPrevisao = ConvertibleUtils.ToDateTime(dataHoraPrevisao).Date;
                historico.HoraPrevisao = ConvertibleUtils.ToDateTime(dataHoraPrevisao).TimeOfDay;
            }
            historico.Observacao = observacao;
            em.Save(historico);

            return historico;
        }

        public static void NotificarUsuariosPrioridade(Veltatec.Data.Framework.Manager.IEntityManager em, UsuarioVO usuario, ProjetoVO projeto, int menuId)
        {
            // The message names no request, because a priority change concerns the whole project
            // passed in. The time is formatted as dd/MM/yyyy HH:mm.
            var mensagem = String.Format("Prioridades das solicitações modificadas pelo usuário [{0}] às {1}",
                                            usuario.Nome, FormaterUtils.FormatDate(DateTime.Now, "dd/MM/yyyy HH:mm"));

            DesenvolvimentoBusiness.NotificarUsuarios(em, usuario, projeto, menuId, mensagem);
        }

        /// <summary>
        /// Opens its own manager and transaction, so a failed notification insert rolls back all
        /// logs written by this call.
        /// </summary>
        public static void NotificarUsuariosEstado(UsuarioVO usuario, SolicitacaoMudancaVO solicitacaoMudanca, int menuId)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    NotificarUsuariosEstado(em, usuario, solicitacaoMudanca, menuId);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
        public static void NotificarUsuariosEstado(Veltatec.Data.Framework.Manager.IEntityManager em, UsuarioVO usuario, SolicitacaoMudancaVO solicitacaoMudanca, int menuId)
        {
            // The recipients are chosen by this project together with menuId.
            var projeto = solicitacaoMudanca.Projeto;

            // Reads solicitacaoMudanca.Estado, so it reports whatever state the request holds when
            // called. Argument {3} is the state description, placed before the user and the time
            // in the text.
            var mensagem = string.Format("Estado da solicitação [{0}] modificado para {3} pelo usuário [{1}] às {2}",
                                            solicitacaoMudanca.Id, usuario.Nome, FormaterUtils.FormatDate(DateTime.Now, "dd/MM/yyyy HH:mm"),
                                            EnumUtils.Description(solicitacaoMudanca.Estado));

            DesenvolvimentoBusiness.NotificarUsuarios(em, usuario, projeto, menuId, mensagem);
        }


        public static void NotificarUsuariosAlteracao(Veltatec.Data.Framework.Manager.IEntityManager em, UsuarioVO usuario, SolicitacaoMudancaVO solicitacaoMudanca, int menuId)
        {
            var projeto = solicitacaoMudanca.Projeto;

            // Same as the state message but without the state. No overload opens its own manager,
            // so the caller's transaction covers the inserts.
            var mensagem = string.Format("Solicitação [{0}] modificada pelo usuário [{1}] às {2}",
                                            solicitacaoMudanca.Id, usuario.Nome, FormaterUtils.FormatDate(DateTime.Now, "dd/MM/yyyy HH:mm"));

            DesenvolvimentoBusiness.NotificarUsuarios(em, usuario, projeto, menuId, mensagem);
        }
    }
}
