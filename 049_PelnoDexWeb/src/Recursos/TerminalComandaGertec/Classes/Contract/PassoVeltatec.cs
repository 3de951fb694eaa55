/*
 * Base for terminal steps; each step keeps the MicroTerminalVeltatec it drives and shows messages
 * on its two-line display.
 */
using Veltatec.Terminal.Gertec.Classes;
using Veltatec.Terminal.Gertec.Classes.Contract;
using PelnoDex.Web.Recursos.TerminalComandaGertec.Classes.Servidor;
using System.Web;
using Veltatec.Base.Utils;

namespace PelnoDex.Web.Recursos.TerminalComandaGertec.Classes.Contract
{
    public abstract class PassoVeltatec : Passo
    {
        public MicroTerminalVeltatec MicroTerminal { get; set; }
        public PassoVeltatec(MicroTerminalVeltatec microTerminal)
        {
            MicroTerminal = microTerminal;
        }
        /// <summary>
        /// ShowError displays exactly like ShowMessage.
        /// </summary>
        public void ShowError(string linha1, string linha2 = "")
        {
            ShowMessage(linha1, linha2);
        }
        public void ShowMessage(string linha1, string linha2 = "")
        {
            // Clears the display, writes line one, moves to row 2 column 1 with FeedLine and
            // writes line two, then blocks the calling thread for SleepTime so the message stays
            // visible.
            MicroTerminal.LimparDisplay();
            MicroTerminal.EscreverDisplay(linha1);
            MicroTerminal.FeedLine();
            MicroTerminal.EscreverDisplay(linha2);
            System.Threading.Thread.Sleep(base.SleepTime);
        }
    }
}
