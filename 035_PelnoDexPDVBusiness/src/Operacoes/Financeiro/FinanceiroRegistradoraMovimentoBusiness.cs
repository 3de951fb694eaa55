/*
 * Manages cash-register session records and the movement rows tied to them: opening, conference
 * and closing, the credits and debits posted by sales, receipts, top-ups and withdrawals, and the
 * flags that track export of openings and closings. Many reads come in pairs. An overload without
 * an entity manager creates one through EntityManagerHelper, disposes it with using, and delegates
 * to the overload that takes an IEntityManager, so callers doing several steps in one unit of work
 * can pass their own manager. EfetuarAbertura creates an opening only after checking for unclosed
 * openings. EfetuarConferencia then records the counted amounts in a closing row with its own
 * operation, and ConfirmarEncerramento marks the opening closed using that operation's time, so it
 * must come after the conference. Export runs in two stages: the opening's Exportada flag first,
 * then the closing's Exportado flag, and ContemEncerramentoNaoExportado only counts a closing once
 * its opening is both closed and exported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Base;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.BusinessResult;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Abastecimento;
using PelnoDex.PDV.Business.Operacoes.Generic;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Business.Operacoes.Financeiro
{
    /// <summary>
    /// Stateless static class whose only fields are the two message constants, so every member
    /// works through its arguments and the database alone.
    /// </summary>
    public static class FinanceiroRegistradoraMovimentoBusiness
    {
        /// <summary>
        /// Format for the error raised when an unclosed opening blocks the request; {0} receives
        /// the register Id and {1} its DefaultText. EfetuarAbertura raises it when the operator
        /// already has an open session, and GetAberturaNaoEncerrada raises it when more than one
        /// unclosed row matches.
        /// </summary>
        public const string REGISTRADORA_COM_ABERTURA_EXCEPTION = "Registradora '{0}' ({1}) com encerramento não efetuado.";
        /// <summary>
        /// Same placeholders; raised by GetAberturaNaoEncerrada when no unclosed opening exists for
        /// the operator at the operator's register.
        /// </summary>
        public const string REGISTRADORA_SEM_ABERTURA_EXCEPTION = "Registradora '{0}' ({1}) com abertura não efetuada.";

        #region GetAberturaPorId
        /// <summary>
        /// Carrega a Abertura Registradora, cujo ID é passada por parâmetro.
        /// </summary>
        public static FinanceiroRegistradoraAberturaVO GetAberturaPorId(double aberturaId, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            // Owns a short-lived manager for this single read; callers already inside a unit of
            // work can call GetAberturaPoId directly.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetAberturaPoId(em, aberturaId, expressionsUsed);
            }
        }
        /// <summary>
        /// Shared primary-key loader used by the export helpers below. When expressionsUsed is null
        /// it selects the whole opening plus only the register's Id, so other register fields stay
        /// unfilled by default.
        /// </summary>
        public static FinanceiroRegistradoraAberturaVO GetAberturaPoId(IEntityManager em, double aberturaId, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            var abertura = new FinanceiroRegistradoraAberturaVO();
            expressionsUsed = expressionsUsed ?? ExpressionList.New(() => abertura, () => abertura.Registradora.Id);

            // Filters on abertura.Id equal to aberturaId; callers such as the export helpers treat
            // a null result as a missing opening.
            return EntityUtils.GetEntityByCriteria<FinanceiroRegistradoraAberturaVO>(em, abertura, expressionsUsed,
                DetachedCriteria.New(() => abertura.Id == aberturaId));
        }
        #endregion

        #region AberturaNaoEncerradaDeOutroOperador
        /// <summary>
        /// Verifica se existe alguma caixa aberto em uma registradora (No caso de uma empresa ter mais de uma
        /// registradora) para buscar a operação pela registradora
        /// de um operador diferente do que esta passado por parâmetro.
        /// </summary>
        public static FinanceiroRegistradoraAberturaVO AberturaNaoEncerradaDeOutroOperador(OperadorVO operador)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return AberturaNaoEncerradaDeOutroOperador(em, operador);
            }
        }
        /// <summary>
        /// Verifica se existe alguma caixa aberto em uma registradora (No caso de uma empresa ter mais de uma
        /// registradora) para buscar a operação pela registradora
        /// de um operador diferente do que esta passado por parâmetro.
        /// </summary>
        public static FinanceiroRegistradoraAberturaVO AberturaNaoEncerradaDeOutroOperador(IEntityManager em, OperadorVO operador)
        {
            // A null operator, or an operator without a register, short-circuits to null, so
            // EfetuarAbertura does not block such operators on this check.
            if (operador?.Registradora == null) return null;

            var abertura = new FinanceiroRegistradoraAberturaVO();

            // The filter is by operator only: it looks for any unclosed opening of another
            // operator at any register, not just the caller's register. Only the operator and
            // register ids and names and the opening time are loaded, which is what the message in
            // EfetuarAbertura reads.
            var maxResultCmd = QueryCommand.Of(em, abertura)
                .Select(() => abertura.Operador.Id, () => abertura.Operador.Nome,
                    () => abertura.Registradora.Id, () => abertura.Registradora.Descricao,
                    () => abertura.DataHoraAbertura)
                .Where(DetachedCriteria.New(() => abertura.Operador.Id != operador.Id, () => abertura.Encerrada == false))
                .OrderBy(OrderBy.New(() => abertura.Id))
                .Max(1);

            // Ordering by ascending Id with a one-row cap returns the lowest-Id match; with no
            // match the array is empty and FirstOrDefault yields null.
            var aberturaArray = maxResultCmd.ToArray<FinanceiroRegistradoraAberturaVO>();
            return aberturaArray.FirstOrDefault();
        }
        #endregion

        #region ContemAbertura
        /// <summary>
        /// Verifica no banco de dados, através do operador contido no ApplicationUser caso esteja logado,
        /// ou passado por parâmetro, caso esteja informado e carregado do BD.
        /// E se existe uma abertura caixa de registradora aberta, por esse mesmo operador,
        /// nessa mesma registradora, porém não encerrada (para a versão anterior a 01/12/2013).
        /// Já na versão atual (posterior a 01/12/2013), verifica se existe alguma caixa aberto
        /// em uma registradora (No caso de uma empresa ter mais de uma registradora)
        /// de um operador diferente do que esta passado por parâmetro.
        /// Caso isso aconteça, não deixa prosseguir enquanto o caixa da registradora
        /// que estiver aberto por um outro operador, seja encerrado.
        /// </summary>
        public static bool ContemAbertura(OperadorVO operador)
        {
            // Delegates with the operator's own register; the final overload can still fall back
            // to a database lookup when that register is null.
            return ContemAbertura(operador, operador.Registradora);
        }
        /// <summary>
        /// Verifica no banco de dados, através do operador contido no ApplicationUser caso esteja logado,
        /// ou passado por parâmetro, caso esteja informado e carregado do BD.
        /// E se existe uma abertura caixa de registradora aberta, por esse mesmo operador,
        /// nessa mesma registradora, porém não encerrada (para a versão anterior a 01/12/2013).
        /// Já na versão atual (posterior a 01/12/2013), verifica se existe alguma caixa aberto
        /// em uma registradora (No caso de uma empresa ter mais de uma registradora)
        /// de um operador diferente do que esta passado por parâmetro.
        /// Caso isso aconteça, não deixa prosseguir enquanto o caixa da registradora
        /// que estiver aberto por um outro operador, seja encerrado.
        /// </summary>
        public static bool ContemAbertura(OperadorVO operador, FinanceiroRegistradoraVO registradora)
        {
            // Opens and disposes a manager just for this existence check.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return ContemAbertura(em, operador, registradora);
            }
        }
        /// <summary>
        /// Verifica no banco de dados, através do operador contido no ApplicationUser caso esteja logado,
        /// ou passado por parâmetro, caso esteja informado e carregado do BD.
        /// E se existe uma abertura caixa de registradora aberta, por esse mesmo operador,
        /// nessa mesma registradora, porém não encerrada (para a versão anterior a 01/12/2013).
        /// Já na versão atual (posterior a 01/12/2013), verifica se existe alguma caixa aberto
        /// em uma registradora (No caso de uma empresa ter mais de uma registradora)
        /// de um operador diferente do que esta passado por parâmetro.
        /// Caso isso aconteça, não deixa prosseguir enquanto o caixa da registradora
        /// que estiver aberto por um outro operador, seja encerrado.
        /// </summary>
        public static bool ContemAbertura(IEntityManager em, OperadorVO operador)
        {
            // Same delegation as the one-argument form, but inside the caller's manager, which
            // EfetuarAbertura relies on.
            return ContemAbertura(em, operador, operador.Registradora);
        }
        /// <summary>
        /// Verifica no banco de dados, através do operador contido no ApplicationUser caso esteja logado,
        /// ou passado por parâmetro, caso esteja informado e carregado do BD.
        /// E se existe uma abertura caixa de registradora aberta, por esse mesmo operador,
        /// nessa mesma registradora, porém não encerrada (para a versão anterior a 01/12/2013).
        /// Já na versão atual (posterior a 01/12/2013), verifica se existe alguma caixa aberto
        /// em uma registradora (No caso de uma empresa ter mais de uma registradora)
        /// de um operador diferente do que esta passado por parâmetro.
        /// Caso isso aconteça, não traz uma exception, mas sim um retorno falso referente
        /// a essa verificação.
        /// </summary>
        public static bool ContemAbertura(IEntityManager em, OperadorVO operador, FinanceiroRegistradoraVO registradora)
        {
            // With no operator no opening can match, so the check answers false instead of
            // throwing.
            if (operador == null) return false;

            // Register resolution order: the explicit argument, then the operator's Registradora,
            // then a lookup by operator Id. For example, an operator loaded without a register is
            // still checked against the register the lookup returns; if that is null too, the
            // answer is false.
            registradora = registradora ?? operador.Registradora ?? FinanceiroRegistradoraBusiness.GetRegistradoraByOperadorId(em, operador.Id);
            if (registradora == null) return false;

            var aberturaVO = new FinanceiroRegistradoraAberturaVO();
            // Only Id is selected and at most one row is read, because the caller only needs to
            // know whether any unclosed opening exists for this exact register and operator pair.
            var maxResultCmd = QueryCommand.Of(em, aberturaVO)
                .Select(() => aberturaVO.Id)
                .Where(DetachedCriteria.New(() => aberturaVO.Registradora.Id == registradora.Id,
                                            () => aberturaVO.Operador.Id == operador.Id,
                                            () => aberturaVO.Encerrada == false))
                .Max(1);

            var arrayVO = maxResultCmd.ToArray<FinanceiroRegistradoraAberturaVO>();
            var entidadeVO = arrayVO.FirstOrDefault();

            // True when at least one row matched.
            return entidadeVO is not null;
        }
        #endregion

        #region EfetuarAbertura

        /// <summary>
        /// Creates a new opening inside the caller's manager without opening a transaction, so the
        /// caller must commit or roll back the operation and opening saves together. Both guard
        /// checks run before anything is written, so a rejected opening leaves no operation row
        /// behind.
        /// </summary>
        public static FinanceiroRegistradoraAberturaVO EfetuarAbertura(IEntityManager em, OperadorVO operador, decimal saldoInicial, string ipAdress, string hostName)
        {
            // Verifica se existe abertura de registradora não encerrada de outro operador
            if (AberturaNaoEncerradaDeOutroOperador(em, operador) is {} aberturaNaoEncerradaDeOutroOperador)
                throw new InvalidOperationException($"A registradora '{aberturaNaoEncerradaDeOutroOperador.Registradora.Id}' ({aberturaNaoEncerradaDeOutroOperador.Registradora.DefaultText}) possui uma abertura efetuada no dia {aberturaNaoEncerradaDeOutroOperador.DataHoraAbertura.FormatDate()}.\n\nÉ necessário encerrá-la primeiro.");

            //(para a versão após 01/12/2013), mesmo o operador fechando o caixa e logando novamente, ele não pode mais fazer uma nova abertura,
            //enquanto não for efetuado o encerramento pelo operador master.
            if (ContemAbertura(em, operador))
                throw new InvalidOperationException(string.Format(REGISTRADORA_COM_ABERTURA_EXCEPTION, operador.Registradora.Id, operador.Registradora.DefaultText));

            // The saved opening takes operador.Registradora directly, whatever register the
            // ContemAbertura check resolved.
            var registradora = operador.Registradora;

            // Each opening gets its own operation record whose description carries the register id
            // and text. The operation is saved first so the opening can point to it through
            // vo.Operacao.
            var operacao = OperacaoBusiness.GerarOperacao(operador, $"Abertura Registradora {registradora.Id} ({registradora.DefaultText})");

            // Salva a operação.
            em.Save(operacao);

            // Monta o objeto para inserção na tabela de abertura de registradora financeiro.
            var vo = new FinanceiroRegistradoraAberturaVO();
            vo.Registradora = registradora;
            vo.Operador = operador;
            // The opening time comes from DateTime.Now here, separately from whatever time the
            // operation record holds.
            vo.DataHoraAbertura = DateTime.Now;
            vo.SaldoInicial = saldoInicial;
            // Starts unexported; ConfirmarExportacaoAbertura later sets it to true together with
            // RegistradoraAberturaGestorId.
            vo.Exportada = false;
            // IP address and host name are stored exactly as the caller passes them.
            vo.IpAbertura = ipAdress;
            vo.NomePcAbertura = hostName;
            vo.Operacao = operacao;

            em.Save(vo);

            return vo;
        }
        #endregion

        #region EfetuarConferencia
        /// <summary>
        /// Records the counted totals per payment means for args.Abertura. Like EfetuarAbertura it
        /// works in the caller's manager, and it does not close the opening; ConfirmarEncerramento
        /// does that.
        /// </summary>
        public static FinanceiroRegistradoraEncerramentoVO EfetuarConferencia(RegistradoraEfetuaEncerramentoBusinessArgs args)
        {
            var em = args.EntityManager;

            var abertura = args.Abertura;
            // Operator and register come from the opening, not from the current user, so the new
            // operation is attributed to the operator who opened the session.
            var operador = abertura.Operador;
            var registradora = abertura.Registradora;

            // A new operation is generated and saved on every call, even when a closing row
            // already exists, so repeated conferences leave one operation per attempt and the
            // closing row points to the latest one.
            var operacao = OperacaoBusiness.GerarOperacao(operador, $"Encerramento Registradora {registradora.Id} ({registradora.DefaultText})");

            // Salva a operação.
            em.Save(operacao);

            var encerramento = new FinanceiroRegistradoraEncerramentoVO();
            // Looks for an existing closing of this opening, loading only its link to the opening.
            // When one is found, that same row is overwritten below, so each opening keeps a
            // single closing.
            encerramento = EntityUtils.GetEntityByCriteria<FinanceiroRegistradoraEncerramentoVO>(em, encerramento, ExpressionList.New(() => encerramento.Abertura.Id),
                DetachedCriteria.New(() => encerramento.Abertura.Id == abertura.Id));
            // No existing row was found, so a fresh object is started for Save to insert.
            encerramento ??= new FinanceiroRegistradoraEncerramentoVO();

            // Monta o objeto para inserção na tabela de encerramento de registradora financeiro.
            encerramento.ValorConferenciaDinheiro = args.ValorInformadoDinheiro;
            // Counted amounts are copied one to one from the arguments; note that
            // ValorInformadoCrediario goes into the Prazo field.
            encerramento.ValorConferenciaCartao = args.ValorInformadoCartao;
            encerramento.ValorConferenciaPrazo = args.ValorInformadoCrediario;
            encerramento.ValorConferenciaCheque = args.ValorInformadoCheque;
            encerramento.ValorConferenciaVale = args.ValorInformadoVale;
            encerramento.ValorConferenciaBoleto = args.ValorInformadoBoleto;
            encerramento.ValorConferenciaCredito = args.ValorInformadoCredito;
            encerramento.ValorConferenciaPix = args.ValorInformadoPix;
            encerramento.ValorConferenciaDeposito = args.ValorInformadoDeposito;
            encerramento.ValorConferenciaTroca = args.ValorInformadoTroca;
            // Abertura and Operacao are assigned after the lookup so they also apply to a reused
            // row.
            encerramento.Abertura = abertura;
            encerramento.Operacao = operacao;

            em.Save(encerramento);

            return encerramento;
        }
        /// <summary>
        /// Atualiza a data e hora de encerramento, bem como a que registradora foi encerrada, para o objeto de abertura passado por parâmetro.
        /// </summary>
        public static void ConfirmarEncerramento(IEntityManager em, FinanceiroRegistradoraEncerramentoVO encerramento)
        {
            // The closing must carry its Operacao, as EfetuarConferencia sets it, because the
            // closing time is taken from that operation's DataHora rather than from the clock.
            var abertura = encerramento.Abertura;

            // Atualiza o objeto para coerência da tabela de abertura de registradora financeiro.
            abertura.DataHoraEncerramento = encerramento.Operacao.DataHora;
            // Once Encerrada is true, the opening drops out of every unclosed-opening query in
            // this class, including the guards in EfetuarAbertura.
            abertura.Encerrada = true;

            // Only these two columns are named in the save, so an opening object loaded with few
            // columns can be passed in.
            em.Save(abertura, 
                () => abertura.DataHoraEncerramento,
                () => abertura.Encerrada);
        }
        #endregion

        #region GetEncerramento & GetAberturaEncerramento & GetAberturaConferencia
        /// <summary>
        /// The default columns are the whole closing, the opening id, and the register and operator
        /// ids and names; GetEntidadesDeEncerramentoParaExportacao uses this default.
        /// </summary>
        public static FinanceiroRegistradoraEncerramentoVO GetEncerramento(IEntityManager em, FinanceiroRegistradoraAberturaVO abertura, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            var encerramento = new FinanceiroRegistradoraEncerramentoVO();

            expressionsUsed = expressionsUsed ?? ExpressionList.New(
                () => encerramento, () => encerramento.Abertura.Id,
                () => encerramento.Abertura.Registradora.Id, () => encerramento.Abertura.Registradora.Descricao,
                () => encerramento.Abertura.Operador.Id, () => encerramento.Abertura.Operador.Nome);
            // Matched by the opening id; callers treat a null result as "no closing recorded yet".
            encerramento = EntityUtils.GetEntityByCriteria<FinanceiroRegistradoraEncerramentoVO>(em, encerramento, expressionsUsed,
                DetachedCriteria.New(() => encerramento.Abertura.Id == abertura.Id));

            return encerramento;
        }
        public static FinanceiroRegistradoraAberturaVW GetAberturaConferencia(OperadorVO operador, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetAberturaConferencia(em, operador, expressionsUsed);
            }
        }
        /// <summary>
        /// Resolves the operator's single unclosed opening, loading only its Id, and reads the
        /// conference view for it. GetAberturaNaoEncerrada throws when there is no such opening or
        /// more than one, so those cases surface as exceptions here.
        /// </summary>
        public static FinanceiroRegistradoraAberturaVW GetAberturaConferencia(IEntityManager em, OperadorVO operador, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            var abertura = new FinanceiroRegistradoraAberturaVO();
            abertura = GetAberturaNaoEncerrada(em, operador, ExpressionList.New(() => abertura.Id));

            return GetAberturaConferencia(em, abertura, expressionsUsed);
        }
        /// <summary>
        /// Reads the view row that shares the opening's primary key. The key values come from the
        /// opening cast to ManagedEntity, so the opening passed in must be a managed entity with
        /// its key loaded. When expressionsUsed is null, column choice is left to
        /// GetEntityByCriteria.
        /// </summary>
        public static FinanceiroRegistradoraAberturaVW GetAberturaConferencia(IEntityManager em, FinanceiroRegistradoraAberturaVO abertura, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            var aberturaConferencia = new FinanceiroRegistradoraAberturaVW();
            aberturaConferencia = EntityUtils.GetEntityByCriteria<FinanceiroRegistradoraAberturaVW>(em, aberturaConferencia, expressionsUsed,
				DetachedCriteria.NewFromKeys<FinanceiroRegistradoraAberturaVW>(aberturaConferencia, ((Veltatec.Data.Framework.Manager.ManagedEntity)abertura).PrimaryKey));

            return aberturaConferencia;
        }

        /// <summary>
        /// Reads the same view as the conference method, but matches Id against abertura.Id instead
        /// of the managed primary key, so an opening object with only its Id set is enough.
        /// </summary>
        public static FinanceiroRegistradoraAberturaVW GetAberturaEncerramento(IEntityManager em, FinanceiroRegistradoraAberturaVO abertura, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            var aberturaEncerramento = new FinanceiroRegistradoraAberturaVW();
            aberturaEncerramento = EntityUtils.GetEntityByCriteria<FinanceiroRegistradoraAberturaVW>(em, aberturaEncerramento, expressionsUsed,
                DetachedCriteria.New(() => aberturaEncerramento.Id == abertura.Id));

            return aberturaEncerramento;
        }
        #endregion

        #region GetMovimentacaoPorOperacaoId & GetRegistradoraVendasTotaisCollection
        /// <summary>
        /// Busca a movimentação de uma venda de acordo com um ID de operação passado por parâmetro.
        /// Apenas informações da chave são recuperadas.
        /// </summary>
        public static FinanceiroRegistradoraMovimentacaoVO GetMovimentacaoPorOperacaoId(double operacaoId, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            // Opens and disposes a manager for one lookup by operation.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetMovimentacaoByOperacaoId(em, operacaoId, expressionsUsed);
            }
        }
        /// <summary>
        /// Busca a movimentação de uma venda de acordo com um ID de operação passado por parâmetro.
        /// Apenas informações da chave são recuperadas.
        /// </summary>
        public static FinanceiroRegistradoraMovimentacaoVO GetMovimentacaoByOperacaoId(IEntityManager em, double operacaoId, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            // Default columns load the movement, its operation and opening ids, and the opening's
            // operator, register, export flag and RegistradoraAberturaGestorId.
            var movimento = new FinanceiroRegistradoraMovimentacaoVO();

            if (expressionsUsed == null)
                expressionsUsed = ExpressionList.New(() => movimento.Id,
                                                     () => movimento.Operacao.Id,
                                                     () => movimento.Abertura.Id,
                                                     () => movimento.Abertura.Operador.Id,
                                                     () => movimento.Abertura.Registradora.Id,
                                                     () => movimento.Abertura.Exportada,
                                                     () => movimento.Abertura.RegistradoraAberturaGestorId);

            // If several movements share the operation, only the first one returned is kept; with
            // none, the result is null.
            return em.GetAllArray<FinanceiroRegistradoraMovimentacaoVO>(movimento, expressionsUsed,
                DetachedCriteria.New(() => movimento.Operacao.Id == operacaoId)).FirstOrDefault();
        }
        /// <summary>
        /// Busca as movimentações das vendas da operação do caixa passado como parâmetro.
        /// Essa movimentação é plotada no relatório de detalhamento de venda no encerramento da registradora.
        /// </summary>
        public static IList<FinanceiroRegistradoraMovimentacaoVW> GetMovimentacaoVendaCollection(IEntityManager em, double registradoraAberturaId, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            // Only credit movements of one opening are read. Sorting by cost-centre group and then
            // movement id keeps the rows of each group together for the report.
            var movimentacao = new FinanceiroRegistradoraMovimentacaoVW();

            if (expressionsUsed == null)
                expressionsUsed = ExpressionList.New(
                    () => movimentacao.RegistradoraAberturaId,
                    () => movimentacao.NumeroDocumento, () => movimentacao.VendaId, () => movimentacao.NumCOO,
                    () => movimentacao.CentroCustoId, () => movimentacao.CentroCustoDescricao, () => movimentacao.CentroCustoGrupo,
                    () => movimentacao.Valor,
                    () => movimentacao.ClienteId, () => movimentacao.ClienteNomeRazao);

            // The Credito type filter means sale change and withdrawals, which are posted as
            // debits, do not appear in this list.
            return em.GetAllList<FinanceiroRegistradoraMovimentacaoVW>(movimentacao, OrderBy.NewArray(() => movimentacao.CentroCustoGrupo, () => movimentacao.RegistradoraMovimentacaoId), expressionsUsed,
                DetachedCriteria.New(() => movimentacao.RegistradoraAberturaId == registradoraAberturaId, () => movimentacao.Tipo == FinanceiroRegistradoraTipoMovimentacaoEnum.Credito)
                );
        }
        /// <summary>
        /// Retorna o total das vendas apresentando o valor integral e o valor bruto dos meios de pagtos.
        /// Cada registro representa um meio de pagamento com o respectivo total de vendas.
        /// Essa movimentação é plotada no relatório de Outras Vendas no encerramento da registradora.
        /// </summary>
        public static IList<FinanceiroRegistradoraVendasTotaisVW> GetRegistradoraVendasTotaisCollection(IEntityManager em, double registradoraAberturaId)
        {
            // Returns one row per payment means as the view aggregates them, sorted by
            // MeioPagamentoId. The column list is fixed, so callers cannot narrow it.
            var registradoraVendasTotais = new FinanceiroRegistradoraVendasTotaisVW();

            return em.GetAllArray<FinanceiroRegistradoraVendasTotaisVW>(registradoraVendasTotais, OrderBy.New(() => registradoraVendasTotais.MeioPagamentoId),
                ExpressionList.New(() => registradoraVendasTotais.RegistradoraAberturaId,
                                   () => registradoraVendasTotais.MeioPagamentoId, () => registradoraVendasTotais.MeioPagamentoDescricao,
                                   () => registradoraVendasTotais.OperadoraCartaoId, () => registradoraVendasTotais.OperadoraCartaoDescricao,
                                   () => registradoraVendasTotais.IsTef, () => registradoraVendasTotais.IsCartaoCredito, () => registradoraVendasTotais.IsPix, () => registradoraVendasTotais.IsPixDinamico,
                                   () => registradoraVendasTotais.Contador,
                                   () => registradoraVendasTotais.Valor,
                                   () => registradoraVendasTotais.ValorBruto),
                DetachedCriteria.New(() => registradoraVendasTotais.RegistradoraAberturaId == registradoraAberturaId));
        }
        #endregion

        #region GetUltimaAberturaEncerrada & GetUltimaAberturaEncerradaPorOperador & GetUltimaAberturaNaoEncerrada & GetAberturaNaoEncerrada
        public static FinanceiroRegistradoraAberturaVO GetUltimaAberturaEncerrada(IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetUltimaAberturaEncerrada(em, expressionsUsed);
            }
        }
        /// <summary>
        /// Returns the latest closed opening across all registers and operators by highest Id, or
        /// null when there is none. A null expressionsUsed leaves the column choice to em.Query.
        /// </summary>
        public static FinanceiroRegistradoraAberturaVO GetUltimaAberturaEncerrada(IEntityManager em, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            var abertura = new FinanceiroRegistradoraAberturaVO();

            var aberturaArray = em.Query(abertura, expressionsUsed,
                DetachedCriteria.New(() => abertura.Encerrada == true), OrderByDesc.New(() => abertura.Id), skip: 0, max: 1).ToArray<FinanceiroRegistradoraAberturaVO>();

            return aberturaArray.FirstOrDefault();
        }
        /// <summary>
        /// Loads the latest closed opening of this operator at the operator's register.
        /// operador.Registradora must be set, because the filter reads its Id.
        /// </summary>
        public static FinanceiroRegistradoraAberturaVO GetUltimaAberturaEncerradaPorOperador(OperadorVO operador)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var abertura = new FinanceiroRegistradoraAberturaVO();
                abertura = em.Query(abertura, ExpressionList.New(() => abertura.Registradora.Id, () => abertura.Operador.Id, () => abertura.DataHoraAbertura,
                                                                 () => abertura.SaldoInicial, () => abertura.IpAbertura),
                    DetachedCriteria.New(() => abertura.Registradora.Id == operador.Registradora.Id, () => abertura.Operador.Id == operador.Id, () => abertura.Encerrada == true), OrderByDesc.New(() => abertura.Id), skip: 0, max: 1).ToArray<FinanceiroRegistradoraAberturaVO>().FirstOrDefault();

                // When the operator has no earlier closed session, a placeholder carrying only the
                // operator and register is returned, so this method never hands back null.
                if (abertura == null)
                {
                    abertura = new FinanceiroRegistradoraAberturaVO();
                    abertura.Operador = operador;
                    abertura.Registradora = operador.Registradora;
                }

                return abertura;
            }
        }
        public static FinanceiroRegistradoraAberturaVO GetUltimaAberturaNaoEncerrada(IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetUltimaAberturaNaoEncerrada(em, expressionsUsed);
            }
        }
        /// <summary>
        /// Returns the latest unclosed opening of any register or operator by highest Id, or null
        /// when every opening is closed.
        /// </summary>
        public static FinanceiroRegistradoraAberturaVO GetUltimaAberturaNaoEncerrada(IEntityManager em, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            var abertura = new FinanceiroRegistradoraAberturaVO();

            var aberturaArray = em.Query(abertura, expressionsUsed,
                DetachedCriteria.New(() => abertura.Encerrada == false), OrderByDesc.New(() => abertura.Id), skip: 0, max: 1).ToArray<FinanceiroRegistradoraAberturaVO>();

            return aberturaArray.FirstOrDefault();
        }
        /// <summary>
        /// Carrega a abertura que ainda não foi encerrada através do operador passado por parâmetro.
        /// Verifica a registradora e somente a registradora desse operador que não esteja encerrada, para realizar essa consulta.
        /// Se n existir, dispara uma exception.
        /// Apenas as colunas principais do VO são recuperadas.
        /// </summary>
        public static FinanceiroRegistradoraAberturaVO GetAberturaNaoEncerrada(OperadorVO operador, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetAberturaNaoEncerrada(em, operador, expressionsUsed);
            }
        }
        /// <summary>
        /// Carrega a abertura que ainda não foi encerrada através do operador passado por parâmetro.
        /// Verifica a registradora e somente a registradora desse operador que não esteja encerrada, para realizar essa consulta.
        /// Se n existir, dispara uma exception.
        /// Apenas as colunas principais do VO são recuperadas.
        /// </summary>
        public static FinanceiroRegistradoraAberturaVO GetAberturaNaoEncerrada(IEntityManager em, OperadorVO operador, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            // Both operador and its Registradora must be non-null, since both are read before the
            // query runs.
            var registradora = operador.Registradora;

            var abertura = new FinanceiroRegistradoraAberturaVO();

            expressionsUsed = expressionsUsed ?? ExpressionList.New(() => abertura.Id, () => abertura.Registradora.Id, () => abertura.Registradora.Descricao,
                () => abertura.Operador.Id, () => abertura.Operador.Nome, 
                () => abertura.SaldoInicial, () => abertura.DataHoraAbertura, () => abertura.Exportada, () => abertura.RegistradoraAberturaGestorId);

            // The cap is two rows rather than one so a duplicate unclosed opening can be detected
            // without reading every row.
            var maxResultCmd = QueryCommand.Of(em, abertura).Select(expressionsUsed)
                .Where(DetachedCriteria.New(() => abertura.Registradora.Id == registradora.Id, () => abertura.Operador.Id == operador.Id,
                () => abertura.Encerrada == false))
                .Max(2);

            var aberturaArray = maxResultCmd.ToArray<FinanceiroRegistradoraAberturaVO>();
            // Zero rows raise REGISTRADORA_SEM_ABERTURA_EXCEPTION and two rows raise
            // REGISTRADORA_COM_ABERTURA_EXCEPTION; only exactly one row reaches the return.
            if (aberturaArray.Length == 0)
                throw new InvalidOperationException(string.Format(REGISTRADORA_SEM_ABERTURA_EXCEPTION, registradora.Id, registradora.DefaultText));
            if (aberturaArray.Length > 1)
                throw new InvalidOperationException(string.Format(REGISTRADORA_COM_ABERTURA_EXCEPTION, registradora.Id, registradora.DefaultText));

            var abertura1 = aberturaArray.FirstOrDefault();

            return abertura1;
        }
        public static FinanceiroRegistradoraAberturaVO GetQualquerAberturaNaoEncerrada(IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetQualquerAberturaNaoEncerrada(em, expressionsUsed);
            }
        }
        /// <summary>
        /// Has no operator or register filter and no ordering, so when several openings are
        /// unclosed, which one comes back depends on the database. Returns null when none is
        /// unclosed.
        /// </summary>
        public static FinanceiroRegistradoraAberturaVO GetQualquerAberturaNaoEncerrada(IEntityManager em, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            var abertura = new FinanceiroRegistradoraAberturaVO();

            expressionsUsed = expressionsUsed ?? ExpressionList.New(() => abertura.Id, () => abertura.Registradora.Id, () => abertura.Registradora.Descricao,
                () => abertura.Operador.Id, () => abertura.Operador.Nome,
                () => abertura.SaldoInicial, () => abertura.DataHoraAbertura, () => abertura.Exportada, () => abertura.RegistradoraAberturaGestorId);

            var maxResultCmd = QueryCommand.Of(em, abertura).Select(expressionsUsed)
                .Where(DetachedCriteria.New(() => abertura.Encerrada == false))
                .Max(1);

            return maxResultCmd.ToArray<FinanceiroRegistradoraAberturaVO>().FirstOrDefault();
        }
        public static FinanceiroRegistradoraAberturaVO GetAberturaNaoEncerradaCasoHouver(OperadorVO operador, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetAberturaNaoEncerradaCasoHouver(em, operador, expressionsUsed);
            }
        }
        /// <summary>
        /// Runs the same query as GetAberturaNaoEncerrada, but returns null instead of throwing.
        /// Zero rows and two rows both give null, so callers cannot tell a missing opening from a
        /// duplicate.
        /// </summary>
        public static FinanceiroRegistradoraAberturaVO GetAberturaNaoEncerradaCasoHouver(IEntityManager em, OperadorVO operador, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            var registradora = operador.Registradora;

            var abertura = new FinanceiroRegistradoraAberturaVO();

            expressionsUsed = expressionsUsed ?? ExpressionList.New(() => abertura.Id, () => abertura.Registradora.Id, () => abertura.Registradora.Descricao,
                () => abertura.Operador.Id, () => abertura.Operador.Nome,
                () => abertura.SaldoInicial, () => abertura.DataHoraAbertura, () => abertura.Exportada, () => abertura.RegistradoraAberturaGestorId);

            var maxResultCmd = QueryCommand.Of(em, abertura).Select(expressionsUsed)
                .Where(DetachedCriteria.New(() => abertura.Registradora.Id == registradora.Id, () => abertura.Operador.Id == operador.Id,
                () => abertura.Encerrada == false))
                .Max(2);

            var aberturaArray = maxResultCmd.ToArray<FinanceiroRegistradoraAberturaVO>();
            if (aberturaArray.Length == 1)
                return aberturaArray[0];

            return null;
        }
        #endregion

        #region GetGetEntidadesDeAberturaParaExportacao & GetEntidadesDeEncerramentoParaExportacao & GetRegistradoraAberturaOuEncerramentoNaoExportados

        /// <summary>
        /// Builds the set of entities sent when exporting an opening: the opening itself,
        /// optionally followed by its initial fuel meter readings.
        /// </summary>
        public static HashSet<PdvEntity> GetGetEntidadesDeAberturaParaExportacao(double aberturaId, bool isExportarAbastecimento)
        {
            var entities = new HashSet<PdvEntity>();

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var abertura = new FinanceiroRegistradoraAberturaVO();
                // Columns are listed explicitly, including closing time, flags and machine fields,
                // so the exported opening carries them; Operador and Registradora come with their
                // Id only.
                abertura = GetAberturaPoId(em, aberturaId, ExpressionList.New(() => abertura.Id, () => abertura.Registradora.Id, () => abertura.Operador.Id,
                    () => abertura.SaldoInicial, () => abertura.DataHoraAbertura, () => abertura.DataHoraEncerramento, () => abertura.Encerrada,
                    () => abertura.Exportada, () => abertura.RegistradoraAberturaGestorId, () => abertura.IpAbertura, () => abertura.NomePcAbertura));

                // A missing opening yields an empty set, not null.
                if (abertura == null) return entities;

                entities.Add(abertura);

                // When fuel export is off, only the opening is exported.
                if (!isExportarAbastecimento) return entities;

                var encerranteLeituraInicial = AbastecimentoBusiness.GetAbastecimentoEncerranteLeituraInicialCollecton(em, abertura);
                foreach (var entidade in encerranteLeituraInicial)
                    entities.Add(entidade);

                return entities;
            }
        }
        /// <summary>
        /// Builds the export set for a closing: the opening, its closing and, optionally, the
        /// opening's fuel movements.
        /// </summary>
        public static HashSet<PdvEntity> GetEntidadesDeEncerramentoParaExportacao(double aberturaId, bool isExportarAbastecimento)
        {
            var entities = new HashSet<PdvEntity>();

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                // Uses GetAberturaPoId's default column set, not the explicit list used by the
                // opening export.
                var abertura = GetAberturaPoId(em, aberturaId);
                if (abertura == null) return entities;

                var encerramento = GetEncerramento(em, abertura);
                // An opening without a closing row yields an empty set, so neither entity is
                // exported until the conference has been recorded.
                if (encerramento == null) return entities;

                entities.Add(abertura);
                entities.Add(encerramento);

                if (!isExportarAbastecimento) return entities;

                // With fuel export enabled, the fuel movements of the opening are added after the
                // two financial entities.
                var movimentacao = AbastecimentoBusiness.GetAbastecimentoMovimentacaoCollection(em, abertura);
                foreach (var entidade in movimentacao)
                    entities.Add(entidade);

                return entities;
            }
        }

        public static IList<RegistradoraAberturaOuEncerramentoNaoExportado> 
            GetRegistradoraAberturaOuEncerramentoNaoExportados()
        {
            var entities = new List<RegistradoraAberturaOuEncerramentoNaoExportado>();

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                // Reads the pending-export list from a stored procedure called with no parameters;
                // each row names one opening with its closed and export flags.
                using (var dataReader = DataUtils.ExecuteProcedureReader(em, "SpOpr_FinanceiroRegistradoraAberturaOuEncerramentoExportar", null))
                {
                    while (dataReader.Read())
                    {
                        var registradoraAberturaId = Convert.ToDouble(dataReader["cRegistradoraAbertura"]);
                        var isEncerrada = Convert.ToBoolean(dataReader["Encerrada"]);
                        var isAberturaExportada = Convert.ToBoolean(dataReader["AberturaExportada"]);
                        var isEncerramentoExportado = Convert.ToBoolean(dataReader["EncerramentoExportado"]);
                        entities.Add(new RegistradoraAberturaOuEncerramentoNaoExportado()
                        {
                            RegistradoraAberturaId = registradoraAberturaId,
                            IsEncerrada = isEncerrada,
                            IsAberturaExportada = isAberturaExportada,
                            IsEncerramentoExportado = isEncerramentoExportado
                        });
                    }
                }
            }

            return entities;
        }

        #endregion

        #region IsRegistradoraAberturaExportada & ContemAberturaNaoExportada & ContemEncerramentoNaoExportada
        public static bool IsRegistradoraAberturaExportada(double aberturaId)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var aberturaVO = new FinanceiroRegistradoraAberturaVO();
                // The query matches only while the opening with this Id still has Exportada false,
                // and the method returns whatever DataUtils.Any reports for that query.
                var queryCmd = em.Query(aberturaVO, ExpressionList.New(() => aberturaVO.Id),
                    DetachedCriteria.New(() => aberturaVO.Id == aberturaId, () => aberturaVO.Exportada == false), skip: 0, max: 1);
                return DataUtils.Any(em, queryCmd);
            }
        }

        public static bool ContemAberturaNaoExportada()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var aberturaVO = new FinanceiroRegistradoraAberturaVO();
                // True as soon as any opening is unexported. The descending sort and one-row cap
                // only decide which row is read, not the answer.
                var queryCmd = em.Query(aberturaVO, ExpressionList.New(() => aberturaVO.Id), DetachedCriteria.New(() => aberturaVO.Exportada == false), 
                    OrderByDesc.New(() => aberturaVO.Id), skip: 0, max: 1);

                var aberturaArray = queryCmd.ToArray<FinanceiroRegistradoraAberturaVO>();
                
                return aberturaArray.Length != 0;
            }
        }
        public static bool ContemEncerramentoNaoExportado()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var encerramentoVO = new FinanceiroRegistradoraEncerramentoVO();
                // A closing counts as pending only when its opening is both closed and already
                // exported and the closing itself is not; a closing whose opening is still
                // unexported is not counted.
                var detachedCriteria = DetachedCriteria.New(
                    () => encerramentoVO.Abertura.Encerrada == true, 
                    () => encerramentoVO.Abertura.Exportada == true, 
                    () => encerramentoVO.Exportado == false);
                var queryCmd = em.Query(encerramentoVO, ExpressionList.New(() => encerramentoVO.Abertura.Id), 
                    detachedCriteria, OrderByDesc.New(() => encerramentoVO.Abertura.Id), skip: 0, max: 1);

                var encerramentoArray = queryCmd.ToArray<FinanceiroRegistradoraEncerramentoVO>();

                return encerramentoArray.Length != 0;
            }
        }
        #endregion

        #region ConfirmarExportacaoAbertura & ConfirmarExportacaoEncerramento

        public static void ConfirmarExportacaoAbertura(FinanceiroRegistradoraAberturaVO abertura, double? registradoraAberturaGestorId)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    // Runs in its own manager and transaction; on any failure it rolls back and
                    // rethrows the original exception.
                    em.BeginTransaction();

                    // The flags are set on the caller's object before saving, so after a rollback
                    // the in-memory opening still shows the new values.
                    abertura.Exportada = true;
                    abertura.RegistradoraAberturaGestorId = registradoraAberturaGestorId;
                    // Only the two export columns are written.
                    em.Save(abertura, () => abertura.Exportada, () => abertura.RegistradoraAberturaGestorId);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static void ConfirmarExportacaoEncerramento(double aberturaId)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // This closing object only serves as a template for the update: Abertura gets
                    // a loaded stub with the given id, and Exportado is set to true so Set can
                    // read it.
                    var encerramento = new FinanceiroRegistradoraEncerramentoVO() { Abertura = EntityUtils.NewLoaded<FinanceiroRegistradoraAberturaVO>(aberturaId), Exportado = true };
                    // Only Exportado is set, and rows are matched by opening id, so with one
                    // closing per opening exactly that row changes; with no matching row nothing
                    // changes.
                    var update = UpdateCommand.Update(em, encerramento, true).Set(() => encerramento.Exportado)
                                                                             .Where(DetachedCriteria.New(() => encerramento.Abertura.Id == aberturaId));
                    update.Execute();

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns launch-view rows whose Id equals the opening's Id, sorted by cost-centre group;
        /// the opening only needs its Id set.
        /// </summary>
        public static IList<FinanceiroRegistradoraLancamentoVW> GetRegistradoraLancamentoCollection(IEntityManager em, FinanceiroRegistradoraAberturaVO abertura)
        {
            var lancamento = new FinanceiroRegistradoraLancamentoVW();

            return em.GetAllArray<FinanceiroRegistradoraLancamentoVW>(
                lancamento, OrderBy.New(() => lancamento.CentroCustoGrupo), DetachedCriteria.New(() => lancamento.Id == abertura.Id));
        }

        /// <summary>
        /// Answers whether the cash the system has computed for the operator's open session has
        /// reached the withdrawal threshold. A missing operator or register gives false without
        /// touching the database.
        /// </summary>
        public static bool ContemSangriaDinheiroComValorMinimoPendente(OperadorVO operador, decimal limiteMinimoEfetuarSangriaValor)
        {
            if (operador == null || operador.Registradora == null)
                return false;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var abertura = new FinanceiroRegistradoraAberturaVO();
                // Same existence query as ContemAbertura, except the register comes only from the
                // operator, with no database fallback.
                var maxResultCmd = QueryCommand.Of(em, abertura)
                    .Select(() => abertura.Id)
                    .Where(DetachedCriteria.New(() => abertura.Registradora.Id == operador.Registradora.Id,
                                                () => abertura.Operador.Id == operador.Id,
                                                () => abertura.Encerrada == false))
                    .Max(1);

                var arrayVO = maxResultCmd.ToArray<FinanceiroRegistradoraAberturaVO>();
                abertura = arrayVO.FirstOrDefault();
                if (abertura == null) 
                    return false;

                var aberturaConferencia = new FinanceiroRegistradoraAberturaVW();
                // Reads only ValorCalculadoDinheiro from the conference view, matched on the
                // opening's primary key.
                aberturaConferencia = GetAberturaConferencia(em, abertura, ExpressionList.New(() => aberturaConferencia.ValorCalculadoDinheiro));

                // Example: with a threshold of 500.00, a computed 520.00 gives true and 499.99
                // gives false; an equal value counts as reached. No view row gives false.
                return aberturaConferencia != null && aberturaConferencia.ValorCalculadoDinheiro >= limiteMinimoEfetuarSangriaValor;
            }
        }

        #region IncluirMovimentacaoCredito & IncluirMovimentacaoDebito & IncluirMovimentacaoSuprimento & IncluirMovimentacaoRecebimento & IncluirMovimentacaoRecargaCelular & IncluirMovimentacaoSangria
        /// <summary>
        /// Posts an incoming movement through the caller's manager. meioPagamento must be non-null,
        /// because its flags are copied one by one onto the movement.
        /// </summary>
        public static void IncluirMovimentacaoCredito(IEntityManager em, FinanceiroRegistradoraAberturaVO abertura, FinanceiroCentroCustoVO centroCusto, FinanceiroMeioPagamentoVO meioPagamento, int numCoo, decimal valor, string numeroDocumento, string obs,
            VendaVO venda = null, ClienteVO cliente = null)
        {
            var mov = new FinanceiroRegistradoraMovimentacaoVO();
            // The time is the moment of posting, not the time of the sale.
            mov.DataHora = DateTime.Now;
            mov.Abertura = abertura;
            mov.CentroCusto = centroCusto;
            mov.NumCOO = numCoo;
            mov.NumeroDocumento = numeroDocumento;
            mov.Credito = valor;

            mov.IsDinheiro = meioPagamento.Dinheiro;
            // Card and TEF payments share the single IsCartao flag, so the movement cannot tell
            // them apart.
            mov.IsCartao = meioPagamento.Cartao || meioPagamento.TEF;
            mov.IsCheque = meioPagamento.Cheque;
            mov.IsPrazo = meioPagamento.Prazo;
            mov.IsVale = meioPagamento.Vale;
            mov.IsBoleto = meioPagamento.Boleto;
            mov.IsCredito = meioPagamento.Credito;
            mov.IsPix = meioPagamento.Pix;
            mov.IsDeposito = meioPagamento.Deposito;
            mov.IsTroca = meioPagamento.Troca;
            // Observations are stored in upper case, and null or empty text is stored as null; for
            // example, "venda pix" becomes "VENDA PIX".
            mov.Observacoes = !string.IsNullOrEmpty(obs) ? obs.ToUpper() : null;
            mov.Venda = venda;
            mov.Cliente = cliente;

            em.Save(mov);
        }

        /// <summary>
        /// Mirror of IncluirMovimentacaoCredito that writes the value into Debito;
        /// IncluirMovimentacaoVendaPagamento uses it for change given back in cash.
        /// </summary>
        public static void IncluirMovimentacaoDebito(IEntityManager em, FinanceiroRegistradoraAberturaVO abertura, FinanceiroCentroCustoVO centroCusto, FinanceiroMeioPagamentoVO meioPagamento, int numCoo, decimal valor, string numeroDocumento, string obs,
            VendaVO venda = null, ClienteVO cliente = null)
        {
            var mov = new FinanceiroRegistradoraMovimentacaoVO();
            mov.DataHora = DateTime.Now;
            mov.Abertura = abertura;
            mov.CentroCusto = centroCusto;
            mov.NumCOO = numCoo;
            mov.NumeroDocumento = numeroDocumento;
            // The value goes into Debito only; Credito is left unset on this movement.
            mov.Debito = valor;

            mov.IsDinheiro = meioPagamento.Dinheiro;
            mov.IsCartao = meioPagamento.Cartao || meioPagamento.TEF;
            mov.IsCheque = meioPagamento.Cheque;
            mov.IsPrazo = meioPagamento.Prazo;
            mov.IsVale = meioPagamento.Vale;
            mov.IsBoleto = meioPagamento.Boleto;
            mov.IsCredito = meioPagamento.Credito;
            mov.IsPix = meioPagamento.Pix;
            mov.IsDeposito = meioPagamento.Deposito;
            mov.IsTroca = meioPagamento.Troca;
            mov.Observacoes = !string.IsNullOrEmpty(obs) ? obs.ToUpper() : null;
            mov.Venda = venda;
            mov.Cliente = cliente;

            em.Save(mov);
        }

        /// <summary>
        /// Unlike the sale credit, the time comes from the caller, and the document number is
        /// derived from the COO, so the two numbers always agree.
        /// </summary>
        public static FinanceiroRegistradoraMovimentacaoVO IncluirMovimentacaoRecebimento(IEntityManager em, 
            FinanceiroRegistradoraAberturaVO abertura, FinanceiroCentroCustoVO centroCusto, FinanceiroMeioPagamentoVO meioPagamento, 
            int numCoo, decimal valor, DateTime dataHora)
        {
            var mov = new FinanceiroRegistradoraMovimentacaoVO();
            mov.DataHora = dataHora;
            mov.Abertura = abertura;
            mov.CentroCusto = centroCusto;
            // The document number is the COO formatted by FormatInteger.
            mov.NumeroDocumento = numCoo.FormatInteger();
            mov.NumCOO = numCoo;
            mov.Credito = valor;

            mov.IsDinheiro = meioPagamento.Dinheiro;
            mov.IsCartao = meioPagamento.Cartao || meioPagamento.TEF;
            mov.IsCheque = meioPagamento.Cheque;
            mov.IsPrazo = meioPagamento.Prazo;
            mov.IsVale = meioPagamento.Vale;
            mov.IsBoleto = meioPagamento.Boleto;
            mov.IsCredito = meioPagamento.Credito;
            mov.IsPix = meioPagamento.Pix;
            mov.IsDeposito = meioPagamento.Deposito;
            mov.IsTroca = meioPagamento.Troca;
            // Observations come from the cost centre: FillCentroCusto completes it through the
            // manager, and its Descricao is upper-cased, so Descricao must be set or ToUpper
            // throws.
            mov.Observacoes = FinanceiroCentroCustoBusiness.FillCentroCusto(centroCusto, em).Descricao.ToUpper();

            em.Save(mov);

            // Returns the saved movement so the caller can link it to other records.
            return mov;
        }

        public static void IncluirMovimentacaoRecargaCelular(IEntityManager em, FinanceiroRegistradoraAberturaVO abertura, 
            FinanceiroCentroCustoVO centroCusto, int numCOO, decimal valor, string obs, DateTime dataHora)
        {
            // The payment means is built from the cost-centre id instead of being passed in. The
            // ids noted inline select TEF or cheque, and every other id falls back to cash, so an
            // unknown id never throws here.
            var meioPagamento = new FinanceiroMeioPagamentoVO();
            if (centroCusto.Id == 20 || centroCusto.Id == 21) //Cartão Crédito(20) ou Cartão Debito(21)
            {
                meioPagamento.TEF = true;
            }
            else if (centroCusto.Id == 22 || centroCusto.Id == 23) //Cheque Aprazo(22) ou Cheque Avista(23)
            {
                meioPagamento.Cheque = true;
            }
            else
            {
                meioPagamento.Dinheiro = true;
            }

            var mov = new FinanceiroRegistradoraMovimentacaoVO();
            mov.DataHora = dataHora;
            mov.Abertura = abertura;
            mov.CentroCusto = centroCusto;
            mov.NumeroDocumento = numCOO.FormatInteger();
            mov.NumCOO = numCOO;
            mov.Credito = valor;

            mov.IsDinheiro = meioPagamento.Dinheiro;
            // Only the cash, card and cheque flags are set; TEF maps to IsCartao, as in the sale
            // credits.
            mov.IsCartao = meioPagamento.TEF;
            mov.IsCheque = meioPagamento.Cheque;
            mov.Observacoes = !string.IsNullOrEmpty(obs) ? obs.ToUpper() : null;

            em.Save(mov);
        }

        public static void IncluirMovimentacaoSuprimento(IEntityManager em, FinanceiroRegistradoraAberturaVO abertura, decimal valor, string obs, OperacaoVO operacao)
        {
            // The supply cost centre is fetched by FinanceiroCentroCustoBusiness without the
            // manager passed in here.
            var centroCusto = FinanceiroCentroCustoBusiness.GetCentroCustoSuprimento();

            var mov = new FinanceiroRegistradoraMovimentacaoVO();
            mov.DataHora = operacao.DataHora;
            mov.Abertura = abertura;
            mov.CentroCusto = centroCusto;
            // Time, document number and COO all come from the operation, which ties the movement
            // to it. Convert.ToInt32 throws OverflowException when the id exceeds the int range.
            mov.NumeroDocumento = Convert.ToString(operacao.Id);
            mov.NumCOO = Convert.ToInt32(operacao.Id);
            mov.Credito = valor;

            // A supply always counts as cash.
            mov.IsDinheiro = true;
            mov.Observacoes = !string.IsNullOrEmpty(obs) ? obs.ToUpper() : null;
            mov.Operacao = operacao;

            em.Save(mov);
        }

        public static void IncluirMovimentacaoSangria(IEntityManager em, FinanceiroRegistradoraAberturaVO abertura, FinanceiroCentroCustoVO centroCusto, decimal valor, string obs, OperacaoVO operacao)
        {
            var meioPagamento = new FinanceiroMeioPagamentoVO();
            // Maps the cost-centre id to exactly one payment flag, following the inline labels.
            // Any id outside the listed ones throws before a movement is built, so nothing is
            // saved.
            var id = (double)centroCusto.Id;
            if (id == 14) //Dinheiro
            {
                meioPagamento.Dinheiro = true;
            }
            else if (id == 15) // Cartão Débito
            {
                meioPagamento.Cartao = true;
            }
            else if (id == 16) // Crediario
            {
                meioPagamento.Prazo = true;
            }
            else if (id == 17) // Cheque
            {
                meioPagamento.Cheque = true;
            }
            else if (id == 18) // Vale
            {
                meioPagamento.Vale = true;
            }
            else if (id == 29) // Boleto
            {
                meioPagamento.Boleto = true;
            }
            else if (id == 30) // Crédito
            {
                meioPagamento.Credito = true;
            }
            else if (id == 32) // Pix
            {
                meioPagamento.Pix = true;
            }
            else if (id == 37) // Depósito
            {
                meioPagamento.Deposito = true;
            }
            else if (id == 39) // Troca
            {
                meioPagamento.Troca = true;
            }
            else
            {
                throw new InvalidOperationException($"Centro de custo '{centroCusto.DefaultText}' (Valor: {valor.FormatCurrency(2)}) não inválido na sangria.");
            }

            var mov = new FinanceiroRegistradoraMovimentacaoVO();
            mov.DataHora = operacao.DataHora;
            mov.Abertura = abertura;
            mov.CentroCusto = centroCusto;
            mov.NumeroDocumento = Convert.ToString(operacao.Id);
            // The COO is derived from the operation id; ids beyond the int range make
            // Convert.ToInt32 throw.
            mov.NumCOO = Convert.ToInt32(operacao.Id);
            mov.Debito = valor;

            mov.IsDinheiro = meioPagamento.Dinheiro;
            // Unlike the sale credits, IsCartao here comes only from Cartao, which the id mapping
            // above sets for its card cost centre.
            mov.IsCartao = meioPagamento.Cartao;
            mov.IsPrazo = meioPagamento.Prazo;
            mov.IsCheque = meioPagamento.Cheque;
            mov.IsVale = meioPagamento.Vale;
            mov.IsBoleto = meioPagamento.Boleto;
            mov.IsCredito = meioPagamento.Credito;
            mov.IsPix = meioPagamento.Pix;
            mov.IsDeposito = meioPagamento.Deposito;
            mov.IsTroca = meioPagamento.Troca;
            mov.Observacoes = !string.IsNullOrEmpty(obs) ? obs.ToUpper() : null;
            mov.Operacao = operacao;

            em.Save(mov);
        }
        #endregion

        #region IncluirMovimentacaoVendaPagamento & ExcluirMovimentacaoVenda
        /// <summary>
        /// Inclui todas as formas de pgtos utilizadas na venda na movimentação da registradora.
        /// Fora de atendimento gourmet/delivery, as formas de pgtos originadas de faturamentos de atendimento são ignoradas.
        /// </summary>
        public static void IncluirMovimentacaoVendaPagamento(IEntityManager em, VendaVO venda)
        {
            // Without a persisted sale id there is nothing to query or delete, so the call does
            // nothing.
            if (venda == null || !venda.Id.HasValue)
                return;

            var VendaPagamentoVO = new VendaPagamentoVO();

            // Loads each payment with its value and full value, attendance origin, customer, sale
            // header fields, form and means of payment, and the change means' Dinheiro flag.
            var vendaPagamentoArray = VendaBusiness.GetVendaPagamentoCollection(em, venda, ExpressionList.New(() => VendaPagamentoVO.Sequencia,
                () => VendaPagamentoVO.Valor,                                         
                () => VendaPagamentoVO.ValorIntegral,
                () => VendaPagamentoVO.IdOrigemAtendimentoFaturamento,
                () => VendaPagamentoVO.Cliente.Id, () => VendaPagamentoVO.Venda.Id, () => VendaPagamentoVO.Venda.NumCOO,
                () => VendaPagamentoVO.Venda.Tipo, () => VendaPagamentoVO.Venda.ComandaId, () => VendaPagamentoVO.Venda.PreVendaId,
                () => VendaPagamentoVO.Venda.Operador.Id, () => VendaPagamentoVO.Venda.RegistradoraAbertura.Id, () => VendaPagamentoVO.Venda.Cliente.Id,
                () => VendaPagamentoVO.FormaPagamento, () => VendaPagamentoVO.FormaPagamento.MeioPagamento,
                () => VendaPagamentoVO.MeioPagamentoTroco.Dinheiro));

            // With no payments, the sale's existing movements are left untouched.
            if (vendaPagamentoArray.Count == 0)
            {
                //nada deu errado apenas nao tem nada a fazer aqui
            }
            else
            {
                // Outside gourmet/delivery attendance, payments carrying an
                // IdOrigemAtendimentoFaturamento are dropped. If that removes them all, the method
                // returns before deleting anything, so earlier movements of the sale stay in
                // place.
                if (!VendaBusiness.IsAtendimentoGourmetDelivery(em, venda))
                {
                    vendaPagamentoArray = vendaPagamentoArray.Where(p => string.IsNullOrEmpty(p.IdOrigemAtendimentoFaturamento)).ToArray();
                    if (vendaPagamentoArray.Count == 0)
                    {
                        return;
                    }
                }

                var abertura = venda.RegistradoraAbertura;
                // The sale must already be linked to an opening. Because this check comes after
                // filtering, a sale with no postable payments returns without error even when it
                // has no opening.
                if (abertura == null)
                {
                    throw new InvalidOperationException($"Venda '{venda.Id}' não contém abertura de registradora.");
                }

                //verifica se ja tem algum lançamento na venda na registradora
                ExcluirMovimentacaoVenda(em, venda, abertura);

                // Each payment posts one credit, plus one cash debit when a cheque produced change
                // in cash.
                foreach (var pgto in vendaPagamentoArray)
                {
                    FinanceiroCentroCustoVO centroCusto;
                    var formaPagto = pgto.FormaPagamento;
                    var meioPagto = pgto.FormaPagamento.MeioPagamento;
                    var valor = pgto.Valor;
                    var valorTroco = 0M;
                    // The first matching flag wins, tested in this order, so a means with several
                    // flags set is posted under the earliest one only. A means with no flag
                    // throws, after the deletion and earlier payments of this sale were already
                    // passed to the manager.
                    if (meioPagto.Dinheiro)
                    {
                        centroCusto = FinanceiroCentroCustoBusiness.GetCentroCustoVendaPagamentoDinheiro();
                    }
                    else if (meioPagto.Cartao || meioPagto.TEF)
                    {
                        // Card and TEF are split by the form's IsCartaoCredito into the
                        // credit-card or debit-card cost centre.
                        centroCusto = formaPagto.IsCartaoCredito ? FinanceiroCentroCustoBusiness.GetCentroCustoVendaPagamentoCartaoCredito() :
                                                             FinanceiroCentroCustoBusiness.GetCentroCustoVendaPagamentoCartaoDebito();
                    }
                    else if (meioPagto.Cheque)
                    {
                        // Cheques with DiasEntreParcelas above zero go to the deferred cost
                        // centre, and all others to the at-sight one.
                        centroCusto = formaPagto.DiasEntreParcelas > 0 ? FinanceiroCentroCustoBusiness.GetCentroCustoVendaPagamentoChequePrazo() :
                                                                   FinanceiroCentroCustoBusiness.GetCentroCustoVendaPagamentoChequeVista();
                        // Cheque, crediário and vale post ValorIntegral; every other means keeps
                        // pgto.Valor.
                        valor = pgto.ValorIntegral;
                        if (pgto.MeioPagamentoTroco?.Dinheiro ?? false)
                        {
                            // Example: a 100.00 cheque covering an 80.00 payment, with change in
                            // cash, gives a 100.00 credit and a 20.00 cash debit. A zero or
                            // negative difference posts no debit.
                            valorTroco = pgto.ValorIntegral - pgto.Valor;
                        }
                    }
                    else if (meioPagto.Prazo)
                    {
                        centroCusto = FinanceiroCentroCustoBusiness.GetCentroCustoVendaPagamentoCrediario();
                        valor = pgto.ValorIntegral;
                    }
                    else if (meioPagto.Vale)
                    {
                        centroCusto = FinanceiroCentroCustoBusiness.GetCentroCustoVendaPagamentoVale();
                        valor = pgto.ValorIntegral;
                    }
                    else if (meioPagto.Boleto)
                    {
                        centroCusto = FinanceiroCentroCustoBusiness.GetCentroCustoVendaPagamentoBoleto();
                    }
                    else if (meioPagto.Credito)
                    {
                        centroCusto = FinanceiroCentroCustoBusiness.GetCentroCustoVendaPagamentoCredito();
                    }
                    else if (meioPagto.Pix)
                    {
                        centroCusto = FinanceiroCentroCustoBusiness.GetCentroCustoVendaPagamentoPix();
                    }
                    else if (meioPagto.Deposito)
                    {
                        centroCusto = FinanceiroCentroCustoBusiness.GetCentroCustoVendaPagamentoDeposito();
                    }
                    else if (meioPagto.Troca)
                    {
                        centroCusto = FinanceiroCentroCustoBusiness.GetCentroCustoVendaPagamentoTroca();
                    }
                    else
                    {
                        throw new InvalidOperationException($"Meio de pagamento '{meioPagto.DefaultText}' (Valor: {pgto.ValorIntegral.FormatCurrency(2)}) não identificado na venda.");
                    }

                    var numCOO = venda.NumCOO;
                    // The payment's own customer takes precedence over the sale's customer.
                    var cliente = pgto.Cliente ?? venda.Cliente;
                    // The document number joins the sale COO, passed through PadLeftZero with
                    // width 6, and the payment Sequencia, so payments of one sale stay distinct.
                    var numeroDocumento = $"{StringUtils.PadLeftZero(numCOO, 6)}-{pgto.Sequencia}";
                    // IncluirMovimentacaoCredito upper-cases this text before saving.
                    var obs = $"Venda ({pgto.FormaPagamento.GetMeioPagamentoDescricao()}) PDV No.: {venda.Id}";
                    IncluirMovimentacaoCredito(em, abertura, centroCusto, meioPagto, numCOO, valor, numeroDocumento, obs, venda, cliente);

                    if (valorTroco > 0M)
                    {
                        // The change debit reuses the document number and prefixes the
                        // observation, so both rows of the cheque share one document.
                        obs = $"Troco {obs}";
                        var centroCustoTroco = FinanceiroCentroCustoBusiness.GetCentroCustoVendaPagamentoDinheiro();
                        // MeioPagamentoTroco supplies the debit's flags. Only its Dinheiro flag
                        // was loaded, and that flag is true whenever this branch runs.
                        IncluirMovimentacaoDebito(em, abertura, centroCustoTroco, pgto.MeioPagamentoTroco, numCOO, valorTroco, numeroDocumento, obs, venda, cliente);
                    }
                }
            }
        }

        /// <summary>
        /// Apaga todas as movimentações da venda nas registradoras para nao gerar duplicidade no relatório de utlimo encerramento
        /// quando for gerado varias aberturas e encerramentos entre operadores
        /// </summary>
        public static void ExcluirMovimentacaoVenda(IEntityManager em, VendaVO venda, FinanceiroRegistradoraAberturaVO abertura)
        {
            // IncluirMovimentacaoVendaPagamento calls this before reposting, so a repost replaces
            // the sale's rows instead of adding to them.
            if (venda == null || !venda.Id.HasValue)
                return;

            var movimentacao = new FinanceiroRegistradoraMovimentacaoVO();
            var criteria = DetachedCriteria.New(() => movimentacao.Venda.Id == venda.Id);
            // With an opening given, only that opening's rows of the sale are removed; with null,
            // the sale's rows are deleted from every opening.
            if (abertura != null)
                criteria.Add(() => movimentacao.Abertura.Id == abertura.Id);

            em.Delete(movimentacao, criteria);
        }
        #endregion

        public static decimal GetTotalEntradaValorPorVenda(VendaVO venda)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetTotalEntradaValorPorVenda(em, venda);
            }
        }
        /// <summary>
        /// venda must be non-null, since its Id goes straight into the filter.
        /// </summary>
        public static decimal GetTotalEntradaValorPorVenda(IEntityManager em, VendaVO venda)
        {
            var movimentacaoVO = new FinanceiroRegistradoraMovimentacaoVO();

            // Sums Credito over all movements of the sale in any opening. Debits such as cash
            // change are not subtracted, so the cheque example above sums to 100.00, not 80.00.
            return EntityUtils.GetSumValue<decimal>(em, movimentacaoVO, () => movimentacaoVO.Credito, 
                DetachedCriteria.New(() => movimentacaoVO.Venda.Id == venda.Id));
        }
            /// <summary>
        /// The titles settled at a till opening: the settlements whose operation made a movement
        /// of that opening.
        /// </summary>
        public static IList<Domain.Entities.Operacao.Financeiro.ContasReceber.FinanceiroContasReceberBaixaVO> GetMovimentacaoRecebimentoCollection(IEntityManager em, double registradoraAberturaId, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            var movimentacao = new FinanceiroRegistradoraMovimentacaoVO();
            // First collects the distinct non-null operation ids among the opening's movements,
            // loading only that column.
            var operacaoIds = em.GetAllArray<FinanceiroRegistradoraMovimentacaoVO>(movimentacao, ExpressionList.New<object>(() => movimentacao.Operacao.Id),
                    DetachedCriteria.New(() => movimentacao.Abertura.Id == registradoraAberturaId, () => movimentacao.Operacao.Id != null))
                .Select(m => m.Operacao.Id)
                .Distinct()
                .ToList();

            var baixa = new Domain.Entities.Operacao.Financeiro.ContasReceber.FinanceiroContasReceberBaixaVO();
            // With no operations there are no settlements, so an empty array is returned without a
            // second query.
            if (operacaoIds.Count == 0)
                return new Domain.Entities.Operacao.Financeiro.ContasReceber.FinanceiroContasReceberBaixaVO[0];

            var operacoes = new Disjunction();
            foreach (var id in operacaoIds)
            {
                // Each lambda captures its own per-iteration copy, so every condition keeps its
                // own id.
                var operacaoId = id;
                operacoes.Add(() => baixa.Operacao.Id == operacaoId);
            }

            // Returns the settlements matching any of the collected operation ids, with
            // expressionsUsed choosing their columns.
            return em.GetAllArray(baixa, expressionsUsed, DetachedCriteria.New().Add(operacoes));
        }
    }
}
