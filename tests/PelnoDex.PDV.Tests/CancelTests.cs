using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Panels.Menus;
using PelnoDex.PDV.Panels.Venda;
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
        const BindingFlags Privado = BindingFlags.NonPublic | BindingFlags.Instance;

        static FrmMain frmMain;

        /// <summary>
        /// The main form as Global.IniciarFrmMain makes it, its window created on a thread of its own
        /// that runs the message loop, as the program runs it.
        /// </summary>
        static FrmMain Principal()
        {
            if (frmMain != null)
                return frmMain;
            var pronto = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                typeof(Global).GetMethod("IniciarFrmMain", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { false });
                var handle = Global.FrmMain.Handle;
                var pdvHandle = ((Control)typeof(FrmMain).GetProperty("PanelPdv", Privado).GetValue(Global.FrmMain)).Handle;
                pronto.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            pronto.Wait();
            return frmMain = Global.FrmMain;
        }

        static void NaTela(Action acao) => Principal().Invoke(acao);

        /// <summary>
        /// The operator answers the warnings the form shows (OK); their captions are kept.
        /// </summary>
        static System.Collections.Generic.List<string> ConfirmarAvisos()
        {
            var avisos = new System.Collections.Generic.List<string>();
            NaTela(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms)
                        if (form.Modal && form != frmMain)
                        {
                            lock (avisos)
                                avisos.Add(form.Text);
                            form.Close();
                            return;
                        }
                };
                timer.Start();
            });
            return avisos;
        }

        static Task Cancelar(VendaVO venda, bool subtotalizada)
        {
            var menu = (PanelMenuAdm)typeof(FrmMain).GetProperty("PanelMenuAdm", Privado).GetValue(Principal());
            var argsType = typeof(PanelMenuAdm).GetNestedType("CancelarVendaArgs", BindingFlags.NonPublic);
            var args = Activator.CreateInstance(argsType);
            argsType.GetProperty("Venda").SetValue(args, venda);
            argsType.GetProperty("IsSubtotalizada").SetValue(args, subtotalizada);
            argsType.GetProperty("Supervisor").SetValue(args, AppConfig.Ambiente.Operador.DefaultText);
            return (Task)typeof(PanelMenuAdm).GetMethod("CancelarVendaAsync", Privado).Invoke(menu, new[] { args });
        }

        [Fact]
        public void AnItemCancelledAtTheSaleScreenLeavesTheSubtotal()
        {
            var venda = Terminal.IniciarVenda();
            var item = Terminal.Vender(venda, "10", 2);
            Terminal.Vender(venda, "7890000000017", 1);
            Global.Venda = venda;

            var pdv = typeof(FrmMain).GetProperty("PanelPdv", Privado).GetValue(Principal());
            NaTela(() => typeof(PanelPdv).GetMethod("CancelarItemVendido", Privado, null, new[] { typeof(int), typeof(string) }, null)
                .Invoke(pdv, new object[] { item, AppConfig.Ambiente.Operador.DefaultText }));

            VendaBusiness.SubTotalizarVenda(venda);
            Assert.Equal(25m, venda.ValorTotal);
        }

        [Fact]
        public void TheSaleInProgressIsCancelled()
        {
            var venda = Terminal.IniciarVenda();
            Terminal.Vender(venda, "10", 1);
            Global.Venda = venda;

            var avisos = ConfirmarAvisos();
            Assert.True(Cancelar(venda, false).Wait(60000));
            // Printing stays out: the operator is told the cancellation receipt did not print.
            Assert.NotEmpty(avisos);

            Assert.Equal(VendaEstadoEnum.Cancelada, VendaBusiness.GetVendaPorId(venda.Id.Value).Estado);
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
