using System;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Base.Utils;

namespace Veltatec.Bombas.Monitor.UserControls
{
    /// <summary>
    /// One delivery read from the controller, shown as a row of the Abast tab.
    /// </summary>
    public class UcAbastecimentoItem : UserControl
    {
        private readonly Label lblAbastecimento;

        public UcAbastecimentoItem()
        {
            lblAbastecimento = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
            Controls.Add(lblAbastecimento);
            Size = new Size(800, 34);
            Margin = new Padding(0, 0, 0, 4);
            BackColor = Color.WhiteSmoke;
        }

        public static UcAbastecimentoItem New(string bico, decimal volume, decimal precoUnitario, decimal totalPagar, decimal encerrante, DateTime dataHora)
        {
            var item = new UcAbastecimentoItem();
            item.lblAbastecimento.Text = string.Format("{0}   Bico {1}   {2} L x {3} = {4}   Encerrante: {5}",
                dataHora.FormatDateTime(), bico, volume.FormatNumber(3), precoUnitario.FormatNumber(3), totalPagar.FormatNumber(2), encerrante.FormatNumber(2));
            return item;
        }
    }
}
