using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Helpers;

namespace PelnoDex.PDV.Forms.Venda
{
    /// <summary>
    /// On a food-service terminal asks whether the identified sale is a delivery; a delivery
    /// gets its delivery control (consumer address and receipt).
    /// </summary>
    public class FrmVendaFoodServiceTipoAtendimento : FrmIdentificaConsumidor
    {
        public static bool ObterInformacoesControlarEntrega(VendaVO venda)
        {
            if (!MessageBoxExtensions.ShowQuestion("Tipo de Atendimento", "Venda para entrega?"))
                return false;

            return VendaHelper.GerarValidarControleEntrega(venda, null);
        }

        public FrmVendaFoodServiceTipoAtendimento() : base(null, true)
        {
        }
    }
}
