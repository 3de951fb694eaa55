using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PelnoDex.PDV.Sistema;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// The main form (FrmMain) as the program runs it, for the jobs that go through its panels.
    /// </summary>
    public static class Tela
    {
        public const BindingFlags Privado = BindingFlags.NonPublic | BindingFlags.Instance;

        static FrmMain frmMain;

        /// <summary>
        /// The main form as Global.IniciarFrmMain makes it, its window created on a thread of its own
        /// that runs the message loop, as the program runs it.
        /// </summary>
        public static FrmMain Principal()
        {
            if (frmMain != null)
                return frmMain;
            var pronto = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                // The login screen (FrmLoadConfig) opens the main form from its own message loop,
                // whose synchronization context the main form keeps for its workers.
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                typeof(Global).GetMethod("IniciarFrmMain", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { false });
                var handle = Global.FrmMain.Handle;
                var pdvHandle = ((Control)typeof(FrmMain).GetProperty("PanelPdv", Privado).GetValue(Global.FrmMain)).Handle;
                pronto.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            pronto.Wait();
            // The register is free, as the sale screen's start check leaves it with no sale open.
            Global.EstadoVenda = OpenAC.Net.TEF.EstadoVenda.Livre;
            return frmMain = Global.FrmMain;
        }

        public static void NaTela(Action acao) => Principal().Invoke(acao);

        /// <summary>
        /// The operator answers the warnings the form shows (OK); their captions are kept.
        /// </summary>
        public static List<string> ConfirmarAvisos()
        {
            NaTela(() =>
            {
                avisos.Clear();
                if (confirmador != null)
                    return;
                confirmador = new System.Windows.Forms.Timer { Interval = 200 };
                confirmador.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms)
                        if (form.Modal && form != frmMain)
                        {
                            avisos.Add(form.Text);
                            form.Close();
                            return;
                        }
                };
                confirmador.Start();
            });
            return avisos;
        }

        static readonly List<string> avisos = new List<string>();
        static System.Windows.Forms.Timer confirmador;

        /// <summary>
        /// A private member of the sale screen (PanelPdv) run on the form's thread, as its keys run it.
        /// </summary>
        public static void NaPanelPdv(string metodo, params object[] args)
        {
            var pdv = typeof(FrmMain).GetProperty("PanelPdv", Privado).GetValue(Principal());
            NaTela(() => pdv.GetType().GetMethod(metodo, Privado, null, Array.ConvertAll(args, a => a.GetType()), null).Invoke(pdv, args));
        }
    }
}
