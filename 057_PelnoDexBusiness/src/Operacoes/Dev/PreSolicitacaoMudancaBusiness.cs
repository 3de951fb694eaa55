/*
 * Records state changes of pre-change-requests and tells project users about them. SaveHistorico
 * saves an operation record, then a history row that links to it. The row stores the request's
 * current state as the previous one, the new state, the current time and an optional forecast.
 * PreencherOperacao adds an operation to a history row that lacks one. The notification methods
 * build a message and pass it to DesenvolvimentoBusiness.NotificarUsuarios, which picks the
 * recipients. Overloads without an entity manager open their own and wrap the work in a
 * transaction that rolls back and rethrows on failure.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Dev;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Dev;
using System;

namespace PelnoDex.Business.Operacoes.Dev
{
    public static class PreSolicitacaoMudancaBusiness
    {
        public static void PreencherOperacao(EmpresaVO empresa, UsuarioVO usuario, PreSolicitacaoMudancaHistoricoVO preSolicitacaoHistorico)
        {
            // Rows that already have an operation are left alone, so repeated calls create no
            // extra operations.
            if (preSolicitacaoHistorico.Operacao == null)
            {
                OperacaoVO operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                // {0:0} prints the id with no decimals, so id 42 gives "RALBETO 42".
                operacao.Descricao = String.Format("Histórico de Pré-Solicitação de Mudança - RALBETO {0:0}", preSolicitacaoHistorico.PreSolicitacao.Id);
                // The operation is saved before it is linked, so the history row points to a
                // stored record.
                operacao.SaveSingleOperation();
                preSolicitacaoHistorico.Operacao = operacao;
                // Only the Operacao property is passed as the selector for this save.
                preSolicitacaoHistorico.SaveSingleOperation(() => preSolicitacaoHistorico.Operacao);
            }
        }

        public static PreSolicitacaoMudancaHistoricoVO SaveHistorico(EmpresaVO empresa, PreSolicitacaoMudancaVO preSolicitacao, UsuarioVO usuario, PreSolicitacaoMudancaEstadoEnum estado, String observacao = null, DateTime? dataHoraPrevisao = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    var historico = SaveHistorico(em, empresa, preSolicitacao, usuario, estado, observacao, dataHoraPrevisao);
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

        public static PreSolicitacaoMudancaHistoricoVO SaveHistorico
            (
                IEntityManager em,
                EmpresaVO empresa, 
                PreSolicitacaoMudancaVO preSolicitacao, 
                UsuarioVO usuario, 
                PreSolicitacaoMudancaEstadoEnum estado,
                String observacao = null,
                DateTime? dataHoraPrevisao = null
            )
        {
            OperacaoVO operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
            operacao.Descricao = String.Format("Histórico de Solicitação de Mudança - RALBETO {0:0}", preSolicitacao.Id);
            // Saved through the same manager as the history row, so both are committed or rolled
            // back together.
            em.Save(operacao);

            PreSolicitacaoMudancaHistoricoVO historico = new PreSolicitacaoMudancaHistoricoVO();
            historico.Operacao = operacao;
            historico.PreSolicitacao = preSolicitacao;
            // Read before the caller changes preSolicitacao.Estado. If the request already holds
            // the new state, EstadoAnterior and EstadoNovo come out equal.
            historico.EstadoAnterior = preSolicitacao.Estado;
            historico.EstadoNovo = estado;
            historico.Data = DateTime.Now;
            historico.Hora = DateTime.Now.TimeOfDay;
            historico.DataHora = DateTime.Now;
            // The forecast is split in two. For example, 14:30 on some day gives DataPrevisao at
            // 00:00 that day and HoraPrevisao 14:30. With no forecast, both fields keep the
            // defaults of a new object.
            if (dataHoraPrevisao.HasValue)
            {
                historico.DataPrevisao = ConvertibleUtils.ToDateTime(dataHoraPrevisao).Date;
                historico.HoraPrevisao = ConvertibleUtils.ToDateTime(dataHoraPrevisao).TimeOfDay;
            }
            historico.Observacao = observacao;
            em.Save(historico);
            
            return historico;
        }


        public static void NotificarUsuariosEstado(UsuarioVO usuario, PreSolicitacaoMudancaVO preSolicitacaoMudanca, int menuId)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    NotificarUsuariosEstado(em, usuario, preSolicitacaoMudanca, menuId);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
        public static void NotificarUsuariosEstado(Veltatec.Data.Framework.Manager.IEntityManager em, UsuarioVO usuario, PreSolicitacaoMudancaVO preSolicitacaoMudanca, int menuId)
        {
            // Reads the request's current Estado, so call this after the new state is set.
            // Placeholder {3} holds the state description even though it is the last argument. The
            // time uses the 24-hour pattern dd/MM/yyyy HH:mm.
            var mensagem = string.Format("Estado da Pré-Solicitação [{0}] modificado para {3} pelo usuário [{1}] às {2}",
                                            preSolicitacaoMudanca.Id, usuario.Nome, FormaterUtils.FormatDate(DateTime.Now, "dd/MM/yyyy HH:mm"),
                                            EnumUtils.Description(preSolicitacaoMudanca.Estado));

            DesenvolvimentoBusiness.NotificarUsuarios(em, usuario, preSolicitacaoMudanca.Projeto, menuId, mensagem);
        }


        public static void NotificarUsuariosAlteracao(Veltatec.Data.Framework.Manager.IEntityManager em, UsuarioVO usuario, PreSolicitacaoMudancaVO preSolicitacaoMudanca, int menuId)
        {
            // Same pattern as the state message but without the state. Only this overload exists,
            // so the caller supplies the manager and the transaction.
            var mensagem = string.Format("Pré-Solicitação [{0}] modificada pelo usuário [{1}] às {2}",
                                            preSolicitacaoMudanca.Id, usuario.Nome, FormaterUtils.FormatDate(DateTime.Now, "dd/MM/yyyy HH:mm"));

            DesenvolvimentoBusiness.NotificarUsuarios(em, usuario, preSolicitacaoMudanca.Projeto, menuId, mensagem);
        }
    }
}
