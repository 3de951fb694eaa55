using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ApiServers;
using PelnoDex.PDV.Business.Operacoes.Delivery;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Delivery.Services;
using PelnoDex.PDV.Sistema;
using Veltatec.Api.Shared.Utils;
using Veltatec.Api.eCommerce.Client.Results;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// A delivery-hub order (the order hub stand-in) accepted through ZeDeliveryService and made a
    /// sale on the sale tab, as PanelDeliveryBase and PanelPdv do.
    /// </summary>
    [Collection("pdv")]
    public class DeliveryTests
    {
        [Fact]
        public async Task AnAcceptedOrderBecomesTheSale()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var porta = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var api = new ApiServer(porta))
            {
                api.Start();
                var host = $"http://127.0.0.1:{porta}";
                Environment.SetEnvironmentVariable(ApiUrlUtils.HOST_SETTING, host);
                try
                {
                    PdvFixture.Run("UPDATE TbCad_Produto SET CodigoZeDelivery = 'ZE10' WHERE cProduto = 10");
                    // The marketplace places the order on the hub.
                    var novo = $"{{\"Cnpj\":\"{PdvFixture.Cnpj}\",\"Provider\":\"HUBDELIVERY\",\"Pedido\":{{\"Codigo\":\"Z1\",\"SubTotal\":50,\"Total\":50," +
                               "\"Itens\":[{\"Referencia\":\"ZE10\",\"Descricao\":\"ARROZ 5KG\",\"Qtd\":2,\"Preco\":25,\"TotalBruto\":50,\"TotalLiquido\":50}]}}";
                    using (var client = new HttpClient())
                        (await client.PostAsync(host + "/hubapi/api/novopedido", new StringContent(novo, Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();

                    // PanelDeliveryBase: the orders searched and the chosen one accepted.
                    var service = new ZeDeliveryService();
                    var consulta = await service.ConsultarPedidos();
                    Assert.Null(consulta.ErroMsg);
                    var pedido = consulta.Pedidos.Single(p => p.Codigo == "Z1");
                    var erros = new List<string>();
                    await service.AceitarPedido(pedido, null, null, erros.Add, erros.Add);
                    Assert.Empty(erros);

                    // Accepted once: the confirmed order is not accepted again.
                    var confirmado = (await service.RecuperarPedido(pedido, erros.Add)).Pedidos.Single();
                    await Assert.ThrowsAnyAsync<Exception>(() => service.AceitarPedido(confirmado, null, null, null, null));

                    // VenderPedido: the accepted order is rung up on the sale tab
                    // (FrmMain.GerarVendaDelivery), the sale screen's worker adding its items.
                    var pedidoAceito = DeliveryBusiness.GetPedidoByIdePedido(pedido.IdePedido);
                    Terminal.Entrar();
                    var avisos = Tela.ConfirmarAvisos();
                    Global.Venda = null;
                    Global.EstadoVenda = OpenAC.Net.TEF.EstadoVenda.Livre;
                    Tela.NaTela(() => typeof(FrmMain).GetMethod("GerarVendaDelivery", Tela.Privado).Invoke(Global.FrmMain, new object[] { pedidoAceito }));
                    for (var i = 0; i < 300 && (Global.Venda?.DeliveryPedidoId != pedidoAceito.PedidoId || !ReceiveData.PodeReceber); i++)
                        await Task.Delay(100);
                    // The CPF question is off (the terminal's default), so it is not asked, and no
                    // error is shown.
                    Assert.Empty(avisos);
                    var venda = Global.Venda;
                    Assert.Equal(pedidoAceito.PedidoId, venda.DeliveryPedidoId);
                    VendaBusiness.SubTotalizarVenda(venda);
                    Assert.Equal(50m, venda.ValorTotal);
                }
                finally
                {
                    Environment.SetEnvironmentVariable(ApiUrlUtils.HOST_SETTING, null);
                }
            }
        }

        [Fact]
        public void TheItemsOfAnOrderNotYetStoredAreStoredAndReturned()
        {
            // PanelDeliveryBase's item view of an order the hub lists but this terminal has not
            // yet stored.
            var pedido = new Pedido
            {
                IdePedido = "Z2", Codigo = "Z2", SubTotal = 25, Total = 25,
                Itens = new List<PedidoItem> { new PedidoItem { Referencia = "ZE10", Descricao = "ARROZ 5KG", Qtd = 1, Preco = 25, TotalBruto = 25, TotalLiquido = 25 } }
            };
            var avisos = new List<string>();
            var itens = new ZeDeliveryService().GetPedidoAceitoItens(pedido, avisos.Add);
            Assert.Empty(avisos);
            Assert.Equal(25m, Assert.Single(itens).PrecoTotalLiquido);
        }
    }
}
