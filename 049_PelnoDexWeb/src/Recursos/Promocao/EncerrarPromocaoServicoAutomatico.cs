/*
 * Closes expired promotions and starts scheduled ones at a configured hour and minute, from a
 * background worker that wakes roughly once a minute. Init calls Executar when the first
 * configuration record is active and Parar otherwise, and both reach the worker only through the
 * shared Thread field. A round whose clock matches the configured time first closes valid
 * promotions whose end date has passed, then starts waiting promotions whose scheduled date has
 * arrived inside one transaction. Each round that completes saves a service log record. Failures
 * go to a log4net logger and to the service error log, and the loop then carries on.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Servico;
using PelnoDex.Domain.Entities.Operacao.Servico.Promocao;
using PelnoDex.Domain.Enums.Promocao;
using PelnoDex.Domain.Enums.Servico;
using PelnoDex.Web.Recursos.Contracts;
using log4net;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using PelnoDex.Business.Operacoes.Servicos;
using PelnoDex.Web.Util;

namespace PelnoDex.Web.Recursos.Promocao
{
    public class EncerrarPromocaoServicoAutomatico : ServicoAutomatico
    {
        public override ServicoCodigoEnum CodigoEnum
        {
            get { return ServicoCodigoEnum.EncerrarPromocaoServicoAutomatico; }
        }

        public override string  Key
        {
            get { return "EncerrarPromocaoServicoAutomatico"; }
        }

        public  ThreadServicoAutomatico Thread;
        public override void Init()
        {
            // Never assigned, so start-up errors are logged without a company.
            EmpresaVO empresaVO = null;
            try
            {
                var esServicoAutomatico = new EncerrarPromocaoServicoAutomaticoVO();
                var servico = EntityUtils.GetAll(esServicoAutomatico, ExpressionList.New(() => esServicoAutomatico.IsAtivo), 1).FirstOrDefault();

                if (servico != null && servico.IsAtivo)
                {
                    Executar();
                }
                else
                {
                    Parar();
                }
            }
            catch (Exception ex)
            {

                VeltatecServiceBusiness.SaveErrorLog(empresaVO, this.CodigoEnum, ex.Message);
            }
        }

        public override void Executar()
        {
            // Flags the old worker repeatedly until its thread has ended, so it has returned
            // before the new worker is created.
            while (Thread != null && Thread.Thread.IsAlive)
            {
                Thread.MarkAbort();
            }

            Thread = new ThreadServicoAutomatico(MetodoEncerraPromocao);
            Thread.Start();
        }

        public override void Parar()
        {
            while (Thread != null && Thread.Thread.IsAlive)
            {
                Thread.MarkAbort();
                // Clearing the field limits this loop to one pass; the worker returns when it next
                // finds the field null.
                Thread = null;
            }
        }


        private void MetodoEncerraPromocao()
        {
            while (true)
            {
                EmpresaVO empresaVO = null;
               
                try
                {
                    // The worker quits once its field is cleared, points to another worker or its abort
                    // flag is set, which lets Executar and Parar end it between rounds.
                    if (Thread == null || Thread.Thread != System.Threading.Thread.CurrentThread || (Thread.IsAbort && Thread.Thread.IsAlive))
                    {
                        return;
                    }

                    var serv = new ServicoLogVO();
                    // A fresh log record is built every round; it keeps "SERVIÇO LIGADO" unless
                    // the configured time matches and the counts replace it.
                    serv.DataAtivacao = DateTime.Now;
                    serv.NomeServico = this.Key;
                    serv.Observacao = "SERVIÇO LIGADO";

                    try
                    {
                        var usuarioVO = new UsuarioVO();
                        // Loads the user whose Id is 0 and passes it as the acting user to both
                        // the closing and the starting of promotions.
                        usuarioVO = EntityUtils.GetEntityByCriteria(usuarioVO, ExpressionList.New(() => usuarioVO.Id), DetachedCriteria.New(() => usuarioVO.Id == 0));

                        var encerrarPromocaoServicoAutomaticoVO = new EncerrarPromocaoServicoAutomaticoVO();
                        var servico = EntityUtils.GetAll(encerrarPromocaoServicoAutomaticoVO, ExpressionList.New(
                            () => encerrarPromocaoServicoAutomaticoVO.IsAtivo,
                            () => encerrarPromocaoServicoAutomaticoVO.HoraVerificacao), 1).FirstOrDefault();

                        // Only the hour and minute are compared: with HoraVerificacao at 02:30, a
                        // round at 02:30:xx does the work, while rounds at 02:29 or 02:31 only
                        // save the log record.
                        if (servico != null && (servico.HoraVerificacao.Hours == System.DateTime.Now.Hour && servico.HoraVerificacao.Minutes == System.DateTime.Now.Minute))
                        {
                            var promocaoVO = new PromocaoVO();
                            // Picks promotions still in state Valida whose DataEncerramento falls
                            // on or before today's date.
                            var listaPromocao = EntityUtils.GetAll(promocaoVO, ExpressionList.New(() => promocaoVO.Id,
                            () => promocaoVO.Estado,() => promocaoVO.Descricao),
                                DetachedCriteria.New(() => promocaoVO.DataEncerramento <= System.DateTime.Now.Date, () => promocaoVO.Estado == PromocaoEstadoEnum.Valida));

                            foreach (var item in listaPromocao)
                            {
                                // Each promotion is closed by its own call, outside the
                                // transaction that MetodoIniciarPromocao opens afterwards.
                                PromocaoBusiness.DesativarPromocao(item, PromocaoEstadoEnum.Encerrada, usuarioVO);
                            }

                            // For example, 3 closed and then 2 started gives "3 Encerrada(s) - 2
                            // Ativada(s)" before the configured time is appended.
                            serv.Observacao = listaPromocao.Count.ToString() + " Encerrada(s)";

                            MetodoIniciarPromocao(usuarioVO, ref serv);
                        }


                        serv.Observacao += string.Format(" - Hora Configurada: {0}", servico.HoraVerificacao);
                        // The record is saved only when the whole round succeeds, because an
                        // exception skips this line.
                        EntityUtils.SaveSingleOperation(serv);
                    }
                    catch (Exception ex)
                    {
                        // The message replaces the counts. The text is logged with the company
                        // name and id when present, then rethrown so the outer catch also writes
                        // it to the service error log.
                        serv.Observacao = "ERRO SERVIÇO - " + ex.Message;
                        var erroLog = string.Format("{0} - {1} - Empresa: {2}[{3}]", serv.NomeServico, serv.Observacao, serv?.Empresa?.PessoaJuridica?.Pessoa?.NomeRazao, serv?.Empresa?.Id);
                        ErroLogZenteBex(erroLog);
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    VeltatecServiceBusiness.SaveErrorLog(empresaVO, this.CodigoEnum, ex.Message);
                }

                // The sleep sits outside both try blocks, so every round waits, including after
                // errors. 59950 ms is just under one minute, which keeps the hour-and-minute check
                // running about once per minute.
                System.Threading.Thread.Sleep(59950);
            }
        }

        /// <summary>
        /// Opens its own entity manager and runs the starting of promotions in one transaction. It
        /// commits when every start succeeds, and otherwise rolls back and rethrows to the caller.
        /// </summary>
        private void MetodoIniciarPromocao(UsuarioVO usuarioLogado, ref ServicoLogVO servicoLog)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    // servicoLog is passed by ref so the "Ativada(s)" count lands on the caller's
                    // log record.
                    MetodoIniciarPromocao(em, usuarioLogado, ref servicoLog);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        private void MetodoIniciarPromocao(IEntityManager em, UsuarioVO usuarioLogado, ref ServicoLogVO servicoLog)
        {
            var promocaoVO = new PromocaoVO();
            // Selects promotions in state Aguardando whose DataAgendamento falls on or before
            // today, comparing the state as an int.
            var listaPromocao = em.GetAllList(promocaoVO, ExpressionList.New(() => promocaoVO.Id,
                    () => promocaoVO.Estado, () => promocaoVO.Descricao, () => promocaoVO.Observacoes),
                DetachedCriteria.New(() => promocaoVO.DataAgendamento <= System.DateTime.Now.Date, () => (int)promocaoVO.Estado == (int)PromocaoEstadoEnum.Aguardando));

            foreach (var item in listaPromocao)
            {
                // Each promotion is started by its encrypted primary key and its Observacoes,
                // using the same entity manager so it belongs to the open transaction.
                PromocaoBusiness.IniciarPromocao(em, item.PrimaryKey.Encrypt(), item.Observacoes, usuarioLogado);
            }

            servicoLog.Observacao += " - " + listaPromocao.Count.ToString() + " Ativada(s)";
        }

        #region Log
        private static void ErroLogZenteBex(string message)
        {
            LoggerUtils.LogError(GetLogger(), message);
        }

        private static ILog _logger;

        /// <summary>
        /// Creates the logger on first use and reuses the cached instance after that.
        /// </summary>
        private static ILog GetLogger()
        {
            if (_logger == null)
                _logger = LoggerUtils.GetLogger(MethodBase.GetCurrentMethod());

            return _logger;
        }
        #endregion
    }
}
