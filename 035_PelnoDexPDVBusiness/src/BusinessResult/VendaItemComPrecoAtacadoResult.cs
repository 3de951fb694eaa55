/*
 * Value type pairing a product id with its sale-price total and wholesale-price total.
 */
namespace PelnoDex.PDV.Business.BusinessResult
{
    public struct VendaItemComPrecoAtacadoResult
    {
        #region declarations

        public double ProdutoId { get; set; }
        public decimal PrecoVendaTotal { get; set; }
        public decimal PrecoAtacadoTotal { get; set; }

        #endregion
    }
}
