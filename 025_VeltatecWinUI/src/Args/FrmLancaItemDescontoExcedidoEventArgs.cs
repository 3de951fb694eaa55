using System;

namespace Veltatec.Win.UI.Args
{
    /// <summary>
    /// Price typed below the minimum; a handler authorises it through IsDescontoAutorizado.
    /// </summary>
    public class FrmLancaItemDescontoExcedidoEventArgs : EventArgs
    {
        public decimal PrecoVenda { get; set; }
        public decimal PrecoUnitarioMinimoValor { get; set; }
        public decimal PrecoUnitarioLiquido { get; set; }
        public decimal DescontoPercentual { get; set; }
        public decimal DescontoValor { get; set; }
        public string Descricao { get; set; }
        public bool IsDescontoAutorizado { get; set; }
    }
}
