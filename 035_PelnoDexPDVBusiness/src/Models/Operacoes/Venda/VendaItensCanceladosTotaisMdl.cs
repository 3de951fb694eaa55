/*
 * Holds the net total price and count of cancelled sale items.
 */
namespace PelnoDex.PDV.Business.Models.Operacoes.Venda
{
    public class VendaItensCanceladosTotaisMdl
    {
        public decimal PrecoTotalLiquido { get; set; }
        public int Contador { get; set; }
    }
}
