/*
 * Runs a background loop that repeatedly calls BackupUtils.VerificarHorario, switched on or off by
 * the first stored backup configuration record. Init reads that record and calls Executar when it
 * is active, Parar otherwise. The shared Thread field is how the worker learns to stop, and errors
 * in Init and in each pass go to the service error log under CodigoEnum.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Servicos;
using PelnoDex.Domain.Entities.Operacao.Backup;
using PelnoDex.Web.Recursos.Contracts;
using System;
using System.Linq;
using System.Threading;

namespace PelnoDex.Web.Recursos.Backup
{
    public class BackupServicoAutomatico : ServicoAutomatico
    {
        public ThreadServicoAutomatico Thread;

        public override Domain.Enums.Servico.ServicoCodigoEnum CodigoEnum
        {
            get
            {
                return Domain.Enums.Servico.ServicoCodigoEnum.BackupServicoAutomatico;
            }
        }

        public override string Key
        {
            get
            {
                return "BackupServicoAutomatico";
            }
        }

        public override void Init()
        {
            try
            {
                var backupServicoAutomaticoVO = new BackupServicoAutomaticoVO();
                // At most one record is fetched, with only IsAtivo and Horario loaded; when none
                // exists the service is stopped.
                var backupServicoAutomatico = EntityUtils.GetAll(backupServicoAutomaticoVO, ExpressionList.New(() => backupServicoAutomaticoVO.IsAtivo, () => backupServicoAutomaticoVO.Horario), 1).FirstOrDefault();
                if (backupServicoAutomatico != null && backupServicoAutomatico.IsAtivo)
                {
                    Executar();
                }
                else
                {
                    Parar();
                }
            }
            catch (Exception exception)
            {
                VeltatecServiceBusiness.SaveErrorLog(null, this.CodigoEnum, exception.Message);
            }
        }

        public override void Executar()
        {
            // Keeps flagging the old worker until it exits. The worker checks IsAbort only at the
            // top of its loop, after its current sleep, so this can wait up to one delay interval
            // before the new thread starts.
            while (Thread != null && Thread.Thread.IsAlive)
            {
                Thread.MarkAbort();
            }

            Thread = new ThreadServicoAutomatico(new ThreadStart(RealizarBackup));
            Thread.Start();
        }

        public override void Parar()
        {
            // One pass flags the worker and clears the field, so this returns without waiting; the
            // worker breaks on its next check of the null field.
            while (Thread != null && Thread.Thread.IsAlive)
            {
                Thread.MarkAbort();
                Thread = null;
            }
        }

        /// <summary>
        /// Loops until the thread reference is cleared, points to another thread, or this thread is
        /// flagged. Each pass checks the schedule, then sleeps between checks.
        /// </summary>
        private void RealizarBackup()
        {
            while (true)
            {
                try
                {
                    if (Thread == null || Thread.Thread != System.Threading.Thread.CurrentThread || (Thread.IsAbort && Thread.Thread.IsAlive))
                    {
                        break;
                    }

                    var usuario = new PelnoDex.Domain.Entities.Cadastro.Seguranca.UsuarioVO();
                    usuario.SetEntityId(0);
                    // A false result stops the service from inside the worker: Parar clears
                    // Thread, and the next pass breaks.
                    if (BackupUtils.VerificarHorario(usuario))
                    {
                        // With delay at 59 this sleeps 59000 ms; a zero or negative delay falls
                        // back to 1000 ms.
                        System.Threading.Thread.Sleep(1000 * (delay > 0 ? delay : 1));
                    }
                    else
                    {
                        Parar();
                    }
                }
                catch (Exception exception)
                {
                    // Exceptions are logged and the loop carries on after the same pause, so one
                    // failed pass does not end the service.
                    VeltatecServiceBusiness.SaveErrorLog(null, this.CodigoEnum, exception.Message);
                    System.Threading.Thread.Sleep(1000 * (delay > 0 ? delay : 1));
                }
            }
        }

        private int delay = 59;
    }
}
