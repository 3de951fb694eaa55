using System;

namespace Veltatec.Win.UI.Args
{
    /// <summary>
    /// Last check before the item is confirmed; Cancelled keeps the dialog open.
    /// </summary>
    public class FrmLancaItemValidaInformacoesEventArgs : EventArgs
    {
        public bool Cancelled { get; set; }
    }
}
