/*
 * Writes diagnostic and user-action log rows to the PdvEntity database, and reads or deletes them
 * by type. Each public writer opens its own entity manager and begins a ReadUncommitted
 * transaction. It builds a SistemaLogVO through GerarLog or a SistemaLogUsuarioVO through
 * GerarLogUsuario, then saves and commits. Any exception inside is caught and rolled back but not
 * rethrown, so a failed log write does not reach the caller. The EnvioDadosMotivoFalha type is
 * kept as a single current entry: its writer deletes older ones in the same transaction, and
 * GetLogEnvioDadosMotivoFalha reads one back.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Operacao.Sistema;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace PelnoDex.PDV.Business.Operacoes.Sistema
{
    public static class LogBusiness
    {
        #region GerarLog

        /// <summary>
        /// Lets the frame-walking writers hand over their StringBuilder directly; it is flattened
        /// to a string and passed to the string overload.
        /// </summary>
        private static SistemaLogVO GerarLog(StringBuilder stackTrace, string mensagem, Type tipoExcecao, string usuario, SistemaLogTipoEnum tipoLog)
        {
            return GerarLog(stackTrace.ToString(), mensagem, tipoExcecao, usuario, tipoLog);
        }
        /// <summary>
        /// Stamps the row with local DateTime.Now and trims only leading whitespace from the
        /// message and stack text, so a message that starts with a newline is stored without it.
        /// TipoExcecao keeps only the short type name, for example InvalidOperationException
        /// without its namespace, and stays null when no type is given.
        /// </summary>
        private static SistemaLogVO GerarLog(string stackTrace, string mensagem, Type tipoExcecao, string usuario, SistemaLogTipoEnum tipoLog)
        {
            return new SistemaLogVO()
            {
                DataHora = DateTime.Now,
                Mensagem = mensagem?.TrimStart(),
                StackTrace = stackTrace?.TrimStart(),
                TipoExcecao = tipoExcecao?.Name,
                Usuario = usuario,
                TipoLog = tipoLog,
            };
        }
        /// <summary>
        /// User-action counterpart of GerarLog, with no stack trace or exception type; the caller's
        /// tipoLog says which kind of user the Usuario text refers to.
        /// </summary>
        private static SistemaLogUsuarioVO GerarLogUsuario(string mensagem, string usuario, SistemaLogUsuarioTipoEnum tipoLog)
        {
            return new SistemaLogUsuarioVO()
            {
                DataHora = DateTime.Now,
                Mensagem = mensagem?.TrimStart(),
                Usuario = usuario,
                TipoLog = tipoLog,
            };
        }

        #endregion

        /// <summary>
        /// Unwraps one level of AggregateException so the logged type, message and frames belong to
        /// its InnerException rather than the wrapper; any other exception is returned as is.
        /// </summary>
        private static Exception GetException(Exception ex)
        {
            return ex as AggregateException != null ? ((AggregateException)ex).InnerException : ex;
        }

        #region GravarLog

        public static void GravarLog(Exception ex, string mensagem, string usuario, SistemaLogTipoEnum tipoLog)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction(IsolationLevel.ReadUncommitted);

                    Exception exception = GetException(ex);

                    // Builds frames from the exception object; GetFrames can return null, which
                    // the next check guards against, leaving texto empty.
                    var stackTrace = new StackTrace(exception);
                    StringBuilder texto = new StringBuilder();
                    if (stackTrace.GetFrames() != null && stackTrace.GetFrames().Length != 0)
                    {
                        foreach (var item in stackTrace.GetFrames())
                        {
                            // Records one line per frame holding only the method signature from
                            // GetMethod, with no file or line information.
                            texto.AppendLine(item.GetMethod().ToString());
                        }
                    }
                    // Puts the caller's message and the exception message on separate lines:
                    // "Falha ao salvar" and "Timeout" become "Falha ao salvar", a newline, then
                    // "Timeout". A null mensagem joins as an empty string, giving a leading
                    // newline that GerarLog's TrimStart removes.
                    var mensagemFull = string.Join(System.Environment.NewLine, mensagem, exception.Message);

                    var log = GerarLog(texto, mensagemFull, exception.GetType(), usuario, tipoLog);

                    em.Save(log);
                    em.CommitTransaction();
                }
                catch
                {
                    // The failure is swallowed after rollback, so the caller never receives an
                    // error from logging.
                    em.RollbackTransaction();
                }
            }
        }
        /// <summary>
        /// Variant for callers that name the failing method themselves: the metodo text is stored
        /// in the StackTrace field instead of walking frames.
        /// </summary>
        public static void GravarLog(Exception ex, string metodo, string mensagem, string usuario, SistemaLogTipoEnum tipoLog)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction(IsolationLevel.ReadUncommitted);

                    Exception exception = GetException(ex);
                    var mensagemFull = string.Join(System.Environment.NewLine, mensagem, exception.Message);

                    var log = GerarLog(metodo, mensagemFull, exception.GetType(), usuario, tipoLog);

                    em.Save(log);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                }
            }
        }
        /// <summary>
        /// Logs a message without any exception, so TipoExcecao stays null and metodo again fills
        /// the StackTrace field.
        /// </summary>
        public static void GravarLog(string metodo, string mensagem, string usuario, SistemaLogTipoEnum tipoLog)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction(IsolationLevel.ReadUncommitted);

                    var log = GerarLog(metodo, mensagem, null, usuario, tipoLog);

                    em.Save(log);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                }
            }
        }
        public static void GravarLogOperador(string mensagem, string usuario)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction(IsolationLevel.ReadUncommitted);

                    // Removes Environment.NewLine sequences so the user entry is a single line; a
                    // lone newline character that differs from Environment.NewLine stays. A null
                    // mensagem throws here, inside the try, so nothing is saved and the caller
                    // sees no error.
                    mensagem = mensagem.Replace(System.Environment.NewLine, string.Empty);
                    var log = GerarLogUsuario(mensagem, usuario, SistemaLogUsuarioTipoEnum.Operador);

                    em.Save(log);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                }
            }
        }
        public static void GravarLogVendedor(string mensagem, VendedorVO vendedor)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction(IsolationLevel.ReadUncommitted);

                    mensagem = mensagem.Replace(System.Environment.NewLine, string.Empty);
                    // A null vendedor gives a null Usuario instead of an exception.
                    var log = GerarLogUsuario(mensagem, vendedor?.DefaultText, SistemaLogUsuarioTipoEnum.Vendedor);

                    em.Save(log);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                }
            }
        }
        public static void GravarLogSupervisor(string mensagem, SupervisorVO supervisor)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction(IsolationLevel.ReadUncommitted);

                    mensagem = mensagem.Replace(System.Environment.NewLine, string.Empty);
                    var log = GerarLogUsuario(mensagem, supervisor?.DefaultText, SistemaLogUsuarioTipoEnum.Supervisor);

                    em.Save(log);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                }
            }
        }
        public static void GravarLogSuperUsuario(string mensagem, string usuario)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction(IsolationLevel.ReadUncommitted);

                    mensagem = mensagem.Replace(System.Environment.NewLine, string.Empty);
                    var log = GerarLogUsuario(mensagem, usuario, SistemaLogUsuarioTipoEnum.SuperUsuario);

                    em.Save(log);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                }
            }
        }
        public static void GravarLogCliente(string mensagem, ClienteVW cliente)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction(IsolationLevel.ReadUncommitted);

                    mensagem = mensagem.Replace(System.Environment.NewLine, string.Empty);
                    // Unlike the seller and supervisor writers, cliente is dereferenced directly,
                    // so a null cliente lands in the catch and nothing is logged.
                    var log = GerarLogUsuario(mensagem, cliente.DefaultText, SistemaLogUsuarioTipoEnum.Cliente);

                    em.Save(log);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                }
            }
        }
        public static void GravarLogEnvioDadosMotivoFalha(Exception ex, string usuario)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction(IsolationLevel.ReadUncommitted);

                    // Deletes every earlier EnvioDadosMotivoFalha row in this same transaction
                    // before saving the new one. After commit only the latest entry of this type
                    // remains, and if the save fails the rollback restores the older rows as well.
                    ApagarLogs(em, SistemaLogTipoEnum.EnvioDadosMotivoFalha);

                    Exception exception = GetException(ex);

                    var stackTrace = new StackTrace(exception);
                    StringBuilder texto = new StringBuilder();
                    if (stackTrace.GetFrames() != null && stackTrace.GetFrames().Length != 0)
                    {
                        foreach (var item in stackTrace.GetFrames())
                        {
                            texto.AppendLine(item.GetMethod().ToString());
                        }
                    }

                    // Stores the exception message alone; this writer takes no caller message to
                    // join in.
                    var log = GerarLog(texto, exception.Message, exception.GetType(), usuario, SistemaLogTipoEnum.EnvioDadosMotivoFalha);

                    em.Save(log);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                }

            }
        }

        #endregion

        #region GetLog e ApagarLog

        /// <summary>
        /// Requests only the Mensagem column of an EnvioDadosMotivoFalha row, with range arguments
        /// 0 and 1, and returns null when no such row exists.
        /// </summary>
        public static SistemaLogVO GetLogEnvioDadosMotivoFalha()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                SistemaLogVO log = new SistemaLogVO();

                var logs = em.Query(log,
                    ExpressionList.New(() => log.Mensagem),
                    DetachedCriteria.New(() => (int)log.TipoLog == (int)SistemaLogTipoEnum.EnvioDadosMotivoFalha),
                    0,
                    1)
                .ToArray<SistemaLogVO>();

                return logs.FirstOrDefault();
            }
        }
        public static void ApagarLogs(SistemaLogTipoEnum tipoLog)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    // Unlike the writers, this uses the manager's default isolation level;
                    // failures are likewise rolled back and swallowed.
                    em.BeginTransaction();

                    ApagarLogs(em, tipoLog);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                }
            }
        }
        public static void ApagarLogs(IEntityManager em, SistemaLogTipoEnum tipoLog)
        {
            SistemaLogVO log = new SistemaLogVO();
            // Compares both sides as int and deletes every row whose TipoLog matches tipoLog; the
            // delete joins whatever transaction the caller opened on em.
            em.Delete(log, DetachedCriteria.New(() => (int)log.TipoLog == (int)tipoLog));
        }

        #endregion

    }
}
