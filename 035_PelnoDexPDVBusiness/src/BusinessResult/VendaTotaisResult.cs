/*
 * Value type holding a sale's totals: gross value, freight, discount, surcharge, services,
 * payments, net value and item quantity. ToString shows only the net value, formatted with the
 * current culture.
 */
using System;

namespace PelnoDex.PDV.Business.BusinessResult
{
    public struct VendaTotaisResult
    {
        #region declarations

        public decimal ValorTotal { get; set; }
        public decimal FreteValorTotal { get; set; }
        public decimal DescontoValorTotal { get; set; }
        public decimal AcrescimoValorTotal { get; set; }
        public decimal ServicosValorTotal { get; set; }
        public decimal PagamentosValorTotal { get; set; }
        public decimal ValorTotalLiquido { get; set; }
        public decimal QuantidadeItensTotal { get; set; }

        #endregion

        public override string ToString()
        {
            return Convert.ToString(this.ValorTotalLiquido);
        }
    }
}
