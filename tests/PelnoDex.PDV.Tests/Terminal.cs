using System.Linq;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Utils;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// The terminal as FrmLoadConfig leaves it once its checks have passed (the operator's
    /// environment loaded), and the steps of the sale screen (PanelPdv) that the jobs' tests start
    /// from.
    /// </summary>
    public static class Terminal
    {
        /// <summary>
        /// The operator of password 1234 logged in, with the register's till open.
        /// </summary>
        public static void Entrar()
        {
            // FrmLoadConfig's load begins by clearing the inoperative state a previous run left.
            AppConfig.Ambiente.IsModoInoperante = false;
            AppConfig.Ambiente.ModoInoperanteMotivo = string.Empty;
            AcbrEcfHelper.VerificarNumeroSerieEComandoAbrirGaveta();
            var operador = VendedorBusiness.GetOperadorAutenticado("1234");
            AppConfig.Ambiente.CarregarAmbiente(operador, operador.Vendedor, false);
            if (!FinanceiroRegistradoraMovimentoBusiness.ContemAbertura(AppConfig.Ambiente.Operador))
                RegistradoraHelper.EfetuarAbertura(new EfetuaAberturaRegistradoraBusinessArgs { Operador = AppConfig.Ambiente.Operador }, null, out _);
        }

        /// <summary>
        /// A sale begun as PanelPdv begins it in fiscal mode (NFC-e model and series).
        /// </summary>
        public static VendaVO IniciarVenda(AtendimentoTempVW atendimentoOuPreVenda = null)
        {
            Entrar();
            return VendaBusiness.IniciarVenda(new IniciarVendaBusinessArgs
            {
                Modelo = "65",
                Serie = AppConfig.Nfce.Serie,
                NumSerie = AppConfig.Ambiente.NumeroSerie,
                DataMovimento = AppConfig.Ambiente.DataMovimento,
                OperadorId = AppConfig.Ambiente.OperadorId,
                PontoVendaId = AppConfig.Venda.PontoVendaPadraoId,
                ClienteConsumidorId = AppConfig.Ambiente.ClienteConsumidorId,
                AtendimentoOuPreVenda = atendimentoOuPreVenda,
                Vendedor = atendimentoOuPreVenda?.Vendedor
            });
        }

        /// <summary>
        /// A pre-sale or service confirmed at the sale screen (PanelPdv's confirmation): a sale
        /// begun from it, with its items added as they were ordered.
        /// </summary>
        public static VendaVO ImportarAtendimento(AtendimentoTempVW atendimento)
        {
            var venda = IniciarVenda(atendimento);
            foreach (var item in AtendimentoBusiness.GetAtendimentoItens(atendimento))
            {
                VendaHelper.IncluirVendaItem(venda, new VendeItemArgs
                {
                    Produto = ProdutoBusiness.GetProdutoByCodigo(item.Produto.Id, AppConfig.Venda.TabelaPrecoPadraoId),
                    CodigoOuEan = item.Ean,
                    Descricao = item.Descricao,
                    Unidade = item.Produto.Unidade,
                    Preco = item.PrecoVenda,
                    Quantidade = item.Quantidade,
                    Desconto = item.DescontoValor,
                    Acrescimo = item.AcrescimoValor,
                    Frete = item.FreteValor,
                    ItemIdOrigem = item.Item,
                    AtendimentoIdOrigem = item.Atendimento.Id,
                    DataHoraOrigem = item.DataHora,
                    VendedorOrigem = item.Vendedor,
                    PrecoTotal = item.PrecoVenda * item.Quantidade,
                    IsNfce = true
                });
            }
            return venda;
        }

        /// <summary>
        /// An item typed at the sale screen: the code or barcode found as PanelPdv finds it, the
        /// item filled with the product's defaults and added through VendaHelper.
        /// </summary>
        public static int Vender(VendaVO venda, string codigoOuEan, decimal quantidade)
        {
            var args = VendeItemArgs.NewInsercaoManual(codigoOuEan, quantidade);
            args.Produto = ProdutoBusiness.GetProdutosByCodigoOrEanOrReferencia(codigoOuEan, AppConfig.Venda.TabelaPrecoPadraoId,
                AppConfig.Venda.CampoPrioridadePesquisaProduto).Single();
            args.Descricao = args.Produto.Descricao;
            args.Unidade = args.Produto.Unidade;
            args.Preco = args.Produto.PrecoVenda;
            args.PrecoTotal = args.Preco * quantidade;
            args.IsNfce = true;
            return VendaHelper.IncluirVendaItem(venda, args);
        }

        /// <summary>
        /// A payment as the payment panel (PanelMenuPagamento.EfetuarPagamento) records it: the
        /// amount handed over is kept, and the part beyond what is left to pay is change.
        /// </summary>
        public static VendaPagamentoVO Pagar(VendaVO venda, double formaPagamentoId, decimal valor, PagamentoCartaoBusinessArgs cartao = null,
            ClienteVO cliente = null, int quantidadeParcelas = 1)
        {
            using (var em = PdvFixture.NewEm())
            {
                em.BeginTransaction();
                var forma = FinanceiroFormaPagamentoBusiness.GetFormaPagamentoById(em, formaPagamentoId);
                var valorVenda = VendaBusiness.GetValorTotalVendaComDescontoAcrescimoFrete(em, venda, 0);
                var valorDocumento = valor;
                var valorTotalPago = VendaBusiness.GetValorTotalPago(em, venda) + valor;
                if (valorTotalPago > valorVenda)
                    valorDocumento -= valorTotalPago - valorVenda;

                VendaPagamentoVO pagamento;
                if (cartao != null)
                {
                    cartao.FormaPagamento = forma;
                    pagamento = VendaBusiness.IncluirVendaPagamentoCartao(new IncluiVendaPagamentoCartaoBusinessArgs
                    {
                        EntityManager = em, Venda = venda, ValorDocumento = valorDocumento, ValorPagamento = valor,
                        FormaPagamento = forma, PagamentoCartaoArgs = cartao, PodeIdentificarConsumidor = true
                    });
                }
                else
                {
                    pagamento = VendaBusiness.IncluirVendaPagamento(new IncluiVendaPagamentoBusinessArgs
                    {
                        EntityManager = em, Venda = venda, ValorDocumento = valorDocumento, ValorPagamento = valor,
                        QuantidadeParcelas = quantidadeParcelas, FormaPagamento = forma, MeioPagamentoTroco = forma.MeioPagamento, Cliente = cliente,
                        ClienteConsumidorId = AppConfig.Ambiente.ClienteConsumidorId, PodeIdentificarConsumidor = true
                    });
                }
                em.CommitTransaction();
                return pagamento;
            }
        }

        /// <summary>
        /// The payment panel's conclusion of a sale paid in full, as NFC-e: the sale finished, the
        /// main screen's SEFAZ status check, then the NFC-e generated, signed, sent and stored.
        /// </summary>
        public static void ConcluirNfce(VendaVO venda)
        {
            VendaBusiness.FinalizarVenda(venda, VendaEstadoEnum.Finalizada);

            var (online, _, motivo) = WebServiceUtils.ChecarStatusServicoSefazAsync().Result;
            Assert.True(online, motivo);
            AppConfig.Nfce.IsOnlineServicoSefaz = online;
            NFeHelper.GerarAssinarValidarEnviarNFe(venda, NFeHelper.GetCertificadoDigital(),
                new GerarAssinarValidarEnviarNFeActtions { OnAntesImprimirNFe = _ => false }).Wait();
        }
    }
}
