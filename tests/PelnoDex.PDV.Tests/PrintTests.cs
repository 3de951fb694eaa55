using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Helpers;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// The PDV's prints through its own print calls, on the print server stand-in's printer.
    /// </summary>
    [Collection("pdv")]
    public class PrintTests
    {
        [Fact]
        public void ReceiptOfAFinishedSaleHoldsItsItemsAndTotal()
        {
            using (var impressora = new Impressora())
            {
                var venda = Terminal.IniciarVenda();
                Terminal.Vender(venda, "10", 2);
                VendaBusiness.SubTotalizarVenda(venda);
                Terminal.Pagar(venda, 1, 50m);
                VendaBusiness.FinalizarVenda(venda);

                // The payment panel's print once a non-fiscal sale is concluded.
                PrintEngineHelper.ImprimirCupomVenda(venda);

                Assert.Single(impressora.Servidor.Trabalhos);
                Assert.Contains("ARROZ 5KG", impressora.Impresso);
                Assert.Contains("2.000 x 25.00 = 50.00", impressora.Impresso);
                Assert.Contains("TOTAL R$ 50.00", impressora.Impresso);
            }
        }
    }
}
