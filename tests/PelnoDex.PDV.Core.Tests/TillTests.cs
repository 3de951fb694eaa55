/*
 * Exercises register 1's till: opening, refusing a second opening, a sale and a cash withdrawal
 * followed by closing with a counted amount, and the rule that a sale needs an open till. Tests
 * that need a known state first close any open till through FecharRegistradora, and openings come
 * from SaleTests.AbrirRegistradora. FecharRegistradora runs the whole closing in one transaction:
 * fetch the unclosed opening, run the count, confirm the closing, read back the totals, commit.
 */
using System;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Operacoes.ECF;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Enums;
using Xunit;

namespace PelnoDex.PDV.Core.Tests
{
    /// <summary>
    /// Under xUnit's collection fixture, every class marked [Collection("pdv")] shares a single
    /// PdvFixture instance and never runs in parallel with another. This keeps their use of
    /// register 1 in sequence.
    /// </summary>
    [CollectionDefinition("pdv")]
    public class PdvCollection : ICollectionFixture<PdvFixture>
    {
    }

    /// <summary>
    /// The till of register 1 through the business classes, as the PDV program calls them.
    /// </summary>
    [Collection("pdv")]
    public class TillTests
    {
        private static OperadorVO Operador() => VendedorBusiness.GetOperadorById(1);

        [Fact]
        public void OpenTheTill()
        {
            // Closing first, with 0 counted, makes the opening below start from a closed till even
            // if an earlier test left one open.
            if (FinanceiroRegistradoraMovimentoBusiness.ContemAbertura(Operador(), null))
                FecharRegistradora(0);

            using (var em = PdvFixture.NewEm())
            {
                em.BeginTransaction();
                var abertura = FinanceiroRegistradoraMovimentoBusiness.EfetuarAbertura(em, Operador(), 0, "127.0.0.1", "pdv");
                em.CommitTransaction();

                Assert.NotNull(abertura.Id);
            }

            Assert.True(FinanceiroRegistradoraMovimentoBusiness.ContemAbertura(Operador(), null));

            // A second opening of the same register is refused while the first one is open.
            using (var em = PdvFixture.NewEm())
            {
                Assert.Throws<InvalidOperationException>(() => FinanceiroRegistradoraMovimentoBusiness.EfetuarAbertura(em, Operador(), 0, "127.0.0.1", "pdv"));
            }

            // Closes again so this test leaves no open till behind.
            FecharRegistradora(0);
        }

        [Fact]
        public void WithdrawalAndClosingTotals()
        {
            if (FinanceiroRegistradoraMovimentoBusiness.ContemAbertura(Operador(), null))
                FecharRegistradora(0);
            SaleTests.AbrirRegistradora();
            var venda = SaleTests.VendaPaga(1, 25m, 25m);
            VendaBusiness.FinalizarVenda(venda);

            // The till holds the 25 cash sale; the withdrawal of 10 on cost centre 14 brings its
            // computed cash to 25 − 10 = 15.
            ComprovanteNaoFiscalBusiness.EfetuarSangria(Operador(), 1, FinanceiroCentroCustoBusiness.GetCentroCusto(14), null, 10m, "Sangria",
                OperacaoNaoFiscalEstadoEnum.Iniciado, "PDV001", null);

            using (var em = PdvFixture.NewEm())
            {
                var totais = FinanceiroRegistradoraMovimentoBusiness.GetAberturaConferencia(em, Operador());
                Assert.Equal(15m, totais.ValorCalculadoDinheiro);
            }

            // Counting 14 against 15 computed gives a cash difference of 14 − 15 = −1.
            var conferido = FecharRegistradora(14m);
            Assert.Equal(-1m, conferido.ValorDiferencaDinheiro);
            Assert.False(FinanceiroRegistradoraMovimentoBusiness.ContemAbertura(Operador(), null));

            // The closed till waits for the back office: its closing is listed as not exported.
            Assert.Contains(FinanceiroRegistradoraMovimentoBusiness.GetRegistradoraAberturaOuEncerramentoNaoExportados(),
                r => r.IsEncerrada && !r.IsEncerramentoExportado);
        }

        [Fact]
        public void NoSaleWithoutOpenTill()
        {
            if (FinanceiroRegistradoraMovimentoBusiness.ContemAbertura(Operador(), null))
                FecharRegistradora(0);

            Assert.Throws<InvalidOperationException>(() => SaleTests.IniciarVenda());
        }

        [Fact]
        public void ClosingDifferencesThatCancelOutAreListed()
        {
            // Cash is 5 over and card 5 under: the total difference is zero, each method's is not.
            var conferido = new Domain.Entities.Operacao.Financeiro.Registradora.FinanceiroRegistradoraAberturaVW
            {
                ValorCalculadoDinheiro = 10m, ValorConferenciaDinheiro = 15m, ValorDiferencaDinheiro = 5m,
                ValorCalculadoCartao = 25m, ValorConferenciaCartao = 20m, ValorDiferencaCartao = -5m
            };

            // Each key holds that method's own difference, 15 − 10 = 5 for cash and 20 − 25 = −5
            // for card, which their zero sum would hide.
            var diferencas = conferido.GetValoresComDiferenca();
            Assert.Equal(5m, diferencas["Dinheiro"]);
            Assert.Equal(-5m, diferencas["Cartao"]);
        }

        /// <summary>
        /// Closes operator 1's open till with the given counted cash and returns the opening's
        /// checked totals. Operador and its register are set on the fetched opening before
        /// EfetuarConferencia takes it, and ConfirmarEncerramento follows the count. The totals are
        /// read through the same NewEm() before commit, so they already show the closing just
        /// written.
        /// </summary>
        internal static Domain.Entities.Operacao.Financeiro.Registradora.FinanceiroRegistradoraAberturaVW FecharRegistradora(decimal dinheiroContado)
        {
            using (var em = PdvFixture.NewEm())
            {
                em.BeginTransaction();
                var abertura = FinanceiroRegistradoraMovimentoBusiness.GetAberturaNaoEncerrada(em, Operador());
                abertura.Operador = Operador();
                abertura.Registradora = Operador().Registradora;
                var encerramento = FinanceiroRegistradoraMovimentoBusiness.EfetuarConferencia(new RegistradoraEfetuaEncerramentoBusinessArgs
                {
                    EntityManager = em,
                    Abertura = abertura,
                    ValorInformadoDinheiro = dinheiroContado
                });
                FinanceiroRegistradoraMovimentoBusiness.ConfirmarEncerramento(em, encerramento);
                var conferido = FinanceiroRegistradoraMovimentoBusiness.GetAberturaConferencia(em, abertura);
                em.CommitTransaction();
                return conferido;
            }
        }
    }
}
