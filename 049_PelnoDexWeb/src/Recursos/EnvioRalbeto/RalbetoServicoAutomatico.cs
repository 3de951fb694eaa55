/*
 * Runs RalbetoUtils.SendBySevicoAutomatico in a loop on a background worker while the first stored
 * configuration record is active. Init keeps that record's Delay and starts the worker through
 * Executar, or stops it through Parar when the record is missing or inactive. The worker and these
 * two methods coordinate only through the shared Thread field, which the worker checks before each
 * send and which decides whether it goes on.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Web.Services;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.Servicos;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Email;
using PelnoDex.Domain.Entities.Operacao.Servico;
using PelnoDex.Domain.Entities.Operacao.Ralbeto;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Enums.Servico;
using PelnoDex.Liberacao.Model;
using PelnoDex.Web.Recursos.Contracts;
using log4net;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Util;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;

namespace PelnoDex.Web.Recursos.EnvioRalbeto
{
    public class RalbetoServicoAutomatico : ServicoAutomatico
    {
        public override ServicoCodigoEnum CodigoEnum
        {
            get { return ServicoCodigoEnum.RalbetoServicoAutomatico; }
        }

        public override string Key
        {
            get { return "RalbetoServicoAutomatico"; }
        }
        
        /// <summary>
        /// Holds the current worker; its inner Thread lets the running worker tell whether it is
        /// still the current one.
        /// </summary>
        public ThreadServicoAutomatico Thread;
        /// <summary>
        /// Set only by Init and read by the worker to size the wait after a successful send.
        /// </summary>
        private int delay;

        public override void Init()
        {
            try
            {
                var ralbetoVO = new RalbetoServicoAutomaticoVO();
                ralbetoVO = EntityUtils.GetAll(ralbetoVO, ExpressionList.New(() => ralbetoVO), 1).FirstOrDefault();

                if (ralbetoVO != null && ralbetoVO.IsAtivo)
                {
                    delay = ralbetoVO.Delay;
                    Executar();
                }
                else
                {
                    Parar();
                }
            }
            catch (Exception ex)
            {

                // Errors during start-up are logged against this service's code with no company
                // attached.
                VeltatecServiceBusiness.SaveErrorLog(null, this.CodigoEnum, ex.Message);
            }
        }
        public override void Executar()
        {
            // Marks the running worker for abort over and over until its thread is gone, so the
            // old worker has returned before the new one is created.
            while (Thread != null && Thread.Thread.IsAlive)
            {
                Thread.MarkAbort();
            }

            Thread = new ThreadServicoAutomatico(MetodoEnviaRalbeto);
            Thread.Start();
        }

        public override void Parar()
        {
            while (Thread != null && Thread.Thread.IsAlive)
            {
                Thread.MarkAbort();
                // Setting the field to null ends the loop after one pass and makes the worker
                // return at its next check.
                Thread = null;
            }
        }

        private void MetodoEnviaRalbeto()
        {
            while (true)
            {
                try
                {
                    // && binds before ||, so this reads Thread == null || (IsAbort && IsAlive); a worker
                    // that is no longer the current one also returns.
                    if (Thread == null || Thread.IsAbort && Thread.Thread.IsAlive || Thread.Thread != System.Threading.Thread.CurrentThread)
                    {
                        return;
                    }

                    // Each round makes one send call, and its boolean result chooses the wait.
                    var exec = RalbetoUtils.SendBySevicoAutomatico();

                    if (exec)
                    {
                        // A true result waits Delay seconds, but at least one: Delay 3 gives 3000
                        // ms, and Delay 0 gives 1000 ms.
                        System.Threading.Thread.Sleep(1000 * (delay > 0 ? delay : 1));
                    }
                    else
                    {
                        // A false result waits a fixed 30 seconds.
                        System.Threading.Thread.Sleep(30000);
                    }

                        
                }
                catch (Exception ex)
                {
                    // On an exception, waits 30 seconds before trying again.
                    VeltatecServiceBusiness.SaveErrorLog(null,  this.CodigoEnum, ex.Message);
                    System.Threading.Thread.Sleep(30000);
                }
            }
        }

    }
}
