/*
 * Checks a register's cash movements by calling RegistradoraBusiness directly on the database that
 * FinanceiroFixture prepares. Incluir looks up register 1's open session as the inclusion page
 * does and records an amount in it, throwing the page's message when there is no open session. The
 * tests seed sessions with SQL and read them back through GetRegistradoraAbertura and
 * GetSaldoAbertura.
 */
using System;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using Xunit;
using static PelnoDex.Web.Tests.ContaBancariaTests;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// Cash movements of a register as FrmInclusaoRegistradora includes them: a supply and a
    /// withdrawal in the register's open session, which its balance sums; a closed register takes none.
    /// </summary>
    [Collection("Financeiro")]
    public class RegistradoraTests
    {
        private readonly FinanceiroFixture fixture;

        public RegistradoraTests(FinanceiroFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>The page's inclusion: into the register's open session, or refused.</summary>
        private static RegistradoraMovimentacaoEspecieVO Incluir(decimal valor, string observacao)
        {
            // Register 1, company 1, user 1 and cost centre 13 are passed as value objects built
            // with ComId, which is imported from ContaBancariaTests.
            var registradora = ComId(new FinanceiroRegistradoraVO(), 1);
            var abertura = RegistradoraBusiness.GetRegistradoraAbertura(registradora);
            // Uses the page's exact wording, which the closed-register test compares word for
            // word.
            if (abertura == null)
                throw new Exception("Esta registradora não está aberta.");
            // The signed amount goes in with 0 as the other amount; the test below shows a
            // negative amount being stored as a debit.
            return RegistradoraBusiness.InserirMovimentacaoEspecie(ComId(new EmpresaVO(), 1), ComId(new UsuarioVO(), 1),
                null, null, abertura, valor, 0m, ComId(new FinanceiroCentroCustoVO(), 13), observacao, null);
        }

        [Fact]
        public void SuprimentoESangriaEntramNoSaldoDaAberturaENaoNaRegistradoraFechada()
        {
            fixture.Executar("INSERT INTO TbOpr_FinanceiroRegistradoraAbertura (cRegistradoraAbertura, cRegistradora, SaldoInicial, cUsuarioAbertura, DataAbertura, HoraAbertura, IsEncerrada) " +
                "VALUES (1, 1, 0, 1, CURDATE(), CURTIME(), 0)");

            // Worked balance: the session opens at 0, and the 200 supply and the −50 withdrawal
            // leave 0 + 200 − 50 = 150. The withdrawal's row carries 50 as its debit.
            Incluir(200m, "Fundo de caixa");
            var sangria = Incluir(-50m, "Sangria");

            var abertura = RegistradoraBusiness.GetRegistradoraAbertura(ComId(new FinanceiroRegistradoraVO(), 1));
            Assert.Equal(1d, abertura.Id);
            Assert.Equal(50m, sangria.Debito);
            Assert.Equal(150m, RegistradoraBusiness.GetSaldoAbertura(abertura));

            // Closed, the register has no open session: the page refuses the inclusion
            fixture.Executar("UPDATE TbOpr_FinanceiroRegistradoraAbertura SET IsEncerrada = 1, DataEncerramento = CURDATE() WHERE cRegistradoraAbertura = 1");
            // The closed session is no longer returned, so Incluir throws before anything is
            // written.
            var erro = Assert.Throws<Exception>(() => Incluir(30m, "Depois do encerramento"));
            Assert.Equal("Esta registradora não está aberta.", erro.Message);
            // The count stays at the two rows written before the closing, which shows the refused
            // inclusion wrote nothing.
            Assert.Equal(new[] { "2" }, fixture.Consultar("SELECT COUNT(*) FROM TbOpr_FinanceiroRegistradoraMovimentacaoEspecie WHERE cRegistradoraAbertura = 1"));
        }

        [Fact]
        public void DuasAberturasDaMesmaRegistradoraSaoRecusadas()
        {
            // Two sessions of register 2, both left open by the same statement.
            fixture.Executar("INSERT INTO TbOpr_FinanceiroRegistradoraAbertura (cRegistradoraAbertura, cRegistradora, SaldoInicial, DataAbertura, HoraAbertura, IsEncerrada) " +
                "VALUES (10, 2, 0, CURDATE(), CURTIME(), 0), (11, 2, 0, CURDATE(), CURTIME(), 0)");

            // The lookup refuses instead of choosing one of the two sessions.
            var erro = Assert.Throws<Exception>(() => RegistradoraBusiness.GetRegistradoraAbertura(ComId(new FinanceiroRegistradoraVO(), 2)));

            Assert.Equal("Registradora 2 com duplicidade de abertura", erro.Message);
        }
    }
}
