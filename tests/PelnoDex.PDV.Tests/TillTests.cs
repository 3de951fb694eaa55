/*
 * Drives one till cycle through the administration menu's helpers, with every step authorised by
 * the supervisor found by code "4321". Any till still open is closed first, and a new one is
 * opened with a float of 100. A cash sale is made, then a withdrawal of 40 through the panel's
 * private method. The calculated cash is checked, the till is closed with that amount declared,
 * and the closed opening's check is read back through the opening object that was kept.
 */
using System.Reflection;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Panels.Menus;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// The till through the administration menu's steps (PanelMenuAdm): opening with a float,
    /// a withdrawal, the till's running totals and the closing, each authorised by a supervisor.
    /// </summary>
    [Collection("pdv")]
    public class TillTests
    {
        [Fact]
        public void OpeningWithFloatSaleWithdrawalAndClosingBalanceTheCash()
        {
            Terminal.Entrar();
            var supervisor = SupervisorBusiness.GetSupervisor("4321");
            var operador = AppConfig.Ambiente.Operador;
            // What earlier tests left in the till is closed first.
            RegistradoraHelper.EfetuarEncerramento(new EfetuaEncerramentoRegistradoraBusinessArgs { Operador = operador, Supervisor = supervisor }, null, out _);

            // The returned opening is kept so its check can still be read after closing, when the
            // operator no longer has an open till.
            var abertura = RegistradoraHelper.EfetuarAbertura(new EfetuaAberturaRegistradoraBusinessArgs
            {
                Operador = operador,
                SaldoInicial = 100m,
                Supervisor = supervisor
            }, null, out _);

            // A sale closed with the sale screen's cash key.
            var venda = Terminal.IniciarVenda();
            Terminal.Vender(venda, "10", 1);
            VendaBusiness.SubTotalizarVenda(venda);
            Terminal.Pagar(venda, 1, 25m);
            VendaBusiness.FinalizarVenda(venda);

            // EfetuarSangria is private and static on the panel, so it is reached through
            // reflection and invoked with a null target.
            var sangria = typeof(PanelMenuAdm).GetMethod("EfetuarSangria", BindingFlags.NonPublic | BindingFlags.Static);
            sangria.Invoke(null, new object[] { new EfetuaSangriaSuprimentoBusinessArgs
            {
                CentroCusto = FinanceiroCentroCustoBusiness.GetCentroCusto(14),
                Valor = 40m,
                Observacao = "Depósito banco",
                Supervisor = supervisor
            } });

            using (var em = PdvFixture.NewEm())
                Assert.Equal(85m, FinanceiroRegistradoraMovimentoBusiness.GetAberturaConferencia(em, operador).ValorCalculadoDinheiro);

            // The declared 85 is the same amount the till has calculated.
            RegistradoraHelper.EfetuarEncerramento(new EfetuaEncerramentoRegistradoraBusinessArgs
            {
                Operador = operador,
                Supervisor = supervisor,
                ValorInformadoDinheiro = 85m
            }, null, out _);

            // Once closed, the environment no longer reports an open till.
            Assert.False(AppConfig.Ambiente.ContemAbertura);
            using (var em = PdvFixture.NewEm())
            {
                // Read through the kept opening: 85 declared against 85 calculated leaves a
                // difference of zero.
                var conferida = FinanceiroRegistradoraMovimentoBusiness.GetAberturaConferencia(em, abertura);
                Assert.Equal(85m, conferida.ValorConferenciaDinheiro);
                Assert.Equal(0m, conferida.ValorDiferencaDinheiro);
            }
        }
    }
}
