/*
 * Extends the sale payment arguments with the card-specific payment arguments.
 */
namespace PelnoDex.PDV.Business.BusinessArgs
{
    public class IncluiVendaPagamentoCartaoBusinessArgs : IncluiVendaPagamentoBusinessArgs
    {
        #region declarations

        public PagamentoCartaoBusinessArgs PagamentoCartaoArgs { get; set; }
        
        #endregion
    }
}
