/*
 * Holds the thread of an automatic service plus an abort flag; MarkAbort only sets the flag, so
 * the thread's own code has to poll IsAbort to stop.
 */
using PelnoDex.Business.Operacoes.Servicos;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Servico;
using PelnoDex.Domain.Enums.Servico;
using PelnoDex.Domain.Enums.Sistema;
using System.Collections.Concurrent;
using System.Threading;
using System.Web;

namespace PelnoDex.Web.Recursos.Contracts
{
    public class ThreadServicoAutomatico
    {
        public Thread Thread { get; set; }
        public bool IsAbort { get; set; } = false;
        public ThreadServicoAutomatico(ThreadStart threadStart)
        {
            Thread = new Thread(threadStart);
            // As a background thread it does not keep the process alive once the foreground
            // threads have ended.
            Thread.IsBackground = true;
        }

        public void MarkAbort()
        {
            IsAbort = true;
        }

        public void Start()
        {
            Thread.Start();
        }
    }
}
