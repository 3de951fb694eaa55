using Veltatec.NFe.Client.Helpers;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Veltatec.NFe.Monitor.Panels
{
    /// <summary>
    /// Result row of one invoice: when it finished, which invoice and company, and the SEFAZ
    /// status and reason. Authorised, cancelled and voided invoices are shown in green, any other
    /// status in red.
    /// </summary>
    public class UcNFCeItem : UserControl
    {
        public static UcNFCeItem New(string modelo, string serie, string numero, int cStat, string xMotivo, string empresaInfo)
        {
            var isSucesso = NFeStatusHelper.IsAutorizada(cStat) || NFeStatusHelper.IsCancelada(cStat) || NFeStatusHelper.IsInutilizada(cStat);
            return new UcNFCeItem(
                $"{DateTime.Now:HH:mm:ss} - NF-e modelo {modelo} série {serie} número {numero} {empresaInfo}",
                $"{cStat} - {xMotivo}",
                isSucesso ? Color.DarkGreen : Color.DarkRed);
        }

        private UcNFCeItem(string titulo, string retorno, Color cor)
        {
            Height = 44;
            Margin = new Padding(0, 0, 0, 4);
            Controls.Add(new Label { Text = retorno, Dock = DockStyle.Top, Height = 20, ForeColor = cor, AutoEllipsis = true });
            Controls.Add(new Label { Text = titulo, Dock = DockStyle.Top, Height = 20, Font = new Font(Font, FontStyle.Bold), AutoEllipsis = true });
        }
    }
}
