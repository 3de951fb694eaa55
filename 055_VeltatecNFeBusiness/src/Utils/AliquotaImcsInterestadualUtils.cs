/*
 * Exposes the ICMS rate lookup of the statically imported tax helper under a business-layer name,
 * passing origin and destination states straight through and returning its success flag and four
 * rates unchanged.
 */
using static Veltatec.NFe.Resource.Helpers.TributacaoHelper;

namespace Veltatec.NFe.Business.Utils
{
    public static class AliquotaImcsInterestadualUtils
    {


        /// <summary> 
        /// Retorno das variaves stash
        /// aliquotaFcp => AliquotaFcp  
        /// aliquotaIcmsUfDestino => AliquotaIcmsUfDestino
        /// aliquotaIcmsInterestadualNacional, =>AliquotaIcmsInterestadualNacional
        /// aliquotaIcmsInterestadualImportada =>AliquotaIcmsInterestadualImportada
        /// </summary>
        public static bool GetAliquotasIcms(string ufOrigem, string ufDestino, out decimal aliquotaFcp, out decimal aliquotaIcmsUfDestino, out decimal aliquotaIcmsInterestadualNacional, out decimal aliquotaIcmsInterestadualImportada)  
            => GetAliquotas(ufOrigem, ufDestino, out aliquotaFcp, out aliquotaIcmsUfDestino, out aliquotaIcmsInterestadualNacional, out aliquotaIcmsInterestadualImportada);
    }
}
