using PelnoDex.PDV.Domain.Entities.Operacao.Venda;

namespace PelnoDex.PDV.Web.Extensions
{
    internal static class VendaExtension
    {
        /// <summary>
        /// The name of the PDV operator who made the sale, the user name the SAFE records keep.
        /// </summary>
        public static string GetOperadorNome(this VendaVO venda)
        {
            return venda.Operador?.Nome;
        }
    }
}
