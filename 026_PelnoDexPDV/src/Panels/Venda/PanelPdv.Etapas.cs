/*
 * Supplies the steps and configuration checks that the PDV sale panel chains together. Static
 * predicates read AppConfig to decide which sale features are on, and instance steps take a ref
 * result struct carrying `em`, item arguments or task state and act on the panel's current Venda.
 * Item steps normalise a VendeItemArgs in place (code or EAN, description, unit, rounded prices,
 * total, fiscal flags) before it is shown in the grid and on screen. Closing steps add a cash
 * payment, settle pending payments, subtotal and close the sale. ExcluirNFe rebuilds an open
 * sale's screen from its stored items, and IniciarVenda picks seller and channel before opening a
 * new sale.
 */
using ACBrFramework.BAL;
using Veltatec.Api.eCommerce.Client;
using Veltatec.Api.Pix.Client;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Extensions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.NFe.Impressao.WinForms;
using Veltatec.NFe.Model;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using Veltatec.Serialization;
using Veltatec.Win.UI.Extensions;
using FastReport;
using OpenAC.Net.TEF;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Atendimento;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Business.Operacoes.Abastecimento;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Business.Operacoes.PreVenda;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Forms.Venda;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Gui.UserControls;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Shared;
using PelnoDex.PDV.Utils;
using System;
using System.Drawing;
using System.Text;
using System.Threading.Tasks;

namespace PelnoDex.PDV.Panels.Venda
{
    public sealed partial class PanelPdv : PanelGenericoVenda
    {
        /// <summary>
        /// Only the text after the last comma is treated as decimals; the dot is not a separator
        /// here. With 2 places, "12,345" fails because "345" has 3 digits, while "12,3" and "12"
        /// pass, and "1,2,345" is judged by "345" alone.
        /// </summary>
        private static bool ValidarCasasDecimaisQuantidadesOuPrecos(string text, int casasDecimais)
        {
            var arrText = text.Split(','); if (arrText.Length > 1) { var decimais = arrText[arrText.Length - 1]; if (decimais.Length > casasDecimais) { return false; } } return true;
        }

        #region Constantes

        /// <summary>
        /// True in inoperative or intervention mode. Several predicates below use it to switch off
        /// TEF, price tables and the scale, and the discount check requires it to be false.
        /// </summary>
        private static bool ExisteRestricaoCancelamentoItem()
        {
            return AppConfig.Ambiente.IsModoInoperante || AppConfig.Ambiente.IsModoIntervencao;
        }

        /// <summary>
        /// True only when pre-sale is enabled and also allowed to emit.
        /// </summary>
        private static bool ExisteRestricaoAdicionarItens()
        {
            return AppConfig.PreVenda.IsHabilita && AppConfig.PreVenda.IsPermiteEmitir;
        }

        private static bool ExisteRestricaoAdicionarDescontos()
        {
            // True only when restaurant mode is on and neither inoperative nor intervention mode
            // is active.
            return AppConfig.Restaurante.IsHabilita && !ExisteRestricaoCancelamentoItem();
        }

        private static bool ExisteAutomacaoComercial()
        {
            return AppConfig.Epharma.IsHabilita;
        }

        private static bool ExisteZeDelivery()
        {
            return AppConfig.ZeDelivery.IsHabilita;
        }

        private static bool VendaEstaHabilitaTef()
        {
            // TEF counts as enabled for a single TEFTipo value only, and never in inoperative or
            // intervention mode.
            return AppConfig.Tef.Tipo == TEFTipo.Fiserv && !ExisteRestricaoCancelamentoItem();
        }

        private static bool VendaEstaHabilitaTabelaPreco()
        {
            return AppConfig.Venda.IsHabilitaTabelaPreco && !ExisteRestricaoCancelamentoItem();
        }

        private static bool VendaEstaHabilitaBalanca()
        {
            // Any scale model other than balNenhum enables the scale, unless cancellation is
            // restricted.
            return AppConfig.Balanca.Modelo != ModeloBal.balNenhum && !ExisteRestricaoCancelamentoItem();
        }

        private static bool VendaEstaHabilitaDescontoPorProduto()
        {
            return AppConfig.Venda.IsDescontoPorProduto;
        }

        private static string MensagemNaoPermitirExcluirItem(string tipo)
        {
            return string.Format("Não é permitido cancelamento de item na venda (Tipo: {0}).", tipo);
        }

        /// <summary>
        /// These four predicates cover the two general flags. With surcharge on and discount off,
        /// only this one and VendaEstaHabilitaAcrecimo are true. With both on, this one and
        /// VendaEstaHabilitaAcrecimoEDesconto are true. With both off, all four are false.
        /// </summary>
        private static bool VendaEstaHabilitaAcrecimoOuDesconto()
        {
            return AppConfig.Venda.IsAcrescimoGeral || AppConfig.Venda.IsDescontoGeral;
        }

        private static bool VendaEstaHabilitaAcrecimoEDesconto()
        {
            return AppConfig.Venda.IsAcrescimoGeral && AppConfig.Venda.IsDescontoGeral;
        }

        private static bool VendaEstaHabilitaAcrecimo()
        {
            return AppConfig.Venda.IsAcrescimoGeral && !AppConfig.Venda.IsDescontoGeral;
        }

        private static bool VendaEstaHabilitaDesconto()
        {
            return !AppConfig.Venda.IsAcrescimoGeral && AppConfig.Venda.IsDescontoGeral;
        }

        private static string MensagemNaoAcrescimoOuDesconto(string tipo)
        {
            return string.Format("Não é permitido efetuar desconto ou acréscimo na venda (Tipo: {0}).", tipo);
        }

        private static bool IsRequerSenhaSupervisorPanelPdvImportarClonarVenda()
        {
            // Supervisor authentication is requested in both branches. When the reprint setting is
            // on, the ReimpressaoCupomFiscal credential is passed as well. The returned bool is
            // the prompt's result.
            return AppConfig.Venda.IsRequerSenhaSupervisorReimpressoesVenda ? FrmAutenticaPessoa.AutenticarSupervisor("Importar/Clonar Venda", "Consulta de Vendas", SupervisorCredencialEnum.ReimpressaoCupomFiscal) : FrmAutenticaPessoa.AutenticarSupervisor("Importar/Clonar Venda", "Consulta de Vendas");
        }

        private static string ToHtmlColor(Color c)
        {
            // Alpha is ignored and each channel becomes two upper-case hex digits, so
            // Color.FromArgb(255, 128, 0) gives "#FF8000".
            return "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
        }
        private static async Task MyRequestTaskMethod(object sender, RunEventArgs _)
        {
            // Polls every 100 ms until completion is requested. A cancellation request ends the
            // loop by throwing through ThrowIfCancellationRequested. ConfigureAwait(false) lets
            // each resumption run off the calling context.
            var worker = (TaskWorker)sender; while (!worker.IsCompletionRequested) { if (worker.IsCancellationRequested) { worker.ThrowIfCancellationRequested(); } await Task.Delay(100).ConfigureAwait(false); }
        }

        private static void ReceiveAtendimentoMesa()
        {
            AtendimentoMesaHelper.ReceiveAtendimentos();
        }

        #endregion

        private void RefreshVenda(ref RefreshVendaResult a)
        {
            // The two flags are independent. Focus is set before the code field is cleared.
            if (a.podeAtribuirFoco) { SetFocus(); }
            if (a.podeLimparCodigoOuEan) { LimparCodigoNaTela(); }
        }

        private static Task Delay1(int millisecondsDelay)
        {
            return Task.Delay(millisecondsDelay);
        }

        private void MostrarErroBalanca(string pMsg)
        {
            // The configured scale model is put in front of the message so the toast names the
            // device.
            ShowToastWarning(string.Format("Balança {0}: {1}", AppConfig.Balanca.Modelo, pMsg));
        }

        private void AdicionarPagamentoDinheiro(ref MyEntityRunningStepValueResult a)
        {
            // A missing default cash payment form throws here, which stops the step before any
            // payment is recorded.
            var formaPg = FinanceiroFormaPagamentoBusiness.GetFormaPagamentoDinheiroPadrao(a.em) ?? throw new InvalidOperationException("Não contém plano de pagamento em dinheiro.");
            // The net total of the items, dynamic discounts included, is passed as both value
            // arguments of the new cash payment.
            var troco = VendaBusiness.GetPrecoTotalLiquidoItensComDescontoDinamico(a.em, Venda);
            VendaBusiness.IncluirVendaPagamento(a.em, Venda, troco, troco, 1, formaPg);
        }

        private void ConcretizarPagamentosPendentes(ref MyEntityRunningStepValueResult a)
        {
            VendaBusiness.ConcretizarVendaPagamentosPendentes(a.em, Venda);
        }

        private void SubTotalizarVenda(ref MyEntityRunningStepValueResult a)
        {
            VendaBusiness.SubTotalizarVendaSemDescontoOuAcrescimo(a.em, Venda);
        }

        private void FinalizarVenda(ref MyEntityRunningStepValueResult a)
        {
            // Closes the sale in the Fechada state. It is used after payments are settled and the
            // sale is subtotalled.
            VendaBusiness.FinalizarVenda(a.em, Venda, VendaEstadoEnum.Fechada);
        }

        private void ImprimirCupomVendaSaida(ref MyEntityRunningStepValueResult a)
        {
            // The exit receipt is printed only for gourmet attendance when an exit message is
            // configured.
            if (IsAtendimentoGourmet() && AppConfig.AtendimentoGourmet.ContemMensagemSaida)
            {
                try
                {
                    PrintEngineHelper.ImprimirCupomSaidaAtendimentoGourmet(a.em, Venda, MostrarMensagemCarregando);
                }
                catch (Exception ex)
                {
                    // A print failure is logged and swallowed, so finishing the sale is not
                    // interrupted.
                    GravarLogTask(ex, "Falha ao imprimir cumpom de atendimento gourmet saída.", SistemaLogTipoEnum.ErroAplicativo);
                }
            }
        }

        private void AbandonarOuCancelarVenda()
        {
            // Pre-sale is checked first. A gourmet attendance is abandoned only when the sale is
            // not a pre-sale, and if neither applies nothing happens.
            if (AppConfig.PreVenda.IsHabilita && IsPreVenda()) { FrmMain.AbandonarPreVenda(Venda); }
            else if (AppConfig.Restaurante.IsHabilita && IsAtendimentoGourmet()) { FrmMain.AbandonarAtendimentoGourmet(Venda); }
        }

        private void AbandornarAbastecimento()
        {
            FrmMain.AbandornarAbastecimento(Venda);
        }

        private void AbandornarVendaDelivery()
        {
            FrmMain.AbandornarVendaDelivery(Venda);
        }

        private void MostrarTelaExibirCarteiraVenda(Exception pEx)
        {
            // The exception is analysed first, then the delivery sale is abandoned.
            AnalisarExcecao(pEx);
            AbandornarVendaDelivery();
        }

        private void ZerarSubTotalVenda()
        {
            VendaBusiness.ZerarSubTotal(Venda);
        }

        private void ZerarDescontoOuAcrescimoVenda()
        {
            VendaBusiness.ZerarDescontoOuAcrescimoVenda(Venda);
        }

        private static string MensagemAdicionarVenda(string tipo)
        {
            return string.Format("Não é permitido inclusão de item na venda (Tipo: {0}).", tipo);
        }

        private decimal GetPrecoTotalApagarItem(ref VendeItemArgsPagamentoResult a)
        {
            // Net item value: a total of 100 with discount 5 and surcharge 2 gives 97.
            return a.vendeItemArgs.PrecoTotal - a.vendeItemArgs.Desconto + a.vendeItemArgs.Acrescimo;
        }

        private decimal GetPrecoTotalLiquidoItensComDescontoDinamico(ref VendeItemArgsPagamentoResult a)
        {
            return VendaBusiness.GetPrecoTotalLiquidoItensComDescontoDinamico(Venda);
        }

        private bool IdentificaConsumidor(ref VendeItemArgsPagamentoResult a)
        {
            // InvokeIfRequired runs the identification on the control's UI thread, and its result
            // is returned.
            return this.InvokeIfRequired(control => control.IdentificarConsumidor());
        }

        private void TratarCodigoOuEAN(ref VendeItemArgsQueue1Result a)
        {
            // Without a product there is nothing to fall back on, so the typed code is kept as is.
            if (a.vendeItemArgs.Produto == null) { return; }
            // An empty code or one that is not EAN-sized is replaced. Typing "123" for a product
            // with EAN " 7891234567895 " stores the trimmed EAN. A product with no EAN and Id 42
            // stores "42".
            if (string.IsNullOrEmpty(a.vendeItemArgs.CodigoOuEan) || !EanUtils.IsEanLength(a.vendeItemArgs.CodigoOuEan))
            {
                var ean = a.vendeItemArgs.Produto?.Ean?.Trim();
                if (string.IsNullOrEmpty(ean)) { ean = Convert.ToString(a.vendeItemArgs.Produto.Id); }
                a.vendeItemArgs.CodigoOuEan = ean;
            }
        }

        private void ValidarDescricao(ref VendeItemArgsQueue1Result a)
        {
            // The product description fills in a missing one, and the result is then trimmed and
            // stripped of invalid characters.
            if (string.IsNullOrEmpty(a.vendeItemArgs.Descricao)) { a.vendeItemArgs.Descricao = a.vendeItemArgs.Produto?.Descricao; }
            a.vendeItemArgs.Descricao = a.vendeItemArgs.Descricao.Trim().RemoveInvalidChars();
        }

        private void ValidarUnidade(ref VendeItemArgsQueue1Result a)
        {
            // Fallback order is the given unit, then the product unit, then "UN".
            if (string.IsNullOrEmpty(a.vendeItemArgs.Unidade)) { a.vendeItemArgs.Unidade = a.vendeItemArgs.Produto?.Unidade ?? "UN"; }
            a.vendeItemArgs.Unidade = a.vendeItemArgs.Unidade.Trim().RemoveInvalidChars();
        }

        private void PreencherPontoVendaPadrao(ref VendeItemArgsQueue1Result a)
        {
            // The configured default point of sale is loaded by id only when the caller gave none.
            if (a.vendeItemArgs.PontoVendaOrigem == null && AppConfig.Venda.PontoVendaPadraoId.HasValue)
                a.vendeItemArgs.PontoVendaOrigem = EntityUtils.NewLoaded<PontoVendaVO>(AppConfig.Venda.PontoVendaPadraoId);
        }

        private void RoundPrecoTabela(ref VendeItemArgsQueue1Result a)
        {
            if (a.vendeItemArgs.Produto != null)
            {
                // Table and wholesale prices are rounded in place on the product to the configured
                // unit-price decimals.
                a.vendeItemArgs.Produto.PrecoTabela = MathUtils.RoundD(a.vendeItemArgs.Produto.PrecoTabela, AppConfig.Ambiente.CasasDecimaisPrecoUnitario);
            }
        }

        private void RoundPrecoAtacado(ref VendeItemArgsQueue1Result a)
        {
            if (a.vendeItemArgs.Produto != null)
            {
                a.vendeItemArgs.Produto.PrecoAtacado = MathUtils.RoundD(a.vendeItemArgs.Produto.PrecoAtacado, AppConfig.Ambiente.CasasDecimaisPrecoUnitario);
            }
        }

        private void CalcularPrecoTotalArgs(ref VendeItemArgsQueue1Result a)
        {
            // The total is always rounded to two decimals, whatever the unit-price precision is.
            a.vendeItemArgs.PrecoTotal = MathUtils.Round(a.vendeItemArgs.Preco * a.vendeItemArgs.Quantidade, 2);
        }

        private void DefinirNFCe(ref VendeItemArgsQueue1Result a)
        {
            // NFC-e is flagged whenever the environment is not in non-fiscal mode.
            a.vendeItemArgs.IsNfce = !AppConfig.Ambiente.IsNaoFiscal;
        }

        private void DefinirIngresso(ref VendeItemArgsQueue1Result a)
        {
            if (a.vendeItemArgs.Produto?.GrupoId != null)
            {
                // An item is an admission only in restaurant mode, when its product belongs to the
                // mandatory group, and outside gourmet attendance. Products without a group keep
                // the flag's current value.
                a.vendeItemArgs.IsIngresso = AppConfig.Restaurante.IsHabilita && a.vendeItemArgs.Produto.GrupoId == AppConfig.Restaurante.GrupoObrigatorioId && !IsAtendimentoGourmet();
            }
        }

        private void ExcluirIcmsStBaseCalculoPisCofins(ref VendeItemArgsQueue1Result a)
        {
            // Both ICMS settings are copied from the sale configuration into the item arguments
            // for each item.
            a.vendeItemArgs.IsExcluirIcmsDaBaseCalculoPisCofins = AppConfig.Venda.IsExcluirIcmsDaBaseCalculoPisCofins;
        }

        private void AproveitamentoIcmsStPercentual(ref VendeItemArgsQueue1Result a)
        {
            a.vendeItemArgs.AproveitamentoIcmsStPercentual = AppConfig.Venda.AproveitamentoIcmsStPercentual;
        }

        private void DefinirPromocaoAtiva(ref VendeItemArgsQueue1Result a)
        {
            if (a.vendeItemArgs.Produto != null)
            {
                a.vendeItemArgs.IsPromocaoAtiva = a.vendeItemArgs.Produto.IsPromocaoAtiva;
            }
        }

        private void VendeItemPorGridArgs(VendeItemResult pResult, ref VendeItemArgsQueue1Result a)
        {
            // Forwards each field of the result to the grid row, including comanda, seller,
            // timestamp and promotion flag.
            MostrarItemVendidoNoGrid(pResult.Item, pResult.CodigoOuEan, pResult.Descricao, pResult.Unidade, pResult.Quantidade, pResult.Preco, pResult.Desconto, pResult.PrecoTotal, pResult.Comanda, pResult.Vendedor, pResult.DataHora, pResult.IsPromocaoAtiva);
        }

        private void VendeItemNaTelaArgs(VendeItemResult pResult, ref VendeItemArgsQueue1Result a)
        {
            MostrarItemVendidoNaTela(pResult.Descricao, pResult.Quantidade, pResult.Preco, pResult.Desconto, pResult.PrecoTotal);
        }

        private void Reset(ref VendeItemArgsQueue2Result a)
        {
            // Drops every queued item and clears the description shown on screen.
            vendeItemQueue.Clear();
            LimparDescricaoNaTela();
        }

        private void DesenfileirarVendeItem(ref VendeItemArgsQueue2Result a)
        {
            // Dequeues only when the queue holds an item, so an empty queue is a no-op.
            if (ContemVendeItemQueue())
            {
                DesenfileirarVendeItem();
            }
        }

        private void FillArgs(ref VendeItemArgsQueue2Result a)
        {
            // Cash withdrawal takes precedence over locating a comanda. Only when neither is
            // requested is the next queued item processed.
            var result = a.tcs.Result;
            if (result.IsEfetuarSangria)
            {
                EfetuarSangria();
            }
            else if (result.IsLocalizarComanda)
            {
                LocalizarComanda();
            }
            else
            {
                DesenfileirarVendeItem(ref a);
            }
        }

        private static VendaVO IdentificarUltimaVenda()
        {
            // Looks up the last open sale for this terminal's serial number.
            return VendaBusiness.GetUltmaVendaAbertaPorNumeroSerie(AppConfig.Ambiente.NumeroSerie);
        }

        private static ComandaVO IdentificarComandaOrigem(VendaItemVO pItem)
        {
            // Returns null when the item has no origin comanda. The seller and point-of-sale
            // lookups below follow the same rule.
            return !pItem.ComandaIdOrigem.HasValue ? null : ComandaBusiness.GetComanda(pItem.ComandaIdOrigem.Value);
        }

        private static VendedorVO IdentificarVendedorOrigem(VendaItemVO pItem)
        {
            return !pItem.VendedorIdOrigem.HasValue ? null : VendedorBusiness.GetVendedorById(pItem.VendedorIdOrigem.Value);
        }

        private static PontoVendaVO ObterPontoVenda(VendaItemVO pItem)
        {
            return !pItem.PontoVendaIdOrigem.HasValue ? null : EntityUtils.NewLoaded<PontoVendaVO>(pItem.PontoVendaIdOrigem);
        }
        /// <summary>
        /// Returns true once the screen is rebuilt. On any exception it returns false with the
        /// exception message in msgFalhaOut. The finally block re-enables input and shows the grid
        /// on both paths.
        /// </summary>
        private bool ExcluirNFe(VendaVO pVenda, out string msgFalhaOut)
        {
            msgFalhaOut = null;
            try
            {
                MostrarMensagemCarregando();
                DesativarEntradaDeDados();

                EsconderGridCupom();

                // The sale is reassigned to the current operator when another operator opened it.
                if (pVenda.Operador.PrimaryKey != Operador.PrimaryKey)
                {
                    VendaBusiness.AtribuirOperadorVenda(pVenda, Operador);
                }

                var isContemNfe = NfeBusiness.ContemNFe(pVenda);
                // In non-fiscal mode, a sale with an NFe must have it removed. If removal fails,
                // the thrown message is caught below and returned through msgFalhaOut, so the sale
                // stays open.
                if (isContemNfe && AppConfig.Ambiente.IsNaoFiscal)
                {
                    if (!NFeHelper.ExcluirNFe(pVenda))
                    {
                        var modelo = NFeHelper.GetModeloDocumento(pVenda);
                        var sb = new StringBuilder();
                        sb.AppendFormat("A venda '{0}' contém modelo fiscal ({1}).{2}", pVenda.Id, modelo.Description(), NewLine(2));
                        sb.AppendFormat("* Requer parâmetro de entrada -f.{0}", NewLine(2));
                        sb.AppendFormat("A mesma continuará aberta até que se utilize o parâmetro correto.{0}Será necessário autenticação do usuário VELTATEC para continuar.", NewLine(2));
                        throw new InvalidOperationException(sb.ToString());
                    }
                }
                else if (!isContemNfe && !AppConfig.Ambiente.IsNaoFiscal)
                {
                    VendaBusiness.AlterarModeloVenda(pVenda, NfceModelo, NfceSerie);
                }

                // Rebuild venda

                VendaHelper.ReiniciarVenda(pVenda);

                // Itens

                var vendaItens = VendaBusiness.GetVendaItensPorVendaAberta(pVenda);
                // Each stored item is re-added with its origin comanda, seller, point of sale and
                // identifiers, so the rebuilt grid matches the stored sale.
                for (var i = 0; i < vendaItens.Count; i++)
                {
                    var vendaItem = vendaItens[i];
                    var comanda = IdentificarComandaOrigem(vendaItem);
                    var vendedor = IdentificarVendedorOrigem(vendaItem);
                    var pontoVenda = ObterPontoVenda(vendaItem);
                    var args = new VendeItemArgs
                    {
                        ItemId = vendaItem.Id,
                        CodigoOuEan = vendaItem.Ean,
                        Descricao = vendaItem.Descricao,
                        Unidade = vendaItem.Unidade,
                        Preco = vendaItem.Preco,
                        Quantidade = vendaItem.Quantidade,
                        Desconto = vendaItem.DescontoValor,
                        Acrescimo = vendaItem.AcrescimoValor,
                        Frete = vendaItem.FreteValor,
                        ItemIdOrigem = vendaItem.ItemIdOrigem,
                        AtendimentoIdOrigem = vendaItem.AtendimentoIdOrigem,
                        AtendimentoMesaPedidoIdOrigem = vendaItem.AtendimentoMesaPedidoIdOrigem,
                        DataHoraOrigem = vendaItem.DataHoraOrigem,
                        ComandaOrigem = comanda,
                        VendedorOrigem = vendedor,
                        PontoVendaOrigem = pontoVenda,
                        IsPromocaoAtiva = vendaItem.IsPromocaoAtiva
                    };

                    IncluirVendaItemMostrarNoGridMostrarNaTela(args, false);

                    // Cancelled items are added first and then marked cancelled, so they stay
                    // visible in the grid.
                    if (vendaItem.Cancelado)
                    {
                        MostrarItemCanceladoNoGrid(vendaItem.Id.Value);
                    }
                }

                // The subtotal is refreshed once, after all items are on screen.
                AtualizarSubTotalVenda(pVenda);
                return true;
            }
            catch (Exception ex)
            {
                msgFalhaOut = ex.Message;
                return false;
            }
            finally
            {
                AtivarEntradaDeDados();

                MostrarGridCupom();
            }
        }

        private void IrParaPagamentoCartao(ref ExecutarTefManualEIrParaPagamentoCartaoResult a)
        {
            // Precedence is cash withdrawal, comanda lookup, then the two e-commerce tabs in
            // order. When none applies, nothing happens.
            if (a.result.IsEfetuarSangria)
            {
                EfetuarSangria();
            }
            else if (a.result.IsLocalizarComanda)
            {
                LocalizarComanda();
            }
            else if (FrmMain.IsPodeAtivarAbaZeDelivery())
            {
                FrmMain.AtivarAbaZeDelivery();
            }
            else if (FrmMain.IsPodeAtivarAbaVipCommerce())
            {
                FrmMain.AtivarAbaVipCommerce();
            }
        }

        private string ChecarInformarCpfNaNota(ref CriarOuRetomarVendaAberta a)
        {
            // The CPF is asked for only when the flag is set; otherwise null is returned.
            return !a.isInformarCpfNaNota ? null : ObtemCpf(true);
        }

        private VendedorVO ChecarInformarVendedor(ref CriarOuRetomarVendaAberta a)
        {
            // The default seller is the environment's, otherwise the operator's. With neither,
            // starting the sale fails.
            var vendedor = AppConfig.Ambiente.Vendedor ?? Operador?.Vendedor;
            if (vendedor == null) { throw new InvalidOperationException("Vendedor padrão do operador está inválido no Sistema Gestor."); }
            // A seller carried by the attendance or pre-sale overrides the default and is shown on
            // screen. Otherwise the optional prompt may replace it, and cancelling keeps the
            // default.
            if (a.atendimentoOuPreVenda?.Vendedor != null)
            {
                vendedor = a.atendimentoOuPreVenda.Vendedor;
                FrmMain.MostrarOperadorNome(vendedor);
            }
            else if (a.isInformarVendedor)
            {
                if (VendaHelper.SelecionarVendedor(Venda, out var vendedor2))
                {
                    vendedor = vendedor2;
                }
            }
            return vendedor;
        }

        private CanalVendaVO ChecarInformarCanalVenda(ref CriarOuRetomarVendaAberta a)
        {
            // Same precedence as the seller, but with no default: the result is null when neither
            // source supplies a channel.
            CanalVendaVO canalVenda = null;
            if (a.atendimentoOuPreVenda?.CanalVenda != null)
            {
                canalVenda = a.atendimentoOuPreVenda.CanalVenda;
            }
            else if (a.isInformarCanalVenda)
            {
                if (VendaHelper.SelecionarCanalVenda(Venda, out var canalVenda2))
                {
                    canalVenda = canalVenda2;
                }
            }
            return canalVenda;
        }

        private VendaVO IniciarVenda(ref CriarOuRetomarVendaAberta a)
        {
            MostrarMensagemCarregando("Iniciando venda");
            // The seller is resolved before the channel, so a missing default seller throws before
            // any channel prompt appears.
            var vendedor = ChecarInformarVendedor(ref a);
            var canalVenda = ChecarInformarCanalVenda(ref a);
            var args = new IniciarVendaBusinessArgs
            {
                Modelo = "2",
                Serie = "D",
                NumSerie = AppConfig.Ambiente.NumeroSerie,
                DataMovimento = AppConfig.Ambiente.DataMovimento,
                Md5ArquivoListaAutenticados = "0354cdca1d69c1f4f2f0f2027cbd21d9".ToUpper(),
                OperadorId = AppConfig.Ambiente.OperadorId,
                PontoVendaId = AppConfig.Venda.PontoVendaPadraoId,
                ClienteConsumidorId = ClienteConsumidorId,
                AtendimentoOuPreVenda = a.atendimentoOuPreVenda,
                ScanntechCaixaId = AppConfig.Scanntech.CaixaId,
                Vendedor = vendedor,
                CanalVendaId = canalVenda?.Id
            };
            // In fiscal mode the initial model and series are replaced by the NFC-e values before
            // the sale is opened.
            if (!AppConfig.Ambiente.IsNaoFiscal)
            {
                args.Modelo = NfceModelo;
                args.Serie = NfceSerie;
            }
            return VendaBusiness.IniciarVenda(args);
        }
    }
}
