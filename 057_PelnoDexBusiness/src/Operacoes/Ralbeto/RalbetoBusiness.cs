/*
 * Records RALBETO messages and tracks whether each was sent. Every insert builds a RalbetoVO in
 * state AEnviar with the current time and saves it. The alert builders for order cancellation and
 * register opening or closing fill the fields they print, format a short text and pass it to
 * InserirRalbetoAutomaticoParaEnvio. That method takes the destination phone and the sender from
 * company preferences. Status updates fill the entity, set the sent or error fields and save those
 * properties. Overloads without an entity manager open their own manager and transaction, commit,
 * or roll back and rethrow. Overloads that take one run inside the caller's transaction and commit
 * nothing.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Preferencias.Sistema.Servico;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Ralbeto;
using PelnoDex.Domain.Enums.Servico.Ralbeto;
using System;
using Atend = global::PelnoDex.Domain.Entities.Operacao.Atendimento;
using Cad = global::PelnoDex.Domain.Entities.Cadastro.Atendimento;

namespace PelnoDex.Business.Operacoes.Ralbeto
{
    /// <summary>
    /// Input for recording an RALBETO. The insert below only reads Empresa, RalbetoTo, Mensagem,
    /// IsAutomatico, Funcao, RalbetoFrom, UsuarioEnvio, Erro and PrimaryKey.
    /// </summary>
    public class RalbetoArgs
    {
        public EmpresaVO Empresa { get; set; }
        public String RalbetoFrom { get; set; }
        public String RalbetoTo { get; set; }
        public String Mensagem { get; set; }
        public UsuarioVO UsuarioEnvio { get; set; }
        public Boolean IsEnviado { get; set; }
        public Boolean IsAutomatico { get; set; }
        public Boolean IsErroEnvio { get; set; }
        public String Erro { get; set; }
        /// <summary>
        /// Copied to the entity as given. InserirRalbetoAutomaticoParaEnvio does not set it, so
        /// those records keep the Int32 default of 0.
        /// </summary>
        public Int32 Funcao { get; set; }
        /// <summary>
        /// Copied only when non-empty, so an empty key leaves the entity's own value untouched.
        /// </summary>
        public String PrimaryKey { get; set; }
        public RalbetoEstadoEnum Estado { get; set; }
    }

    public static class RalbetoBusiness
    {
        /// <summary>
        /// Queues an automatic RALBETO to the company's default notification phone, through the
        /// company's configured RALBETO service. It uses the caller's entity manager and transaction,
        /// and commits nothing itself.
        /// </summary>
        public static RalbetoVO InserirRalbetoAutomaticoParaEnvio(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, String mensagem)
        {
            // Symbols are stripped before the emptiness check, so a phone made only of symbols
            // counts as not configured and throws.
            var destino = StringUtils.RemoveSimbols(PreferenciaEmpresaServicoBusiness.GetFonePadraoRalbetoNotificacao(em, empresa));
            if(StringUtils.IsEmpty(destino))
                throw new Exception("Não é possível registrar RALBETO para envio automático sem um Telefone Padrão configurado.");

            // The sender is the description of the configured RALBETO service enum. An empty
            // description is treated as no service configured.
            var ralbetoFrom = EnumUtils.Description(PreferenciaEmpresaServicoBusiness.GetServicoApiRALBETO(em, empresa));
            if (StringUtils.IsEmpty(ralbetoFrom))
                throw new Exception("Não é possível registrar RALBETO para envio automático sem um Serviço de RALBETO configurado.");

            // This calls the overload that takes a manager, so the insert joins the caller's
            // transaction and is undone if that transaction rolls back.
            var ralbeto = InserirRegistroRalbetoAutomatico(em, new RalbetoArgs()
            {
                Empresa = empresa,
                IsAutomatico = true,
                IsEnviado = false,
                Mensagem = mensagem,
                RalbetoFrom = ralbetoFrom,
                RalbetoTo = destino,
                UsuarioEnvio = usuario,
                Estado = RalbetoEstadoEnum.AEnviar,
                IsErroEnvio = false,
            });

            return ralbeto;
        }

        /// <summary>
        /// Standalone form that owns its manager and transaction, for callers without an open unit
        /// of work.
        /// </summary>
        public static RalbetoVO InserirRegistroRalbetoAutomatico(RalbetoArgs args)
        {
            RalbetoVO ralbeto;
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();
                    ralbeto = InserirRegistroRalbetoAutomatico(em, args);
                    em.CommitTransaction();
                }
                catch
                {
                    // A rollback precedes the bare rethrow, so nothing partial is saved and the
                    // caller sees the original exception with its stack.
                    em.RollbackTransaction();
                    throw;
                }
            }

            return ralbeto;
        }

        public static RalbetoVO InserirRegistroRalbetoAutomatico(IEntityManager em, RalbetoArgs args)
        {
            // Sending state is always set here as not sent, no error and AEnviar, whatever the
            // args carry. Only delivery outcomes change it later, through SalvarRalbetoSuccessful
            // or SalvarRalbetoErro.
            var ralbeto = new RalbetoVO
            {
                Empresa = args.Empresa,
                RalbetoTo = args.RalbetoTo,
                Mensagem = args.Mensagem,
                IsEnviado = false,
                IsAutomatico = args.IsAutomatico,
                IsErroEnvio = false,
                Estado = RalbetoEstadoEnum.AEnviar,
                Funcao = args.Funcao
            };

            // Optional values are assigned only when present, so an empty sender, null user, empty
            // error or empty key leaves the entity's value as it was.
            if (!StringUtils.IsEmpty(args.RalbetoFrom))
                ralbeto.RalbetoFrom = args.RalbetoFrom;

            if (args.UsuarioEnvio != null)
                ralbeto.UsuarioEnvio = args.UsuarioEnvio;

            if (!StringUtils.IsEmpty(args.Erro))
                ralbeto.Erro = args.Erro;

            if (!StringUtils.IsEmpty(args.PrimaryKey))
                ralbeto.PrimaryKey = args.PrimaryKey;

            // DataInclusao comes from the server's local clock at save time, not from the caller.
            ralbeto.DataInclusao = DateTime.Now;
            em.Save(ralbeto);
            return ralbeto;
        }

        /// <summary>
        /// Marks an RALBETO as sent in its own transaction. A failure rolls back and rethrows.
        /// </summary>
        public static RalbetoVO SalvarRalbetoSuccessful(RalbetoVO ralbetoVO)
        {
            RalbetoVO ralbeto;
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();
                    ralbeto = SalvarRalbetoSuccessful(em, ralbetoVO);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return ralbeto;
        }

        public static RalbetoVO SalvarRalbetoSuccessful(IEntityManager em, RalbetoVO ralbetoVO)
        {
            // The entity is filled through the same manager before the status fields are written,
            // so the save works on the stored record and not only on what the caller passed.
            ralbetoVO = EntityUtils.FillEntity(ralbetoVO, em);
            ralbetoVO.MakeLoaded();
            // Both the success and the error paths set DataEnviado, so it holds the time of the
            // last sending attempt whatever its outcome.
            ralbetoVO.DataEnviado = DateTime.Now;
            ralbetoVO.Estado = RalbetoEstadoEnum.Enviado;
            ralbetoVO.IsErroEnvio = false;
            ralbetoVO.IsEnviado = true;

            // Only the four status properties are passed to Save, so the message, destination and
            // other columns are not written by this update.
            em.Save(ralbetoVO
                , () => ralbetoVO.DataEnviado
                , () => ralbetoVO.Estado
                , () => ralbetoVO.IsErroEnvio
                , () => ralbetoVO.IsEnviado
            );

            return ralbetoVO;
        }

        /// <summary>
        /// Marks an RALBETO as failed in its own transaction. A failure rolls back and rethrows.
        /// </summary>
        public static RalbetoVO SalvarRalbetoErro(RalbetoVO ralbetoVO, String erro)
        {
            RalbetoVO ralbeto;
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();
                    ralbeto = SalvarRalbetoErro(em, ralbetoVO, erro);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return ralbeto;
        }

        public static RalbetoVO SalvarRalbetoErro(IEntityManager em, RalbetoVO ralbetoVO, String erro)
        {
            // Same fill-then-update pattern as the success path, but the state becomes Erro with
            // IsErroEnvio true and IsEnviado false.
            ralbetoVO = EntityUtils.FillEntity(ralbetoVO, em);
            ralbetoVO.MakeLoaded();
            ralbetoVO.DataEnviado = DateTime.Now;
            ralbetoVO.Estado = RalbetoEstadoEnum.Erro;
            ralbetoVO.IsErroEnvio = true;
            ralbetoVO.IsEnviado = false;
            // The error text is stored exactly as given, null included, and is listed among the
            // saved properties below.
            ralbetoVO.Erro = erro;
            em.Save(ralbetoVO
                , () => ralbetoVO.DataEnviado
                , () => ralbetoVO.Estado
                , () => ralbetoVO.IsErroEnvio
                , () => ralbetoVO.IsEnviado
                , () => ralbetoVO.Erro
            );

            return ralbetoVO;
        }

        public static RalbetoVO InserirRalbetoAutomaticoCancelamentoComanda(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, Atend.AtendimentoVO atendimento, Cad.ComandaVO comanda, decimal valor)
        {
            // The user is refilled with Id and Nome because the message prints the name. The
            // refilled instance is also passed on as the sending user.
            usuario = EntityUtils.FillEntity(usuario, em
                , ExpressionList.New(
                      () => usuario.Id
                    , () => usuario.Nome
                )
            );

            // Ids are formatted with no decimals and the amount with two, keeping the RALBETO text
            // short and fixed in shape.
            var mensagem = $"Comanda[{comanda.Id:0}] cancelada. Valor R$ {valor:0.00}. Usu[{usuario.Id:0}-{usuario.Nome}]. Atend[{atendimento.Id:0}]. Emp[{empresa.Id:0}]";
            // Going through the common insert means a missing default phone or RALBETO service
            // throws here and aborts the caller's operation.
            return InserirRalbetoAutomaticoParaEnvio(em, empresa, usuario, mensagem);
        }

        public static RalbetoVO InserirRalbetoAutomaticoAberturaRegistradora(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, RegistradoraAberturaVO registradoraAbertura)
        {
            usuario = EntityUtils.FillEntity(usuario, em
                , ExpressionList.New(
                      () => usuario.Id
                    , () => usuario.Nome
                )
            );

            // Loads the register, opening balance and opening date and time, which are exactly the
            // fields the message prints.
            registradoraAbertura = EntityUtils.FillEntity(registradoraAbertura, em
                , ExpressionList.New(
                      () => registradoraAbertura.Id
                    , () => registradoraAbertura.Registradora.Id
                    , () => registradoraAbertura.Registradora.Descricao
                    , () => registradoraAbertura.SaldoInicial
                    , () => registradoraAbertura.DataAbertura
                    , () => registradoraAbertura.HoraAbertura
                )
            );

            var registradora = registradoraAbertura.Registradora;
            // The date and time come from separate fields, DataAbertura and HoraAbertura, each
            // with its own formatter.
            var mensagem = $"Abert. Reg[{registradora.Id:0}-{registradora.Descricao}]. Saldo R${registradoraAbertura.SaldoInicial:0.00}. Abert[{registradoraAbertura.Id:0}]. Usu[{usuario.Id:0}-{usuario.Nome}]. Emp[{empresa.Id:0}]. { FormaterUtils.FormatDate(registradoraAbertura.DataAbertura)  } { FormaterUtils.FormatTime(registradoraAbertura.HoraAbertura) }";
            return InserirRalbetoAutomaticoParaEnvio(em, empresa, usuario, mensagem);
        }

        /// <summary>
        /// Closing alert in its own transaction. A failure rolls back and rethrows, so no RALBETO is
        /// queued.
        /// </summary>
        public static RalbetoVO InserirRalbetoAutomaticoEncerramentoRegistradora(EmpresaVO empresa, UsuarioVO usuario, RegistradoraAberturaVO registradoraAbertura)
        {
            RalbetoVO ralbeto;
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();
                    // The manager-taking overload does the fill, balance lookup and insert, all
                    // inside this one transaction.
                    ralbeto = InserirRalbetoAutomaticoEncerramentoRegistradora(em, empresa, usuario, registradoraAbertura);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return ralbeto;
        }

        public static RalbetoVO InserirRalbetoAutomaticoEncerramentoRegistradora(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, RegistradoraAberturaVO registradoraAbertura)
        {
            usuario = EntityUtils.FillEntity(usuario, em
                , ExpressionList.New(
                      () => usuario.Id
                    , () => usuario.Nome
                )
            );

            // Only closing date and time are loaded here. The amount printed for the close is
            // computed on the next lines instead.
            registradoraAbertura = EntityUtils.FillEntity(registradoraAbertura, em
                , ExpressionList.New(
                      () => registradoraAbertura.Id
                    , () => registradoraAbertura.Registradora.Id
                    , () => registradoraAbertura.Registradora.Descricao
                    , () => registradoraAbertura.DataEncerramento
                    , () => registradoraAbertura.HoraEncerramento
                )
            );

            var registradora = registradoraAbertura.Registradora;
            // The final balance comes from RegistradoraBusiness.GetSaldoAbertura, computed through
            // the same manager, rather than from a stored field.
            var saldoFinal = Financeiro.Registradora.RegistradoraBusiness.GetSaldoAbertura(em, registradoraAbertura);

            var mensagem = $"Encerr. Reg[{registradora.Id:0}-{registradora.Descricao}]. Saldo R${saldoFinal:0.00}. Abert[{registradoraAbertura.Id:0}]. Usu[{usuario.Id:0}-{usuario.Nome}]. Emp[{empresa.Id:0}]. { FormaterUtils.FormatDate(registradoraAbertura.DataEncerramento) } { FormaterUtils.FormatTime(registradoraAbertura.HoraEncerramento) }";
            // Same common path as the other alerts, so an unconfigured phone or service throws
            // and, in the standalone overload, rolls back.
            return InserirRalbetoAutomaticoParaEnvio(em, empresa, usuario, mensagem);
        }
    }
}
