/*
 * Runs a background loop that, about once a minute, reloads the birthday configuration and, when
 * the current hour and minute match the configured check time, queues an e-mail and/or RALBETO
 * message for every person whose birthday day and month are today. Init reads the configuration
 * and either starts a worker through Executar or stops it through Parar. The public Thread field
 * is the state shared between the caller and the worker. The worker checks it at the start of
 * every pass and exits once it no longer points to itself or is marked for abort. Errors in a pass
 * are logged for the company and the loop goes on.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Servicos;
using PelnoDex.Business.Operacoes.Ralbeto;
using PelnoDex.Business.Utils;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Servico.Aniversario;
using PelnoDex.Domain.Enums.Servico;
using PelnoDex.Web.Recursos.Contracts;
using System;
using System.Linq;
using System.Threading;
using System.Web;

namespace PelnoDex.Web.Recursos.Aniversario
{
    /// <summary>
    /// Esta classe irá gerar uma thread que fica rodando em segundo plano e dispara os emails e ralbeto de aniversario.
    /// </summary>
    public class AniversarioServicoAutomatico : ServicoAutomatico
    {
        /// <summary>
        /// Holds the current worker. It is replaced by Executar and set to null by Parar, and the
        /// running loop reads it to decide whether to keep going.
        /// </summary>
        public ThreadServicoAutomatico Thread;
        public override ServicoCodigoEnum CodigoEnum
        {
            get { return ServicoCodigoEnum.AniversarioServicoAutomatico; }
        }

        public override string Key
        {
            get { return "AniversarioServicoAutomatico"; }
        }

        public override void Init()
        {
            // Declared outside the try so the catch can log with the company. It stays null when
            // the configuration query itself fails.
            EmpresaVO empresa = null;
            try
            {
                //Carregar configuração
                var aniversarioServicoAutomaticoVO = new AniversarioServicoAutomaticoVO();
                // Only the first configuration row is read (the limit is 1). The service runs only
                // if it is active and at least one channel, e-mail or RALBETO, is on. Otherwise any
                // running thread is stopped.
                var aniversarioConfig = aniversarioServicoAutomaticoVO.GetAll(ExpressionList.New(() => aniversarioServicoAutomaticoVO.IsAtivo,
                                                                                                 () => aniversarioServicoAutomaticoVO.IsAtivoEmail,
                                                                                                 () => aniversarioServicoAutomaticoVO.IsAtivoRalbeto,
                                                                                                 () => aniversarioServicoAutomaticoVO.Empresa.Id), 1)
                                                                                                 .FirstOrDefault();

                //Não rodar caso não exista a configuração ou não esteja nem ativo e-mail ou ralbeto.
                if (aniversarioConfig != null
                    && aniversarioConfig.IsAtivo
                    && (aniversarioConfig.IsAtivoEmail || aniversarioConfig.IsAtivoRalbeto))
                {
                    empresa = aniversarioConfig.Empresa;
                    Executar();
                }
                else
                {
                    Parar();
                }

            }
            catch (Exception e)
            {
                //Gera o log de erro para a empresa.
                VeltatecServiceBusiness.SaveErrorLog(empresa, CodigoEnum, e.Message);
            }
        }

        public override void Executar()
        {
            // Keeps marking the old worker for abort until its thread is no longer alive. The call
            // therefore waits for the old worker to leave its loop before a new one starts, so two
            // workers never run at once from here.
            while (Thread != null && Thread.Thread.IsAlive)
                Thread.MarkAbort();
            // The new worker is assigned to the field before it starts, so its first identity
            // check at the top of MetodoAniversario finds itself in the field and runs.
            Thread = new ThreadServicoAutomatico(MetodoAniversario);
            Thread.Start();
        }

        public override void Parar()
        {
            // The field is nulled on the first pass, so this loop runs at most once and does not
            // wait for the worker to end. The worker sees the null field on its next pass and
            // breaks out.
            while (Thread != null && Thread.Thread.IsAlive)
            {
                Thread.MarkAbort();
                Thread = null;
            }
        }

        /// <summary>
        /// Método que envia os emails e ralbeto de aniversario.
        /// </summary>
        private void MetodoAniversario()
        {
            // Kept across passes, so an error after a failed reload is logged with the company
            // from the last successful pass.
            EmpresaVO empresa = null; ;
            while (true)
            {
                try
                {
                    // Exits when Parar cleared the field, when Executar put a different thread in
                    // it, or when this worker was marked for abort.
                    if (Thread == null || Thread.Thread != System.Threading.Thread.CurrentThread || (Thread.IsAbort && Thread.Thread.IsAlive))
                        break;

                    //Carregar configuração
                    var aniversarioServicoAutomaticoVO = new AniversarioServicoAutomaticoVO();
                    // The configuration is read again on every pass, so edits to the check time or
                    // the texts take effect without a restart. This query does not include
                    // IsAtivo.
                    var aniversarioConfig = aniversarioServicoAutomaticoVO.GetAll(ExpressionList.New(() => aniversarioServicoAutomaticoVO.Empresa.Id,
                                                                                                     () => aniversarioServicoAutomaticoVO.Empresa.PessoaJuridica.Pessoa.NomeRazao,
                                                                                                     () => aniversarioServicoAutomaticoVO.HoraVerificacao,
                                                                                                     () => aniversarioServicoAutomaticoVO.IsAtivoEmail,
                                                                                                     () => aniversarioServicoAutomaticoVO.Assunto,
                                                                                                     () => aniversarioServicoAutomaticoVO.Corpo,
                                                                                                     () => aniversarioServicoAutomaticoVO.IsAtivoRalbeto,
                                                                                                     () => aniversarioServicoAutomaticoVO.MensagemRalbeto), 1)
                                                                                                     .FirstOrDefault();

                    if (aniversarioConfig != null)
                    {
                        empresa = aniversarioConfig.Empresa;

                        // Matches on hour and minute only, with seconds ignored. Example: for
                        // HoraVerificacao 08:30, any pass that falls between 08:30:00 and 08:30:59
                        // does the sending.
                        if (aniversarioConfig.HoraVerificacao.Hours == DateTime.Now.Hour && aniversarioConfig.HoraVerificacao.Minutes == DateTime.Now.Minute)
                        {
                            //Pegar todos aniversariantes.
                            var aniversarianteVW = new AniversarianteVW();
                            // Day and month go into locals so the criteria lambdas compare against
                            // fixed values. Year is not part of the filter, so people born in any
                            // year match.
                            var dia = DateTime.Now.Day;
                            var mes = DateTime.Now.Month;
                            var aniversariantes = aniversarianteVW.GetAll(ExpressionList.New(() => aniversarianteVW.Email
                                                                                              , () => aniversarianteVW.Nome
                                                                                              , () => aniversarianteVW.Fone), DetachedCriteria.New(() => aniversarianteVW.Dia == dia
                                                                                                                                                   , () => aniversarianteVW.Mes == mes)
                                                                                                                                                   );
                            var usuarioVO = new UsuarioVO();
                            // Looks up the user whose Id is 0 once per pass. That same instance is
                            // set as sender on every e-mail and RALBETO record below.
                            var usuarioSistema = usuarioVO.GetEntityByCriteria(ExpressionList.New(() => usuarioVO.Id), DetachedCriteria.New(() => usuarioVO.Id == (int?)0));

                            foreach (var aniversariante in aniversariantes)
                            {
                                //Se estiver ativo o email, enviar o email
                                if (aniversarioConfig.IsAtivoEmail && aniversariante.Email != null)
                                {
                                    //Inserir na fila da plataforma de emails
                                    var emailArgs = new EmailArgs();
                                    // Only a null address is skipped. Any other value, including
                                    // an empty string, is queued as it stands.
                                    emailArgs.EmailTo = aniversariante.Email;
                                    // Assunto, Corpo and MensagemRalbeto are format strings where {0}
                                    // takes the person's name. A malformed placeholder throws,
                                    // ends the pass for all remaining people, and is logged.
                                    emailArgs.Subject = String.Format(aniversarioConfig.Assunto, aniversariante.Nome);
                                    // The body goes through PrepareToEmailBody before the name is
                                    // put into its {0} placeholder.
                                    emailArgs.Body = String.Format(VeltatecServiceBusiness.PrepareToEmailBody(aniversarioConfig.Corpo), aniversariante.Nome);
                                    // The company comes from the configuration row, not from the
                                    // person, so all records of a pass belong to the same company.
                                    emailArgs.Empresa = aniversarioConfig.Empresa;
                                    emailArgs.Usuario = usuarioSistema;
                                    // Same Funcao value for e-mail and RALBETO, so both queue records
                                    // carry the same function code.
                                    emailArgs.Funcao = 370;
                                    EmailUtils.GerarRegistroEmailAutomatico(emailArgs);
                                }

                                //Se estiver ativo o ralbeto, enviar o ralbeto
                                if (aniversarioConfig.IsAtivoRalbeto && aniversariante.Fone != null)
                                {
                                    var ralbetoArgs = new RalbetoArgs();
                                    // As with e-mail, only a null phone is skipped.
                                    ralbetoArgs.RalbetoTo = aniversariante.Fone;
                                    ralbetoArgs.Mensagem = String.Format(aniversarioConfig.MensagemRalbeto, aniversariante.Nome);
                                    ralbetoArgs.Empresa = aniversarioConfig.Empresa;
                                    ralbetoArgs.UsuarioEnvio = usuarioSistema;
                                    // Marks the record as automatic. The e-mail arguments have no
                                    // such field.
                                    ralbetoArgs.IsAutomatico = true;
                                    ralbetoArgs.Funcao = 370;

                                    //Inserir na fila da plataforma de ralbeto
                                    RalbetoBusiness.InserirRegistroRalbetoAutomatico(ralbetoArgs);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    //Gera o log de erro para a empresaId.
                    VeltatecServiceBusiness.SaveErrorLog(empresa, CodigoEnum, e.Message);
                }
                // Sleeps 59,500 ms, half a second less than a minute, so the hour/minute check
                // comes round about once per minute. This sleep runs after errors too, so a
                // failing pass is retried on the next cycle.
                System.Threading.Thread.Sleep((1000 * 60) - 500);
            }
        }
    }
}
