/*
 * An attendance of type 6 for table 12, with one line of two ARROZ 5KG at 25, is imported as a
 * sale. The test checks that the sale becomes a gourmet sale tied to comanda 12 with a total of
 * 50. It then checks that the sale screen refuses to cancel the item, because the item belongs to
 * the table's order.
 */
using System;
using System.Reflection;
using PelnoDex.PDV.Business.Operacoes.PreVenda;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Sistema;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// Gourmet: a table's comanda, as the back office's receive stores it, brought to the sale
    /// screen to close its bill.
    /// </summary>
    [Collection("pdv")]
    public class GourmetTests
    {
        [Fact]
        public void TheComandaBecomesAGourmetSaleWhoseOrderedItemsCannotBeCancelledAtTheSaleScreen()
        {
            PdvFixture.Run(
                "INSERT INTO TbCad_Comanda (cComanda, Descricao, Numero) VALUES (12, 'MESA 12', 12)",
                "INSERT INTO TbOpr_AtendimentoTemp (cAtendimento, Tipo, cVendedor, cCliente, cComanda, DataHora, ValorTotal) VALUES (88, 6, 1, 1, 12, NOW(), 50)",
                "INSERT INTO TbOpr_AtendimentoItemTemp (cAtendimento, Tipo, cAtendimentoItem, cProduto, Ean, Descricao, PrecoVenda, PrecoUnitarioBruto, DescontoValor, Quantidade, PrecoTotalBruto, PrecoTotalLiquido, cVendedor) VALUES " +
                "(88, 6, 1, 10, '7890000000017', 'ARROZ 5KG', 25, 25, 0, 2, 50, 50, 1)");

            // The attendance is read by id 88 and type 6, the same pair inserted above.
            var venda = Terminal.ImportarAtendimento(PreVendaBusiness.GetPreVenda(88, 6));
            Assert.Equal(VendaTipoEnum.AtendimentoGourmet, venda.Tipo);
            Assert.Equal(12d, venda.ComandaId);
            VendaBusiness.SubTotalizarVenda(venda);
            Assert.Equal(50m, venda.ValorTotal);

            // F6 on the sale screen: the item belongs to the table's order.
            Global.Venda = venda;
            // The panel method runs through reflection, so its exception arrives wrapped in
            // TargetInvocationException. GetBaseException unwraps it to reach the message that is
            // checked.
            var erro = Assert.Throws<TargetInvocationException>(() => Tela.NaPanelPdv("CancelarItemVendido", 1, AppConfig.Ambiente.Operador.DefaultText));
            Assert.Contains("Pedido Gourmet", erro.GetBaseException().Message);
        }
    }
}
