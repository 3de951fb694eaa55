using PelnoDex.PDV.Business.Operacoes.PreVenda;
using PelnoDex.PDV.Business.Operacoes.Venda;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// The pre-sale tab (PanelPreVenda): a pre-sale as the back office's receive stores it,
    /// confirmed into a sale at the sale screen and closed as NFC-e.
    /// </summary>
    [Collection("pdv")]
    public class PreSaleTests
    {
        [Fact]
        public void ConfirmedPreSaleBecomesTheSaleWithItsBuyerItemsAndDiscounts()
        {
            PdvFixture.Run(
                "INSERT INTO TbOpr_AtendimentoTemp (cAtendimento, Tipo, cVendedor, cCliente, DataHora, ValorTotal, Comprador) VALUES (77, 1, 1, 2, NOW(), 95, 'MARIA')",
                "INSERT INTO TbOpr_AtendimentoItemTemp (cAtendimento, Tipo, cAtendimentoItem, cProduto, Ean, Descricao, PrecoVenda, PrecoUnitarioBruto, DescontoValor, Quantidade, PrecoTotalBruto, PrecoTotalLiquido, cVendedor) VALUES " +
                "(77, 1, 1, 10, '7890000000017', 'ARROZ 5KG', 25, 25, 5, 3, 75, 70, 1), (77, 1, 2, 10, '7890000000017', 'ARROZ 5KG', 25, 25, 0, 1, 25, 25, 1)");

            // What PreVendaHelper.IniciarPreVendaNoSistemaGestor returns once the back office has
            // handed the pre-sale over (type 1) and the receive has stored it.
            var preVenda = PreVendaBusiness.GetPreVenda(77, 1);
            Assert.Equal(2m, preVenda.TotalItens);
            Assert.Equal(95m, preVenda.ValorTotalItens);

            var venda = Terminal.ImportarAtendimento(preVenda);
            Assert.Equal(77d, venda.PreVendaId);
            Assert.Equal("MARIA", venda.Comprador);
            VendaBusiness.SubTotalizarVenda(venda);
            Assert.Equal(95m, venda.ValorTotal);

            Terminal.Pagar(venda, 1, 95m);
            Terminal.ConcluirNfce(venda);
            var xml = NfeBusiness.GetNFe(venda).XmlProcessoNFe;
            Assert.Contains("PV0000000077", xml);
            Assert.Contains("<vDesc>5.00</vDesc>", xml);
            Assert.Contains("<cStat>100</cStat>", xml);
        }
    }
}
