using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Helpers;

namespace PelnoDex.PDV.Forms.Venda
{
    /// <summary>
    /// Edits the consumer identified on a sale and stores the result on the sale.
    /// </summary>
    public class FrmConsumidorEditaByVenda : FrmIdentificaConsumidor
    {
        public static bool EditarConsumidor(VendaVO venda)
        {
            if (!IdentificarConsumidorVenda(venda, out var cliente))
                return false;

            VendaHelper.IdentificarConsumidorVenda(venda, cliente);
            return true;
        }

        public FrmConsumidorEditaByVenda() : base(null, false)
        {
        }
    }
}
