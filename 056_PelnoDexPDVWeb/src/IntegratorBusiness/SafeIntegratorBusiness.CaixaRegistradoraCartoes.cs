/*
 * Reads company settings and lookup records for cash-register and card handling through
 * IEntityManager. Most methods follow one pattern: create an empty VO to act as a template, name
 * the wanted columns with ExpressionList lambdas over it, filter with DetachedCriteria, and return
 * the first match or null. The "Lancar…Caixa" checks each read a single company flag through
 * GetEmpresa and fall back to false. Vale reuses the credit flag and deposit reuses the Pix flag.
 * The two opening lookups fetch at most two rows, newest first, so a duplicated open record can be
 * detected. CadastrarRedeCartaoSeNaoExistir is the only method here that calls em.Save.
 */
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Safe.Domain.Entities.Operacao.Registradora;
using Safe.Domain.Entities.Operacao.Turno;
using System;
using System.Collections.Generic;
using Veltatec.Data.Framework.Criteria;
using System.Linq;
using Veltatec.Data.SqlBuilder;
using Safe.Domain.Entities.Cadastro.Atendimento;
using Safe.Domain.Entities.Cadastro.Financeiro;
using Safe.Domain.Entities.Cadastro.Empresa;

namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class SafeIntegratorBusiness
    {
        /// <summary>
        /// Requests only the LancarChequeCaixa column of the company record. It returns false when
        /// no company record comes back.
        /// </summary>
        public static bool IsLancarChequeCaixa(IEntityManager em)
        {
            // The instance only gives the lambda a property to name. It is replaced by the value
            // GetEmpresa returns.
            EmpresaSafeVO empresaSafe = new EmpresaSafeVO();
            empresaSafe = GetEmpresa(em, ExpressionList.New(
                () => empresaSafe.LancarChequeCaixa));

            return empresaSafe?.LancarChequeCaixa ?? false;
        }

        public static bool IsLancarPrazoCaixa(IEntityManager em)
        {
            EmpresaSafeVO empresaSafe = new EmpresaSafeVO();
            empresaSafe = GetEmpresa(em, ExpressionList.New(
                () => empresaSafe.LancarPrazoCaixa));

            return empresaSafe?.LancarPrazoCaixa ?? false;
        }

        /// <summary>
        /// Vale entries follow the same company flag as credit entries. There is no separate
        /// setting for them.
        /// </summary>
        public static bool IsLancarValeCaixa(IEntityManager em)
        {
            return IsLancarCreditoCaixa(em);
        }

        public static bool IsLancarCreditoCaixa(IEntityManager em)
        {
            EmpresaSafeVO empresaSafe = new EmpresaSafeVO();
            empresaSafe = GetEmpresa(em, ExpressionList.New(
                () => empresaSafe.LancarCreditoCaixa));

            return empresaSafe?.LancarCreditoCaixa ?? false;
        }

        public static bool IsLancarPixCaixa(IEntityManager em)
        {
            EmpresaSafeVO empresaSafe = new EmpresaSafeVO();
            empresaSafe = GetEmpresa(em, ExpressionList.New(
                () => empresaSafe.LancarPixCaixa));

            return empresaSafe?.LancarPixCaixa ?? false;
        }

        /// <summary>
        /// Deposit entries are governed by the Pix flag.
        /// </summary>
        public static bool IsLancarDepositoCaixa(IEntityManager em)
        {
            return IsLancarPixCaixa(em);
        }

        /// <summary>
        /// Only Tipo and CustoInverso are requested, so callers should not rely on other properties
        /// of the result being loaded.
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCusto(IEntityManager em,
            double centroCustoId)
        {
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();

            return EntityUtils.GetEntityByCriteria<FinanceiroCentroCustoVO>(em, centroCusto, ExpressionList.New(
                () => centroCusto.Tipo,
                () => centroCusto.CustoInverso), DetachedCriteria.New(
                () => centroCusto.Id == centroCustoId));
        }

        /// <summary>
        /// The comparison is case-insensitive, so both "t" and "T" return true. A null cost center
        /// or a null Tipo compares as null against "T" and gives false.
        /// </summary>
        public static bool IsLancarContraPartidaCaixa(FinanceiroCentroCustoVO centroCusto)
        {
            return centroCusto?.Tipo?.ToUpper() == "T";
        }

        public static double GetCaixaFechamentoId(IEntityManager em, double caixaContaId)
        {
            var caixaConta = new CaixaContaVO();

            caixaConta = EntityUtils.GetEntityByCriteria<CaixaContaVO>(em, caixaConta,
                ExpressionList.New(
                    () => caixaConta.CaixaFechamento),
                DetachedCriteria.New(() => caixaConta.Id == caixaContaId));

            // Falls back to 1 when the account is not found or its CaixaFechamento is null.
            return caixaConta?.CaixaFechamento ?? 1d;
        }

        /// <summary>
        /// Resolves the company's tax regime first, then converts it to the CRT code through the
        /// string overload.
        /// </summary>
        public static int GetCrt(IEntityManager em)
        {
            return GetCrt(GetRegimeTributario(em));
        }

        public static int GetCrt(string regimeTributario)
        {
            return Safe.Business.Operacoes.NotaFiscalPropria.NotaFiscalPropriaBusiness.GetCrt(regimeTributario);
        }

        public static string GetRegimeTributario(IEntityManager em)
        {
            // The cast to EmpresaSafeVO selects the overload that takes a company object, passing
            // null for it.
            return Safe.Business.Operacoes.NotaFiscalPropria.NotaFiscalPropriaBusiness.GetRegimeTributario(em, (EmpresaSafeVO)null);
        }

        public static string GetRegimeTributario(int crt)
        {
            return Safe.Business.Operacoes.NotaFiscalPropria.NotaFiscalPropriaBusiness.GetRegimeTributario(crt);
        }

        /// <summary>
        /// Finds the operator's still-open opening on a register. Callers may supply their own
        /// column list, otherwise the default columns are selected.
        /// </summary>
        public static RegistradoraAberturaPdvVO GetRegistradoraAberturaNaoEncerradaPorRegistradora(IEntityManager em,
            double registradoraId, double operadorId, bool isValidarDuplicidade,
            ICollection<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var registradoraUltimaAbertura = new RegistradoraAberturaPdvVO();
            expressions = expressions ?? ExpressionList.New(
                () => registradoraUltimaAbertura.Id,
                () => registradoraUltimaAbertura.RegistradoraId,
                () => registradoraUltimaAbertura.OperadorId,
                () => registradoraUltimaAbertura.SaldoInicial,
                () => registradoraUltimaAbertura.DataHoraAbertura,
                () => registradoraUltimaAbertura.IpAbertura,
                () => registradoraUltimaAbertura.NomePcAbertura);

            // A row counts as open only when it is both not flagged Encerrada and has no closing
            // timestamp.
            var where = DetachedCriteria.New(
                () => registradoraUltimaAbertura.RegistradoraId == registradoraId,
                () => registradoraUltimaAbertura.OperadorId == operadorId,
                () => registradoraUltimaAbertura.Encerrada == false,
                () => registradoraUltimaAbertura.DataHoraEncerramento == null);

            // Ordering by Id descending puts the newest opening first. Max(2) fetches just enough
            // rows to tell a single match from a duplicate.
            var query = QueryCommand.Of(em, registradoraUltimaAbertura)
                .Select(expressions)
                .Where(where)
                .OrderBy(OrderByDesc.New(() => registradoraUltimaAbertura.Id))
                .Max(2);

            RegistradoraAberturaPdvVO[] arUltimaAbertura = query.ToArray<RegistradoraAberturaPdvVO>();

            // With isValidarDuplicidade false, extra open rows are tolerated and the newest one is
            // returned.
            if (arUltimaAbertura.Length > 1 && isValidarDuplicidade)
            {
                throw new InvalidOperationException($"Registradora '{registradoraId}' com duplicidade de abertura.");
            }

            // Returns null when there is no open opening.
            return arUltimaAbertura.FirstOrDefault();
        }

        /// <summary>
        /// Locates the opening that is about to be closed. A known aberturaId selects that exact
        /// row whether or not it is already closed. Without an id, the method matches an open row
        /// from the same calendar day with the same initial balance.
        /// </summary>
        public static RegistradoraAberturaPdvVO GetRegistradoraAberturaEncerramento(IEntityManager em,
            double registradoraId, double operadorId, DateTime dataAbertura, decimal saldoInicial, double? aberturaId,
            bool isValidarDuplicidade, ICollection<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var registradoraUltimaAbertura = new RegistradoraAberturaPdvVO();
            expressions = expressions ?? ExpressionList.New(
                () => registradoraUltimaAbertura.Id,
                () => registradoraUltimaAbertura.Encerrada,
                () => registradoraUltimaAbertura.DataHoraEncerramento);

            var where = DetachedCriteria.New(
                () => registradoraUltimaAbertura.RegistradoraId == registradoraId,
                () => registradoraUltimaAbertura.OperadorId == operadorId);

            if (aberturaId != null)
            {
                where.Add(() => registradoraUltimaAbertura.Id == aberturaId);
            }
            else
            {
                where.Add(() => registradoraUltimaAbertura.Encerrada == false);
                where.Add(() => registradoraUltimaAbertura.DataHoraEncerramento == null);
                // Builds a half-open window for the day. An opening at 14:30 gives midnight of
                // that day as the inclusive start and midnight of the next day as the exclusive
                // end, so the whole day is covered exactly once.
                var inicioDiaAbertura = dataAbertura.Date;
                var fimDiaAbertura = inicioDiaAbertura.AddDays(1);
                where.Add(() => registradoraUltimaAbertura.DataHoraAbertura >= inicioDiaAbertura);
                where.Add(() => registradoraUltimaAbertura.DataHoraAbertura < fimDiaAbertura);
                where.Add(() => registradoraUltimaAbertura.SaldoInicial == saldoInicial);
            }

            var query = QueryCommand.Of(em, registradoraUltimaAbertura)
                .Select(expressions)
                .Where(where)
                .OrderBy(OrderByDesc.New(() => registradoraUltimaAbertura.Id))
                .Max(2);

            RegistradoraAberturaPdvVO[] arUltimaAbertura = query.ToArray<RegistradoraAberturaPdvVO>();

            if (arUltimaAbertura.Length > 1 && isValidarDuplicidade)
            {
                throw new InvalidOperationException($"Registradora '{registradoraId}' com duplicidade de abertura.");
            }

            return arUltimaAbertura.FirstOrDefault();
        }

        public static TurnoVO GetTurno(IEntityManager em, RegistradoraAberturaPdvVO registradoraAbertura,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            // Skips the query and returns null when there is no opening or it has no Id.
            if (registradoraAbertura?.Id == null)
            {
                return null;
            }

            var turnoSafe = new TurnoVO();
            expressions = expressions ?? ExpressionList.New(() => turnoSafe.Id);

            // The shift is found through its AberturaPdv link to the opening's Id. By default only
            // the Id column is loaded.
            return EntityUtils.GetEntityByCriteria<TurnoVO>(em, turnoSafe, expressions,
                DetachedCriteria.New(() => turnoSafe.AberturaPdv == registradoraAbertura.Id));
        }

        public static PdvOperadorVW GetOperador(IEntityManager em,
            double operadorId,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var operador = new PdvOperadorVW();
            expressions = expressions ?? ExpressionList.New(() => operador.Id, () => operador.Nome);

            // Filters on the view's key columns. NewFromKeys builds the criteria from the
            // serialized operator id instead of a named property.
            return EntityUtils.GetEntityByCriteria<PdvOperadorVW>(em, operador, expressions,
                DetachedCriteria.NewFromKeys(operador, EntityUtils.SerializeFirstKeyValue(operadorId)));
        }

        public static FinanceiroPlanosPagamentosVO GetFormaPagamento(IEntityManager em,
            double formaPagamentoId,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var formaPagamento = new FinanceiroPlanosPagamentosVO();
            // The default expression names the whole entity rather than individual properties.
            expressions = expressions ?? ExpressionList.New(() => formaPagamento);

            return formaPagamento = EntityUtils.GetEntityByCriteria<FinanceiroPlanosPagamentosVO>(em, formaPagamento,
                expressions,
                DetachedCriteria.New(() => formaPagamento.Id == formaPagamentoId));
        }

        public static FinanceiroRedeCartaoVO GetRedeCartao(IEntityManager em,
            double redeId)
        {
            FinanceiroRedeCartaoVO redeCartao = new FinanceiroRedeCartaoVO();
            return EntityUtils.GetEntityByCriteria<FinanceiroRedeCartaoVO>(em, redeCartao, ExpressionList.New(
                () => redeCartao.Id,
                () => redeCartao.Descricao),
                DetachedCriteria.New(() => redeCartao.Id == redeId));
        }

        /// <summary>
        /// Returns an existing or newly saved card network for the name reported by a transaction.
        /// Null is returned when the name is empty, or when it equals the name already held by the
        /// PDV network, so no lookup or insert is needed in those cases.
        /// </summary>
        public static FinanceiroRedeCartaoVO CadastrarRedeCartaoSeNaoExistir(IEntityManager em,
            PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro.FinanceiroRedeCartaoVO redePdv,
            string rede)
        {
            if (string.IsNullOrEmpty(rede))
            {
                return null;
            }

            string redePdvOuDescricao = redePdv?.Rede;
            // Uses the PDV network's Rede value, or its Descricao when Rede is empty. For example,
            // Rede "" with Descricao "ABC" compares as "ABC".
            redePdvOuDescricao = string.IsNullOrEmpty(redePdvOuDescricao) ? redePdv?.Descricao : redePdvOuDescricao;

            if (redePdvOuDescricao == rede)
            {
                return null;
            }

            FinanceiroRedeCartaoVO redeCartao = new FinanceiroRedeCartaoVO();
            // The two prefix matches are combined with OR, so a match on either Descricao or Rede
            // is enough. For example, rede "ABC" matches an existing "ABC Pagamentos".
            Disjunction disjunction = Restrictions.Disjunction();

            disjunction.Add(() => redeCartao.Descricao.IsLike(rede, MatchMode.Start));
            disjunction.Add(() => redeCartao.Rede.IsLike(rede, MatchMode.Start));

            DetachedCriteria dc = new DetachedCriteria();
            dc.Conjunction = Restrictions.Conjunction();
            dc.Conjunction.Add(disjunction);

            // Sorting by Descricao and then Rede makes the choice among several prefix matches
            // deterministic.
            OrderBy[] orderBy = OrderBy.NewArray(OrderBy.New(() => redeCartao.Descricao),
                OrderBy.New(() => redeCartao.Rede));

            // Offset 0 with a limit of 1 returns only the first network in that order.
            redeCartao = em.Query(redeCartao, dc, orderBy, 0, 1).ToArray<FinanceiroRedeCartaoVO>()
                .FirstOrDefault();

            if (redeCartao == null)
            {
                // Both fields are set to the reported name, so a later call with the same name
                // finds this row through either prefix condition instead of inserting a duplicate.
                redeCartao = new FinanceiroRedeCartaoVO()
                {
                    Descricao = rede,
                    Rede = rede
                };

                em.Save(redeCartao);
            }

            return redeCartao;
        }

        public static FinanceiroBandeiraCartaoVO GetBandeiraCartao(IEntityManager em,
            double? bandeiraId)
        {
            // A null id returns null without running a query.
            if (bandeiraId == null)
            {
                return null;
            }

            FinanceiroBandeiraCartaoVO bandeiraCartao = new FinanceiroBandeiraCartaoVO();
            return EntityUtils.GetEntityByCriteria<FinanceiroBandeiraCartaoVO>(em, bandeiraCartao, ExpressionList.New(
                () => bandeiraCartao.Id,
                () => bandeiraCartao.Descricao),
                DetachedCriteria.New(() => bandeiraCartao.Id == bandeiraId));
        }
    }
}
