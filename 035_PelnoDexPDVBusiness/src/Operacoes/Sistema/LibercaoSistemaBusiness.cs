/*
 * Stores and reads the system block state held in SistemaLiberacaoVO rows. The writer without a
 * manager wraps the overload that takes one in a transaction. That overload reads the latest state
 * through GetSistemaLiberacao, which opens its own manager, and saves only when something changed.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.Sistema;
using System;
using System.Linq;

namespace PelnoDex.PDV.Business.Operacoes.Sistema
{
    public static class LibercaoSistemaBusiness
    {
        public static void GravarSistemaLiberacao(bool isBloqueado, string mensagem, string contrato, string usuario)
        {

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);

                    GravarSistemaLiberacao(em, isBloqueado, mensagem, contrato, usuario);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                }
            }
        }

        public static void GravarSistemaLiberacao(IEntityManager em, bool isBloqueado, string mensagem, string contrato, string usuario)
        {
            var sistemaLiberacao = GetSistemaLiberacao();

            // Only the blocked flag, message and contract are compared, so a call that differs
            // only in usuario saves nothing.
            if (sistemaLiberacao.IsLoaded && sistemaLiberacao.IsBloqueado == isBloqueado && sistemaLiberacao.Mensagem == mensagem && sistemaLiberacao.Contrato == contrato)
                return;

            sistemaLiberacao.IsBloqueado = isBloqueado;
            sistemaLiberacao.Mensagem = mensagem;
            // DataHora takes the local machine time and is set again on every save.
            sistemaLiberacao.DataHora = DateTime.Now;
            sistemaLiberacao.Contrato = contrato;
            sistemaLiberacao.Usuario = usuario;
            em.Save(sistemaLiberacao);
        }

        public static SistemaLiberacaoVO GetSistemaLiberacao()
        {
            var liberacao = new SistemaLiberacaoVO();
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                // Orders by Id descending and takes one row, so the most recently saved state
                // wins.
                liberacao = QueryCommand.Of(em, liberacao)
                                        .Select(() => liberacao.IsBloqueado,
                                                () => liberacao.Mensagem,
                                                () => liberacao.Contrato)
                                        .OrderBy(OrderByDesc.New(() => liberacao.Id))
                                        .Max(1)
                                        .ToArray<SistemaLiberacaoVO>()
                                        .FirstOrDefault();
            }

            // A null here means no row exists at all, which counts as blocked with a default
            // invalid-license message.
            liberacao = liberacao ?? new SistemaLiberacaoVO() { IsBloqueado = true, Mensagem = "Sistema com licença de uso inválida." };

            // Blocked messages get a local-information label and a line break in front, both on
            // the default and on stored ones.
            if (liberacao.IsBloqueado)
            {
                liberacao.Mensagem = "Informação Local:" + Veltatec.Base.Utils.StringUtils.NewLine(1) + liberacao.Mensagem;
            }

            return liberacao;
        }
    }
}
