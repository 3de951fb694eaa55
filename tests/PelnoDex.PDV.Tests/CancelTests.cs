/*
 * Drives cancellations through the running main form: an item cancelled on the sale panel and a
 * whole sale cancelled from the admin menu. The menu's cancel is private, so Cancelar reaches it
 * by reflection, builds its private arguments and returns the task it starts, which the tests wait
 * on. Each sale is started and filled through Terminal and set as Global.Venda so the panels act
 * on it.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Panels.Menus;
using PelnoDex.PDV.Sistema;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// Cancellations on the main form (FrmMain) as its panels make them: an item cancelled at the
    /// sale screen (PanelPdv, F6) and the sale cancelled from the administration menu (PanelMenuAdm).
    /// </summary>
    [Collection("pdv")]
    public class CancelTests
    {
        /// <summary>
        /// Reads FrmMain's private PanelMenuAdm from the main screen and fills the nested
        /// non-public CancelarVendaArgs with three values: the sale, whether it is subtotalised,
        /// and the operator default text as supervisor. It then invokes the private
        /// CancelarVendaAsync. If any of these members is renamed, its lookup returns null and the
        /// test fails with an exception.
        /// </summary>
        static Task Cancelar(VendaVO venda, bool subtotalizada)
        {
            var menu = (PanelMenuAdm)typeof(FrmMain).GetProperty("PanelMenuAdm", Tela.Privado).GetValue(Tela.Principal());
            var argsType = typeof(PanelMenuAdm).GetNestedType("CancelarVendaArgs", BindingFlags.NonPublic);
            var args = Activator.CreateInstance(argsType);
            argsType.GetProperty("Venda").SetValue(args, venda);
            argsType.GetProperty("IsSubtotalizada").SetValue(args, subtotalizada);
            argsType.GetProperty("Supervisor").SetValue(args, AppConfig.Ambiente.Operador.DefaultText);
            return (Task)typeof(PanelMenuAdm).GetMethod("CancelarVendaAsync", Tela.Privado).Invoke(menu, new[] { args });
        }

        [Fact]
        public void AnItemCancelledAtTheSaleScreenLeavesTheSubtotal()
        {
            var venda = Terminal.IniciarVenda();
            var item = Terminal.Vender(venda, "10", 2);
            Terminal.Vender(venda, "7890000000017", 1);
            Global.Venda = venda;

            // Cancels the first line, 2 units; after a fresh subtotal only the other line's 25
            // remains.
            Tela.NaPanelPdv("CancelarItemVendido", item, AppConfig.Ambiente.Operador.DefaultText);

            VendaBusiness.SubTotalizarVenda(venda);
            Assert.Equal(25m, venda.ValorTotal);
        }

        [Fact]
        public void TheSaleInProgressIsCancelled()
        {
            var venda = Terminal.IniciarVenda();
            Terminal.Vender(venda, "10", 1);
            Global.Venda = venda;

            Tela.ConfirmarAvisos();
            // Wait(60000) returns false if the task has not ended within 60 seconds, which fails
            // the assertion instead of hanging the run.
            Assert.True(Cancelar(venda, false).Wait(60000));

            Assert.Equal(VendaEstadoEnum.Cancelada, VendaBusiness.GetVendaPorId(venda.Id.Value).Estado);
        }

        [Fact]
        public void ASubtotalisedSaleCancelledPrintsItsCancellationSlip()
        {
            var venda = Terminal.IniciarVenda();
            Terminal.Vender(venda, "10", 1);
            VendaBusiness.SubTotalizarVenda(venda);
            Global.Venda = venda;

            // While the printer is in scope, the cancellation is the only print: exactly one job,
            // naming the sale's id and the 1 × 25 cancelled.
            using (var impressora = new Impressora())
            {
                Tela.ConfirmarAvisos();
                Assert.True(Cancelar(venda, true).Wait(60000));

                Assert.Equal(VendaEstadoEnum.Cancelada, VendaBusiness.GetVendaPorId(venda.Id.Value).Estado);
                Assert.Single(impressora.Servidor.Trabalhos);
                Assert.Contains($"CANCELAMENTO DA VENDA {venda.Id}", impressora.Impresso);
                Assert.Contains("VALOR CANCELADO R$ 25", impressora.Impresso);
            }
        }

        [Fact]
        public void AFinishedSaleIsNotCancelledWithoutTheBackOfficesConsent()
        {
            var venda = Terminal.IniciarVenda();
            Terminal.Vender(venda, "10", 1);
            VendaBusiness.SubTotalizarVenda(venda);
            Terminal.Pagar(venda, 1, 25m);
            VendaBusiness.FinalizarVenda(venda);

            // The last sale, finished, is cancelled only once the back office (offline here) agrees.
            Assert.ThrowsAny<Exception>(() => Cancelar(venda, true).Wait());
            Assert.Equal(VendaEstadoEnum.Finalizada, VendaBusiness.GetVendaPorId(venda.Id.Value).Estado);
        }
    }
}
