using System.Collections.Generic;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    /// <summary>
    /// A list of sales, as the NF-e emission of the admin menu takes them.
    /// </summary>
    public class VendaListVO : List<VendaVO>
    {
        public VendaListVO()
        {
        }

        public VendaListVO(IEnumerable<VendaVO> vendas) : base(vendas)
        {
        }
    }
}
