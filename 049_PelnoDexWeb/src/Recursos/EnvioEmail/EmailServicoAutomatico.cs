/*
 * Repeatedly calls EmailUtils.SendBySevicoAutomatico from a background worker while the stored
 * configuration is active. Init reads the first configuration record, keeps its Delay, and then
 * calls either Executar or Parar. The worker reads the shared Thread field at the top of each
 * round, so Executar and Parar end it by flagging, replacing or clearing that field rather than by
 * interrupting the thread.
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
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Email;
using PelnoDex.Domain.Entities.Operacao.Servico;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Enums.Servico;
using PelnoDex.Liberacao.Model;
using PelnoDex.Web.Recursos.Contracts;
using PelnoDex.Web.Util;
using log4net;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;

namespace PelnoDex.Web.Recursos.EnvioEmail
{
    public class EmailServicoAutomatico : ServicoAutomatico
    {
        public override ServicoCodigoEnum CodigoEnum
        {
            get { return ServicoCodigoEnum.EmailServicoAutomatico; }
        }

        public override string Key
        {
            get { return "EmailServicoAutomatico"; }
        }

        /// <summary>
        /// Shared by the caller of Executar or Parar and the worker; its inner Thread is compared
        /// by the worker with the current thread.
        /// </summary>
        public ThreadServicoAutomatico Thread;
        private int delay;

        public override void Init()
        {
            try
            {
                var emailVO = new EmailServicoAutomaticoVO();
                emailVO = EntityUtils.GetAll(emailVO, ExpressionList.New(() => emailVO.IsAtivo), 1).FirstOrDefault();

                if (emailVO != null && emailVO.IsAtivo)
                {
                    // Delay is read only here, so a changed configuration takes effect on the next
                    // Init.
                    delay = emailVO.Delay;
                    Executar();
                }
                else
                {
                    Parar();
                }
            }
            catch (Exception ex)
            {

                VeltatecServiceBusiness.SaveErrorLog(null, this.CodigoEnum, ex.Message);
            }

        }
        public override void Executar()
        {
            // Keeps flagging the old worker until its thread has ended, so this call blocks until
            // that worker wakes from its sleep and returns.
            while (Thread != null && Thread.Thread.IsAlive)
            {
                Thread.MarkAbort();
            }

            Thread = new ThreadServicoAutomatico(MetodoEnviaEmail);
            Thread.Start();
        }

        public override void Parar()
        {
            while (Thread != null && Thread.Thread.IsAlive)
            {
                Thread.MarkAbort();
                // Clearing the field ends this loop after one pass; the worker then finds the
                // field null on its next round.
                Thread = null;
            }
        }

        private void MetodoEnviaEmail()
        {
            while (true)
            {
                try
                {
                    // Reads as Thread == null || (IsAbort && IsAlive), since && binds before ||;
                    // a worker that is no longer the current one also returns.
                    var atual = Thread;
                    if (atual == null || atual.IsAbort && atual.Thread.IsAlive || atual.Thread != System.Threading.Thread.CurrentThread)
                    {
                        return;
                    }

                    var exec = EmailUtils.SendBySevicoAutomatico();

                    if (exec)
                    {
                        // A true result waits Delay seconds with a one-second floor: Delay 5 gives
                        // 5000 ms, and Delay 0 or negative gives 1000 ms.
                        System.Threading.Thread.Sleep(1000 * (delay > 0 ? delay : 1));
                    }
                    else
                    {
                        // A false result waits a fixed 30 seconds instead.
                        System.Threading.Thread.Sleep(30000);
                    }
                }
                catch (Exception ex)
                {
                    // On an exception, waits 30 seconds before trying again.
                    VeltatecServiceBusiness.SaveErrorLog(null, this.CodigoEnum, ex.Message);    
                    System.Threading.Thread.Sleep(30000);
                }
            }
        }
    }
}
