/*
 * Wraps the payment model object as a single settable property.
 */
using Veltatec.NFe.Model.InfNFe.Pagamento;

namespace Veltatec.NFe.Business.BusinessArgs
{
    public class InfNFePagArgs
    {
        public pag pag { get; set; }
    }
}
