/*
 * Posts orders to the fixture's hub endpoint as a delivery platform would, then lists, accepts,
 * concludes and undoes them through HubDeliveryHelper. It also checks the per-provider maps from
 * raw status and payment texts to StatusPedido and FormaPagamentoPedido. Orders of the shared
 * fixture CNPJ build up across tests, so the listing test uses a store of its own.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Veltatec.Api.eCommerce.Client.Arguments;
using Veltatec.Api.eCommerce.Client.Enums;
using Veltatec.Api.eCommerce.Client.Helpers;
using Veltatec.Api.eCommerce.Client.Mappers;
using Xunit;

namespace Veltatec.Api.Tests
{
    [Collection("ApiServers")]
    public class HubDeliveryTests
    {
        private readonly ApiServersFixture fixture;

        public HubDeliveryTests(ApiServersFixture fixture) => this.fixture = fixture;

        /// <summary>
        /// Posts one order for the given store and provider and returns the idePedido of the JSON
        /// answer; its total of 42.9 is 3 × 14.3.
        /// </summary>
        private async Task<string> NovoPedido(string cnpj, string provider)
        {
            var pedido = new
            {
                Codigo = "4521",
                FormaPagamento = "Online Pix",
                Total = 42.9m,
                Cliente = new { CPF = "12345678909", Nome = "MARIA EXEMPLO DA SILVA", Bairro = "0", CEP = "01310-100" },
                Itens = new[] { new { Descricao = "Refrigerante 2L", Qtd = 3m, Preco = 14.3m } }
            };
            return (string)(await fixture.Post("/hubapi/api/novopedido", new { Cnpj = cnpj, Provider = provider, Pedido = pedido }))["idePedido"];
        }

        [Fact]
        public async Task OrdersAreListedAndAccepted()
        {
            const string loja = "44.555.666/0001-81";
            var idePedido = await NovoPedido(loja, "HUBDELIVERY");

            // A null id lists every order of the store, so Single holds only while this store has
            // just this one order. The order posted as HUBDELIVERY is listed under ZeDelivery,
            // with the hyphen removed from the CEP and Bairro "0" read back as null.
            var pedido = (await HubDeliveryHelper.ConsultarPedidos(new ConsultarPedidosArgs(loja, TipoProvider.ZeDelivery, null))).Single();
            Assert.Equal((idePedido, TipoProvider.ZeDelivery, StatusPedido.CREATED, "01310100", null), (pedido.IdePedido, pedido.Provider, pedido.StatusPedido1, pedido.CEP, pedido.Bairro));
            Assert.Equal(3m, pedido.Itens[0].Qtd);

            // Accepting moves the order from CREATED to CONFIRMED; the second listing is narrowed
            // to the order's id.
            await HubDeliveryHelper.AceitarPedido(new AceitarPedidoArgs(loja, TipoProvider.ZeDelivery, idePedido));

            pedido = (await HubDeliveryHelper.ConsultarPedidos(new ConsultarPedidosArgs(loja, TipoProvider.ZeDelivery, idePedido))).Single();
            Assert.Equal(StatusPedido.CONFIRMED, pedido.StatusPedido1);
        }

        [Fact]
        public async Task ConclusionIsUndoneWithCouponZero()
        {
            var idePedido = await NovoPedido(ApiServersFixture.Cnpj, "VIPCOMMERCE");
            var mapper = StatusMapperFactory.Create(TipoProvider.VipCommerce);
            // Reads the order by its id and maps its raw VipCommerce status text through the
            // provider's mapper.
            async Task<StatusPedido> Status() => mapper.Map((await HubDeliveryHelper.ConsultarPedidos(new ConsultarPedidosArgs(ApiServersFixture.Cnpj, TipoProvider.VipCommerce, idePedido))).Single().Status);

            await HubDeliveryHelper.AceitarPedido(new AceitarPedidoArgs(ApiServersFixture.Cnpj, TipoProvider.VipCommerce, idePedido));
            await HubDeliveryHelper.ConcluirPedido(new ConcluirPedidoArgs(ApiServersFixture.Cnpj, TipoProvider.VipCommerce, idePedido, "881"));
            Assert.Equal(StatusPedido.CONCLUDED, await Status());

            // Undoing the conclusion with the same arguments brings the order back to CONFIRMED,
            // not to CREATED.
            await HubDeliveryHelper.CancelarConclusaoPedido(new ConcluirPedidoArgs(ApiServersFixture.Cnpj, TipoProvider.VipCommerce, idePedido, "881"));
            Assert.Equal(StatusPedido.CONFIRMED, await Status());
        }

        [Fact]
        public async Task UnknownOrderIsRefused()
        {
            var ex = await Assert.ThrowsAsync<InvalidOperationException>(() => HubDeliveryHelper.AceitarPedido(new AceitarPedidoArgs(ApiServersFixture.Cnpj, TipoProvider.ZeDelivery, "naoexiste")));
            Assert.Contains("Pedido não encontrado", ex.Message);
        }

        [Fact]
        public void EachProviderKeepsItsOwnMaps()
        {
            // ZeDelivery's maps are built first, so the VipCommerce lookups that follow would fail
            // if the factories let one provider's map stand in for another's.
            StatusMapperFactory.Create(TipoProvider.ZeDelivery);
            FormaPagamentoMapperFactory.Create(TipoProvider.ZeDelivery);

            Assert.Equal(StatusPedido.CONCLUDED, StatusMapperFactory.Create(TipoProvider.VipCommerce).Map("Entregue"));
            // A debit paid on delivery is mapped to card.
            Assert.Equal(FormaPagamentoPedido.Cartao, FormaPagamentoMapperFactory.Create(TipoProvider.VipCommerce).Map("Débito - Pagamento na Entrega"));
            Assert.Equal(StatusPedido.CONCLUDED, StatusMapperFactory.Create(TipoProvider.ZeDelivery).Map("concluded"));
        }
    }
}
