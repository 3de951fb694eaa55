/*
 * Extends the sale payment arguments with the cheque-specific payment arguments.
 */
namespace PelnoDex.PDV.Business.BusinessArgs
{
    public class IncluiVendaPagamentoChequeBusinessArgs : IncluiVendaPagamentoBusinessArgs
    {
        #region declarations

        public PagamentoChequeBusinessArgs PagamentoChequeArgs { get; set; }
        
        #endregion
    }
}
