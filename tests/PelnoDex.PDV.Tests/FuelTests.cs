using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// Fuel: a delivery the pump monitor stored in the pump table (TbOpr_AbastecimentoLeitura),
    /// confirmed at the fuel tab (PanelAbastecimento) and rung up by the sale screen as an item.
    /// </summary>
    [Collection("pdv")]
    public class FuelTests
    {
        [Fact]
        public void APumpDeliveryIsRungUpAndCannotGoIntoAnotherSale()
        {
            PdvFixture.Run(
                "INSERT INTO TbCad_Produto (cProduto, Descricao, Unidade, PrecoVenda, NCM, Origem, Cfop, IcmsCst, PisCst, CofinsCst) " +
                "VALUES (20, 'GASOLINA COMUM', 'L', 5.89, '27101259', '0', '5656', '500', '04', '04')",
                "INSERT INTO TbCad_ProdutoTabelaPreco (cTabelaPreco, cProduto, PrecoVenda) VALUES (1, 20, 5.89)",
                "INSERT INTO TbCad_AbastecimentoBico (cAbastecimentoBico, Descricao, Bico, cProduto) VALUES (1, 'BOMBA 1 GASOLINA', '01', 20)",
                "INSERT INTO TbOpr_AbastecimentoLeitura (cLeitura, Bico, DataHora, PrecoUnitario, VolumeTotal, PrecoTotal, Encerrante, Estado, IsBloqueado) " +
                "VALUES (1, '01', NOW(), 5.89, 10, 58.90, 1000, 4, 0)");
            // The station's pumps are read on this machine (FrmGlobalConfig's setting).
            PreferencesHelper.GetGlobalPreferences().AbastecimentoLocal = true;
            Terminal.Entrar();

            // The fuel tab's confirmation: the delivery taken from the pump table, then sold.
            // Any warning shown while the sale opens is confirmed (the CPF question is off).
            Tela.ConfirmarAvisos();
            var abastecimentos = AbastecimentoHelper.ReceiveAndGetAbastecimentoTempCollection(new[] { 1d });
            Tela.NaPanelPdv("EfetuarVendaAbastecimentosTask", abastecimentos);

            var venda = Global.Venda;
            VendaBusiness.SubTotalizarVenda(venda);
            Assert.Equal(58.90m, venda.ValorTotal);
            Assert.True(VendaBusiness.ContemAbastecimentoEmVendaAbertaOuNaoEnviada(
                AbastecimentoHelper.ReceiveAndGetAbastecimentoTempCollection(new[] { 1d }), out _));
        }
    }
}
