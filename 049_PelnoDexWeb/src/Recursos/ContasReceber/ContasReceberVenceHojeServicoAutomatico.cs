/*
 * Runs a background loop that, once a day at the configured hour and minute, finds the company's
 * receivable installments due today that are still open or partly paid, and notifies each client
 * of the total owed. Init reads the active configuration and then either starts the worker through
 * Executar or stops it through Parar. The worker and those two methods share the Thread field: the
 * loop keeps going only while that field points at the running thread and no abort is marked. Each
 * pass rereads the configuration, so edits to the hour, texts or channels take effect within a
 * minute without a restart.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.WhatsApp;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Servicos;
using PelnoDex.Business.Operacoes.Ralbeto;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Servico.ContasReceber;
using PelnoDex.Domain.Enums.Servico;
using PelnoDex.Web.Recursos.Contracts;
using System;
using System.Linq;

namespace PelnoDex.Web.Recursos.ContasReceber
{
    /// <summary>
    /// Thread em segundo plano que, na hora configurada, avisa os clientes das parcelas a receber que
    /// vencem no dia, por e-mail e por RALBETO.
    /// </summary>
    public class ContasReceberVenceHojeServicoAutomatico : ServicoAutomatico
    {
        /// <summary>
        /// The worker in charge. Executar replaces it and Parar clears it. MetodoVenceHoje compares
        /// it with the running thread on every pass, so a loop whose thread is no longer stored
        /// here ends by itself.
        /// </summary>
        public ThreadServicoAutomatico Thread;

        /// <summary>
        /// Tags every entry that either catch block writes to the error log.
        /// </summary>
        public override ServicoCodigoEnum CodigoEnum
        {
            get { return ServicoCodigoEnum.ContasReceberVenceHojeServicoAutomatico; }
        }

        public override string Key
        {
            get { return "ContasReceberVenceHojeServicoAutomatico"; }
        }

        public override void Init()
        {
            EmpresaVO empresa = null;
            try
            {
                var servicoVO = new ContasReceberVenceHojeServicoAutomaticoVO();
                // Only the activation flags and the company id are read here. FirstOrDefault takes
                // the first configuration row found and ignores any others.
                var config = servicoVO.GetAll(ExpressionList.New(() => servicoVO.IsAtivo,
                                                                 () => servicoVO.IsAtivoEmail,
                                                                 () => servicoVO.IsAtivoRalbeto,
                                                                 () => servicoVO.Empresa.Id), 1)
                                      .FirstOrDefault();

                // The worker starts only when the service is active and at least one channel is
                // on. A missing row, an inactive service or both channels off all lead to Parar,
                // which stops a worker left from an earlier Init.
                if (config != null && config.IsAtivo && (config.IsAtivoEmail || config.IsAtivoRalbeto))
                {
                    empresa = config.Empresa;
                    Executar();
                }
                else
                {
                    Parar();
                }
            }
            catch (Exception e)
            {
                // empresa is still null when the failure comes before the configuration is read,
                // so the log entry then carries no company.
                VeltatecServiceBusiness.SaveErrorLog(empresa, CodigoEnum, e.Message);
            }
        }

        public override void Executar()
        {
            // Keeps marking the old worker for abort until its thread is no longer alive, so the
            // old loop has ended before the new thread is created.
            while (Thread != null && Thread.Thread.IsAlive)
                Thread.MarkAbort();
            Thread = new ThreadServicoAutomatico(MetodoVenceHoje);
            Thread.Start();
        }

        public override void Parar()
        {
            // Marks the abort and drops the reference in the same pass. Because the field is then
            // null, the loop test fails at once and Parar returns without waiting for the thread
            // to end. The worker sees the null field at its next check and leaves.
            while (Thread != null && Thread.Thread.IsAlive)
            {
                Thread.MarkAbort();
                Thread = null;
            }
        }

        /// <summary>
        /// Uma vez por minuto; na hora configurada envia a cada cliente o total em aberto das suas parcelas
        /// que vencem hoje.
        /// </summary>
        private void MetodoVenceHoje()
        {
            // Declared outside the loop so the catch can log the company of the current or last
            // matching pass.
            EmpresaVO empresa = null;
            while (true)
            {
                try
                {
                    // The only way out of the endless loop. It leaves when Parar has cleared the
                    // field, when Executar has stored another thread or when an abort is marked.
                    // The check runs once per pass, so a stop takes effect at the start of the
                    // next pass.
                    if (Thread == null || Thread.Thread != System.Threading.Thread.CurrentThread || (Thread.IsAbort && Thread.Thread.IsAlive))
                        break;

                    var servicoVO = new ContasReceberVenceHojeServicoAutomaticoVO();
                    var config = servicoVO.GetAll(ExpressionList.New(() => servicoVO.Empresa.Id,
                                                                     () => servicoVO.Empresa.PessoaJuridica.Pessoa.NomeRazao,
                                                                     () => servicoVO.Empresa.PessoaJuridica.Pessoa.ApelidoFantasia,
                                                                     () => servicoVO.Empresa.PessoaJuridica.Pessoa.CpfCnpj,
                                                                     () => servicoVO.HoraVerificacao,
                                                                     () => servicoVO.IsAtivoEmail,
                                                                     () => servicoVO.Assunto,
                                                                     () => servicoVO.Corpo,
                                                                     () => servicoVO.IsAtivoRalbeto,
                                                                     () => servicoVO.MensagemRalbeto), 1)
                                          .FirstOrDefault();

                    // Compares hour and minute only, against the server's local clock, and ignores
                    // seconds. With HoraVerificacao at 08:30, the body runs on the pass that falls
                    // between 08:30:00 and 08:30:59.
                    if (config != null && config.HoraVerificacao.Hours == DateTime.Now.Hour && config.HoraVerificacao.Minutes == DateTime.Now.Minute)
                    {
                        empresa = config.Empresa;
                        var hoje = DateTime.Now.Date;
                        var empresaId = config.Empresa.Id;
                        var parcelaVO = new DocumentoParcelaReceberVO();
                        // Loads this company's installments due today whose situation is Aberto or
                        // LiquidadoParcialmente. The client's name, e-mail and phone are read with
                        // them for the messages.
                        var parcelas = parcelaVO.GetAll(ExpressionList.New(() => parcelaVO.DataVencimento,
                                                                           () => parcelaVO.ValorRestante,
                                                                           () => parcelaVO.ValorTotalJuros,
                                                                           () => parcelaVO.ValorTotalMulta,
                                                                           () => parcelaVO.Situacao.Id,
                                                                           () => parcelaVO.DocumentoContratoReceber.Cliente.Id,
                                                                           () => parcelaVO.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao,
                                                                           () => parcelaVO.DocumentoContratoReceber.Cliente.Email.Email,
                                                                           () => parcelaVO.DocumentoContratoReceber.Cliente.Fone.Fone),
                                                        DetachedCriteria.New(() => parcelaVO.Empresa.Id == empresaId,
                                                                             () => parcelaVO.DataVencimento == hoje,
                                                                             () => parcelaVO.Situacao.Id == (int)DocumentoSituacaoEnum.Aberto || parcelaVO.Situacao.Id == (int)DocumentoSituacaoEnum.LiquidadoParcialmente));

                        var usuarioVO = new UsuarioVO();
                        // Loaded once per run. The user with Id 0 is set as the sender on every
                        // e-mail and RALBETO record.
                        var usuarioSistema = usuarioVO.GetEntityByCriteria(ExpressionList.New(() => usuarioVO.Id), DetachedCriteria.New(() => usuarioVO.Id == (int?)0));

                        // One notice per client: a client with three installments due today gets a
                        // single message with the combined amount. When there are no installments,
                        // nothing is sent.
                        foreach (var parcelasCliente in parcelas.GroupBy(p => p.DocumentoContratoReceber.Cliente.Id))
                        {
                            var cliente = parcelasCliente.First().DocumentoContratoReceber.Cliente;
                            // Each installment adds its remaining value, its interest and its
                            // fine. For installments of 100 + 5 + 2 and 50 + 0 + 0, the client is
                            // told 157.
                            var total = parcelasCliente.Sum(p => p.ValorRestante + p.ValorTotalJuros + p.ValorTotalMulta);
                            // Modelos com {0} razão social, {1} fantasia, {2} CNPJ da empresa, {3} nome do
                            // cliente, {4} total e {5} vencimento, como a mensagem de WhatsApp.
                            var argumentos = new object[] { config.Empresa.PessoaJuridica.Pessoa.NomeRazao, config.Empresa.PessoaJuridica.Pessoa.ApelidoFantasia,
                                                            config.Empresa.PessoaJuridica.Pessoa.CpfCnpj, cliente.Pessoa.NomeRazao, total, FormaterUtils.FormatDate(hoje) };

                            // The ?. also covers a client with no e-mail record at all, so that
                            // client is skipped instead of throwing.
                            if (config.IsAtivoEmail && !string.IsNullOrEmpty(cliente.Email?.Email))
                            {
                                // The subject and body templates are filled from argumentos, so
                                // they may only use indexes 0 to 5. A higher index throws
                                // FormatException, which the catch logs and which ends this pass
                                // for the remaining clients.
                                EmailUtils.GerarRegistroEmailAutomatico(new EmailArgs
                                {
                                    EmailTo = cliente.Email.Email,
                                    Subject = string.Format(config.Assunto, argumentos),
                                    Body = string.Format(VeltatecServiceBusiness.PrepareToEmailBody(config.Corpo), argumentos),
                                    Empresa = config.Empresa,
                                    Usuario = usuarioSistema,
                                    Funcao = 371
                                });
                            }

                            // Sent only when RALBETO is enabled and the client has a phone. The
                            // text comes from the configuration through WhatsAppBusiness, not from
                            // argumentos.
                            if (config.IsAtivoRalbeto && !string.IsNullOrEmpty(cliente.Fone?.Fone))
                            {
                                RalbetoBusiness.InserirRegistroRalbetoAutomatico(new RalbetoArgs
                                {
                                    RalbetoTo = cliente.Fone.Fone,
                                    Mensagem = WhatsAppBusiness.FormatTextoContasReceberTitulosEmAberto(config, cliente.Pessoa.NomeRazao, total, hoje),
                                    Empresa = config.Empresa,
                                    UsuarioEnvio = usuarioSistema,
                                    IsAutomatico = true,
                                    Funcao = 371
                                });
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // The failure is logged and the loop goes on. The next pass runs the body
                    // again only if the clock is still in the configured minute.
                    VeltatecServiceBusiness.SaveErrorLog(empresa, CodigoEnum, e.Message);
                }
                // Sleeps half a second short of a minute, so no clock minute is skipped as long as
                // a pass takes under half a second.
                System.Threading.Thread.Sleep((1000 * 60) - 500);
            }
        }
    }
}
