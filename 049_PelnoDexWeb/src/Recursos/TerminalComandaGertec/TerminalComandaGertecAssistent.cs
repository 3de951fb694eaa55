/*
 * Starts or stops a background thread that runs TerminalGertecServidor for the company of the
 * first stored comanda terminal record. ChecarExecutarServico reads that record, sets the shared
 * Empresa and calls Executar or Parar; Executar waits for any live thread to end before starting a
 * new named one. The static methods log exceptions to the service error log instead of throwing.
 */
using PelnoDex.Business.Operacoes.Servicos;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Recursos.TerminalComandaGertec.Classes.Servidor;
using PelnoDex.Web.Recursos.Contracts;
using System;
using System.Linq;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.Servico;

namespace PelnoDex.Web.Recursos.TerminalComandaGertec
{
    public static class TerminalComandaGertecAssistent
    {
        public static ThreadTerminalComandaGertec ThreadTerminalComandaGertec;

        /// <summary>
        /// Read by the worker thread when it starts, so it must be set before Executar.
        /// </summary>
        public static EmpresaVO Empresa;

        public static void ChecarExecutarServico()
        {
            try
            {
                var terminalComanda = new TerminalComandaVO();
                // Fetches at most one record, with company id and active flag; with none, or an
                // inactive one, Empresa is cleared and the thread is stopped.
                terminalComanda = EntityUtils.GetAll(terminalComanda, ExpressionList.New(() => terminalComanda.Empresa.Id, () => terminalComanda.IsAtivo), 1).FirstOrDefault();
                if (terminalComanda != null && terminalComanda.IsAtivo)
                {
                    Empresa = terminalComanda.Empresa;
                    Executar();
                }
                else
                {
                    Empresa = null;
                    Parar();
                }
            }
            catch (Exception ex)
            {
                VeltatecServiceBusiness.SaveErrorLog(ServicoCodigoEnum.TerminalComandaGertec, ex.Message);
            }
        }

        public static void Executar()
        {
            try
            {
                // MarkAbort only sets IsAbort, so this loop ends only when the old thread's method
                // returns on its own.
                while (ThreadTerminalComandaGertec != null && ThreadTerminalComandaGertec.Thread.IsAlive)
                {
                    ThreadTerminalComandaGertec.MarkAbort();
                }

                ThreadTerminalComandaGertec = new ThreadTerminalComandaGertec(new System.Threading.ThreadStart(MetodoTerminalComandaInitServidor));
                ThreadTerminalComandaGertec.Thread.Name = "TerminalComandaService";
                ThreadTerminalComandaGertec.Start();
            }
            catch (Exception ex)
            {
                VeltatecServiceBusiness.SaveErrorLog(ServicoCodigoEnum.TerminalComandaGertec, ex.Message);
            }
        }

        public static void Parar()
        {
            try
            {
                // Waits the same way as Executar but keeps the field pointing at the finished
                // thread.
                while (ThreadTerminalComandaGertec != null && ThreadTerminalComandaGertec.Thread.IsAlive)
                {
                    ThreadTerminalComandaGertec.MarkAbort();
                }
            }
            catch (Exception ex)
            {
                VeltatecServiceBusiness.SaveErrorLog(ServicoCodigoEnum.TerminalComandaGertec, ex.Message);
            }
        }

        public static void MetodoTerminalComandaInitServidor()
        {
            try
            {
                // Runs on the worker thread, which ends when Start returns or throws.
                TerminalGertecServidor.Start(Empresa);
            }
            catch (Exception ex)
            {
                VeltatecServiceBusiness.SaveErrorLog(ServicoCodigoEnum.TerminalComandaGertec, ex.Message);
            }
        }
    }

    public class ThreadTerminalComandaGertec
    {
        public System.Threading.Thread Thread { get; set; }

        public bool IsAbort { get; set; }

        public ThreadTerminalComandaGertec(System.Threading.ThreadStart threadStart)
        {
            Thread = new System.Threading.Thread(threadStart);
            // A background thread does not keep the process running on its own.
            Thread.IsBackground = true;
        }

        public void MarkAbort()
        {
            // Nothing in this class resets the flag.
            IsAbort = true;
        }

        public void Start()
        {
            this.Thread.Start();
        }
    }
}
