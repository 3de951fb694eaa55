/*
 * Repeats in code what the bank transfer page does on confirmation, and checks balances and
 * movement rows. Transferir loads company 1 and user 1 and reads the transfer cost centre from the
 * company preferences. It refuses a missing cost centre or a zero value, then saves in one
 * transaction an operation and two cash movements on it: the negated value on the origin and the
 * value on the destination. The tests compare Saldo before and after, and FinanceiroFixture runs
 * queries and changes preferences.
 */
using System;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// A transfer between bank accounts as FrmTransferenciaContaBancariaParaContaBancaria confirms it:
    /// one operation, a debit on the origin account and a credit on the destination, under the
    /// transfer cost centre of the company's preferences.
    /// </summary>
    [Collection("Financeiro")]
    public class ContaBancariaTests
    {
        private readonly FinanceiroFixture fixture;

        public ContaBancariaTests(FinanceiroFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Sets the id on a fresh entity and returns it, so an entity known only by key can be
        /// passed around without being loaded.
        /// </summary>
        internal static T ComId<T>(T entity, double id) where T : PelnoDexEntity
        {
            entity.SetEntityId(id);
            return entity;
        }

        /// <summary>The page's confirmation, from its checks to the commit.</summary>
        private static void Transferir(double origem, double destino, decimal valor, DateTime data)
        {
            var empresa = EntityUtils.GetEntityByKeys(new EmpresaVO(), "1");
            var usuario = EntityUtils.GetEntityByKeys(new UsuarioVO(), "1");
            var centroCusto = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoTransferenciaContaBancariaContaBancaria(empresa);
            var contaOrigem = ComId(new FinanceiroContaBancariaVO(), origem);
            var contaDestino = ComId(new FinanceiroContaBancariaVO(), destino);

            // Both refusals happen before any transaction opens, so a refused transfer writes
            // nothing.
            if (centroCusto == null)
                throw new Exception("Centro de custo de transferência não cadastrado.");
            // Only exactly zero is refused here.
            if (valor == decimal.Zero)
                throw new Exception("O valor não pode ser zero.");

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                var operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                operacao.Descricao = "Transferência Conta Bancária";
                em.Save(operacao);
                // The origin gets the value negated, so 150 becomes -150 and is read back as a 150
                // debit; the destination gets +150 as a credit, on the same operation and cost
                // centre.
                var debito = ContaBancariaBusiness.InserirMovimentacaoEspecie(em, empresa, usuario, operacao, null, contaOrigem, valor * -1, centroCusto, operacao.Descricao, null, true, data);
                var credito = ContaBancariaBusiness.InserirMovimentacaoEspecie(em, empresa, usuario, operacao, null, contaDestino, valor, centroCusto, operacao.Descricao, null, true, data);
                debito.ContaBancaria = contaOrigem;
                credito.ContaBancaria = contaDestino;
                em.Save(debito);
                em.Save(credito);
                // Nothing is committed until here, and an exception before it leaves the block
                // without committing.
                em.CommitTransaction();
            }
        }

        private static decimal Saldo(double conta)
        {
            // Balance of one of company 1's accounts, given a new, empty DetachedCriteria.
            return ContaBancariaBusiness.GetSaldo(new DetachedCriteria(), ComId(new EmpresaVO(), 1), ComId(new FinanceiroContaBancariaVO(), conta));
        }

        [Fact]
        public void TransferenciaDebitaAOrigemECreditaODestino()
        {
            decimal origem = Saldo(1), destino = Saldo(2);

            Transferir(1, 2, 150m, DateTime.Today);

            Assert.Equal(origem - 150m, Saldo(1));
            Assert.Equal(destino + 150m, Saldo(2));
            // The newest operation among the movements is the transfer just made. Ordered by
            // account, account 1 has 150 debited and account 2 has 150 credited, both under cost
            // centre 10, the value the other test restores.
            Assert.Equal(new[] { "1|0.00|150.00|10", "2|150.00|0.00|10" }, fixture.Consultar(
                "SELECT cContaBancaria, Credito, Debito, cCentroCusto FROM TbOpr_FinanceiroContaBancariaMovimentacaoEspecie " +
                "WHERE cOperacao = (SELECT MAX(cOperacao) FROM TbOpr_FinanceiroContaBancariaMovimentacaoEspecie) ORDER BY cContaBancaria"));
        }

        [Fact]
        public void TransferenciaSemCentroDeCustoNasPreferenciasERecusada()
        {
            // With the preference cleared, Transferir must stop at the cost-centre check.
            fixture.Preferencias(new System.Collections.Generic.Dictionary<string, string> { ["CentroCustoTransferenciaContaBancariaContaBancaria"] = null });
            try
            {
                decimal origem = Saldo(1);

                var erro = Assert.Throws<Exception>(() => Transferir(1, 2, 80m, DateTime.Today));

                Assert.Equal("Centro de custo de transferência não cadastrado.", erro.Message);
                // The origin balance is unchanged because the refusal comes before the
                // transaction.
                Assert.Equal(origem, Saldo(1));
            }
            finally
            {
                // Restored in finally, so the preference is back for the rest of the collection
                // even when an assertion fails.
                fixture.Preferencias(new System.Collections.Generic.Dictionary<string, string> { ["CentroCustoTransferenciaContaBancariaContaBancaria"] = "10" });
            }
        }
    }
}
