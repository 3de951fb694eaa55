/*
 * Raw customer and address text for an order, read through Pedido's derived properties, which turn
 * "0" into null for some fields.
 */
namespace Veltatec.Api.eCommerce.Client.Results
{
    public class PedidoCliente
    {
        public string CPF { get; set; }

        public string Nome { get; set; }

        public string Endereco { get; set; }

        public string Complemento { get; set; }

        public string Bairro { get; set; }

        public string Cidade { get; set; }

        public string UF { get; set; }

        public string CEP { get; set; }
    }
}
