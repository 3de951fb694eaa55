using System;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Bombas.Monitor.Args;

namespace Veltatec.Bombas.Monitor.UserControls
{
    /// <summary>
    /// The Log tab: controller errors and service messages, newest first.
    /// </summary>
    public class UcLog : UserControl
    {
        private readonly ListBox lstLog;

        public UcLog(Control owner)
        {
            Font = new Font(owner.Font, FontStyle.Regular);
            lstLog = new ListBox { Dock = DockStyle.Fill, HorizontalScrollbar = true, IntegralHeight = false };
            Controls.Add(lstLog);
        }

        public void Add(ErroRespostaComandoEventArgs e)
        {
            Add(e.Metodo + ": " + e.Erro);
        }

        /// <summary>
        /// Messages can come from the worker threads; they are added on the UI thread.
        /// </summary>
        public void Add(string mensagem)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => Add(mensagem)));
                return;
            }

            lstLog.Items.Insert(0, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " - " + (mensagem ?? string.Empty).Replace("\n", " "));
        }
    }
}
