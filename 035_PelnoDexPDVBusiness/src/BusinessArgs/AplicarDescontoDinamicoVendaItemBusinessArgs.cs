/*
 * Carries an item number and a discount amount to apply to that sale item.
 */
namespace PelnoDex.PDV.Business.BusinessArgs
{
    public class AplicarDescontoDinamicoVendaItemBusinessArgs
    {
        #region declarations

        public int Item { get; set; }
        public decimal DescontoValor { get; set; }
        
        #endregion
    }
}
