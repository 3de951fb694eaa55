using System;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Utils;
using Veltatec.NFe.Client.Helpers;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// A sale at the sale screen, finished as NFC-e by the payment panel's conclusion, authorised
    /// by the local SEFAZ stand-in.
    /// </summary>
    [Collection("pdv")]
    public class SaleTests
    {
        internal static void PagarEmDinheiro(VendaVO venda, decimal valor)
        {
            using (var em = PdvFixture.NewEm())
            {
                em.BeginTransaction();
                var dinheiro = FinanceiroFormaPagamentoBusiness.GetFormaPagamentoById(1);
                VendaBusiness.IncluirVendaPagamento(new IncluiVendaPagamentoBusinessArgs
                {
                    EntityManager = em,
                    Venda = venda,
                    ValorDocumento = valor,
                    ValorPagamento = valor,
                    QuantidadeParcelas = 1,
                    FormaPagamento = dinheiro,
                    MeioPagamentoTroco = dinheiro.MeioPagamento,
                    ClienteConsumidorId = AppConfig.Ambiente.ClienteConsumidorId
                });
                em.CommitTransaction();
            }
        }

        [Fact]
        public void ItemsByCodeAndBarcodeWithSurchargeAndCpfFinishAsAuthorisedNfce()
        {
            var venda = Terminal.IniciarVenda();
            Terminal.Vender(venda, "10", 2);
            Terminal.Vender(venda, "7890000000017", 1);

            // Surcharge at the subtotal, and the CPF typed for the receipt.
            VendaBusiness.AtribuirDescontoOuAcrescimoVenda(venda, 0m, 5m);
            var cliente = ClienteBusiness.NewClienteVOLoaded(AppConfig.Ambiente.ClienteConsumidorId);
            cliente.CpfCnpj = "15877516663";
            VendaHelper.IdentificarConsumidorVenda(venda, cliente);

            // The payment panel's validation stores the subtotal.
            VendaBusiness.SubTotalizarVenda(venda);
            Assert.Equal(80m, venda.ValorTotal);
            PagarEmDinheiro(venda, 80m);
            VendaBusiness.FinalizarVenda(venda, VendaEstadoEnum.Finalizada);

            // The main screen's SEFAZ status check, then the conclusion's NFC-e.
            var (online, cStatStatus, motivo) = WebServiceUtils.ChecarStatusServicoSefazAsync().Result;
            AppConfig.Nfce.IsOnlineServicoSefaz = online;
            Assert.True(107 == cStatStatus, motivo);
            NFeHelper.GerarAssinarValidarEnviarNFe(venda, NFeHelper.GetCertificadoDigital(),
                new GerarAssinarValidarEnviarNFeActtions { OnAntesImprimirNFe = _ => false }).Wait();

            Assert.True(NFeHelper.ContemNFeValida(venda));
            var nfe = NfeBusiness.GetNFe(venda);
            Assert.Equal(100, nfe.Status);
            Assert.Contains("<cStat>100</cStat>", nfe.XmlProcessoNFe);
            Assert.Contains("<CPF>15877516663</CPF>", nfe.XmlProcessoNFe);
            Assert.Contains("<vNF>80.00</vNF>", nfe.XmlProcessoNFe);
        }
    }
}
