using System;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Forms.Pagamento;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Utils;
using PelnoDex.PDV.Web.Tests;
using Veltatec.Util.Lib.Windows.Controls;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// A voucher taken at the payment panel (FrmPagamentoVale): its control number typed, its
    /// validity and balance checked at the back office (the PDV web server on an ERP database,
    /// where the voucher was issued), the terminal's web-service URL set to it.
    /// </summary>
    [Collection("pdv")]
    public class VoucherTests : IClassFixture<BackOffice>, IDisposable
    {
        private readonly string urlAnterior;
        private readonly bool onlineAnterior = PelnoDex.PDV.Config.AppConfig.Ambiente.IsOnline;

        public VoucherTests(BackOffice backOffice)
        {
            backOffice.Execute("INSERT IGNORE INTO TbOpr_FinanceiroValeCredito (cValeCredito, cEmpresa, Data, Hora, cPessoaOrigem, cPessoaDestino, ValorVale, IdControle) " +
                $"VALUES (1, {SiteFixture.EmpresaId}, '2026-12-01', '10:00', 1, 1, 20, '0012')");
            PdvFixture.Run("INSERT IGNORE INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Vale) VALUES (8, 'Vale', 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, Descricao, cMeioPagamento, QtdeParcelas) VALUES (8, 'Vale', 8, 1)");
            var preferencias = PreferencesHelper.GetGlobalPreferences();
            urlAnterior = preferencias.SistemaWebServiceUrl;
            preferencias.SistemaWebServiceUrl = backOffice.WebServiceUrl;
            preferencias.SavePreferences();
            // The main screen opens once the operator has logged in (FrmLoadConfig): opened with no
            // operator, it reads one and puts the terminal out of operation for the tests after.
            Terminal.Entrar();
            // The main screen's check of the web service, which marks the terminal on-line.
            WebServiceUtils.ChecarServicotAsync(Tela.Principal().MostrarEstadoRede).Wait();
        }

        public void Dispose()
        {
            var preferencias = PreferencesHelper.GetGlobalPreferences();
            preferencias.SistemaWebServiceUrl = urlAnterior;
            preferencias.SavePreferences();
            // Off-line again, as the other tests find the terminal (the main screen syncs when on-line).
            PelnoDex.PDV.Config.AppConfig.Ambiente.IsOnline = onlineAnterior;
        }

        [Fact]
        public void AVoucherIssuedInTheErpPaysPartOfTheSaleAndGoesIntoTheNfce()
        {
            var venda = Terminal.IniciarVenda();
            Terminal.Vender(venda, "10", 2);
            VendaBusiness.SubTotalizarVenda(venda);

            // The operator types the voucher's number; its 20.00 left at the back office is taken.
            var avisos = PagarComVale0012(venda);
            Assert.Empty(avisos);
            using (var em = PdvFixture.NewEm())
                Assert.Equal(("0012", 20m), VendaBusiness.GetVendaPagamentoCollection(em, venda).Select(p => (p.IdOrigemControle, p.Valor)).Single());

            Terminal.Pagar(venda, 1, 30m);
            Terminal.ConcluirNfce(venda);
            var xml = NfeBusiness.GetNFe(venda).XmlProcessoNFe;
            Assert.Contains("<tPag>05</tPag><vPag>20.00</vPag>", xml);
            Assert.Contains("<tPag>01</tPag><vPag>30.00</vPag>", xml);
        }

        [Fact]
        public void AVoucherUsedAgainInTheSameSaleGivesOnlyWhatIsLeftOfIt()
        {
            var venda = Terminal.IniciarVenda();
            Terminal.Vender(venda, "10", 2);
            VendaBusiness.SubTotalizarVenda(venda);

            // 15.00 of the voucher's 20.00 already paid on this sale, as the payment panel records it.
            using (var em = PdvFixture.NewEm())
            {
                em.BeginTransaction();
                var forma = FinanceiroFormaPagamentoBusiness.GetFormaPagamentoById(em, 8);
                VendaBusiness.IncluirVendaPagamento(new IncluiVendaPagamentoBusinessArgs
                {
                    EntityManager = em, Venda = venda, ValorDocumento = 15m, ValorPagamento = 15m, QuantidadeParcelas = 1,
                    FormaPagamento = forma, MeioPagamentoTroco = forma.MeioPagamento, IdOrigemControle = "0012",
                    ClienteConsumidorId = PelnoDex.PDV.Config.AppConfig.Ambiente.ClienteConsumidorId, PodeIdentificarConsumidor = true
                });
                em.CommitTransaction();
            }

            // The same voucher again: only the 5.00 left of it is taken.
            var avisos = PagarComVale0012(venda);
            Assert.Empty(avisos);
            using (var em = PdvFixture.NewEm())
                Assert.Equal(new[] { 15m, 5m }, VendaBusiness.GetVendaPagamentoCollection(em, venda).Select(p => p.Valor).OrderByDescending(v => v));
        }

        [Fact]
        public void AVoucherTheBackOfficeDoesNotHaveIsRefused()
        {
            var venda = Terminal.IniciarVenda();
            Terminal.Vender(venda, "10", 2);
            VendaBusiness.SubTotalizarVenda(venda);

            var avisos = Painel.Pagar(venda, "Vale", form =>
            {
                if (!(form is FrmPagamentoVale))
                    return false;
                Painel.Campo<PTextBox>(form, "txtControle").Text = "99";
                return true;
            });

            Assert.Contains(avisos, a => a.Contains("Controle '99' inválido."));
        }

        // The operator picks Vale and types the voucher's number 0012.
        private static List<string> PagarComVale0012(VendaVO venda)
        {
            return Painel.Pagar(venda, "Vale", form =>
            {
                if (!(form is FrmPagamentoVale))
                    return false;
                Painel.Campo<PTextBox>(form, "txtControle").Text = "0012";
                return true;
            });
        }
    }
}
