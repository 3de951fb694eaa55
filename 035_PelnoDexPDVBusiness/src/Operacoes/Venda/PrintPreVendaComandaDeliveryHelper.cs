using PelnoDex.PDV.Domain.Entities.Operacao.Venda;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
    /// <summary>
    /// The sale whose pre-sale, table and delivery notes are printed.
    /// </summary>
    internal struct PrintPreVendaComandaDeliveryHelper
    {
        public VendaVO venda;
    }
}
