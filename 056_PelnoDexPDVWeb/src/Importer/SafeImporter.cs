/*
 * Helpers that the Safe import code uses to move PDV records into their matching Safe entities.
 * Most lookups call SafeIntegratorBusiness and turn a null result into an
 * InvalidOperationException whose Portuguese message names the missing id. The other helpers work
 * out values the import writes: unit discounts, change, document numbers and origin keys that let
 * a PDV sale be found again on the gestor side. The card network and card flag lookups first ask
 * SafeIntegratorBusiness to register the record and only then fall back to a plain fetch. The only
 * shared state is a static logger that is built lazily.
 */
namespace PelnoDex.PDV.Web.Importer
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.NFe.Model;
    using Veltatec.Util;
    using PdvFinanceiro = PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
    using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
    using PelnoDex.PDV.Domain.Entities.Cadastro.Promocao;
    using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
    using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
    using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
    using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
    using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
    using PelnoDex.PDV.Model.Models.Operacoes;
    using PelnoDex.PDV.Model.Models.Operacoes.Abastecimento;
    using PelnoDex.PDV.Web.IntegratorBusiness;
    using PelnoDex.PDV.Web.Utils;
    using Safe.Domain.Entities.Cadastro.Abastecimento;
    using Safe.Domain.Entities.Cadastro.Atendimento;
    using Safe.Domain.Entities.Cadastro.Cliente;
    using Safe.Domain.Entities.Cadastro.Empresa;
    using Safe.Domain.Entities.Cadastro.Financeiro;
    using Safe.Domain.Entities.Operacao.Financeiro;
    using Safe.Domain.Entities.Operacao.NFe;
    using Safe.Domain.Entities.Operacao.OS;
    using Safe.Domain.Entities.Operacao.Registradora;
    using Safe.Domain.Entities.Operacao.Venda;
    using VendaVO = PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO;
    using VendaPagamentoVO = PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaPagamentoVO;
    using SafeOperacaoAbastecimento = Safe.Domain.Entities.Operacao.Abastecimento;

    public partial class SafeImporter : Importer
    {
        #region Static Methods

        /// <summary>
        /// Shared by every instance; it stays null until GetLogger first runs.
        /// </summary>
        private static log4net.ILog _logger;

        /// <summary>
        /// O método <c>ToString</c> para classes de importação / exportação da integração Retaguarda deve ter o nome do arquivo para visualização nos agrupadores do log do método UpdateCore de cada modelo, onde existe um log por arquivo.
        /// </summary>
        public override string ToString()
        {
            // GetType returns the runtime type, so a derived importer reports its own class name
            // and not SafeImporter.
            return this.GetType().Name;
        }

        /// <summary>
        /// Builds the logger on the first call and returns the same instance after that. The
        /// MethodBase passed in is the one for GetLogger itself.
        /// </summary>
        private static log4net.ILog GetLogger() => _logger ?? (_logger = LoggerUtils.GetLogger(MethodBase.GetCurrentMethod()));

        #endregion

        #region Métodos Privados

        /// <summary>
        /// Returns the discount per unit and its percentage. Both stay zero unless the gross total
        /// is above the net total.
        /// </summary>
        private (decimal desconto, decimal percentual) GetDescontoPrecoUnitario(VendaItemVW pVendaItemPdv)
        {
            decimal desconto = default;
            decimal percentual = default;

            // Example: Preco 10, PrecoUnitarioLiquido 9.5, PrecoTotal 20 and PrecoTotalLiquido 19
            // give a discount of 0.5. FinancialsUtils then works out the percentage against Preco
            // to 6 decimals.
            if (pVendaItemPdv.PrecoTotal > pVendaItemPdv.PrecoTotalLiquido)
            {
                desconto = MathUtils.Round((pVendaItemPdv.Preco - pVendaItemPdv.PrecoUnitarioLiquido), 6);
                // If the net unit price is above the list price, the difference is negative. It is
                // clamped to zero so that no negative discount is reported.
                desconto = desconto >= decimal.Zero ? desconto : decimal.Zero;
                percentual = FinancialsUtils.GetPercentualValue(pVendaItemPdv.Preco, desconto, 6);
            }

            return (desconto, percentual);
        }

        /// <summary>
        /// Builds the message telling the operator that this register still has an opening that was
        /// never closed. It includes the opening id and the date formatted by FormatDate.
        /// </summary>
        private string GetExcecaoRegistradoraComAberturaNaoEncerrada(RegistradoraAberturaPdvVO aberturaNaoEncerrada)
        {
            var registradoraId = aberturaNaoEncerrada.RegistradoraId;

            var message = $"A registradora '{registradoraId}' possui uma abertura (Id: {aberturaNaoEncerrada.Id} - efetuada no dia {aberturaNaoEncerrada.DataHoraAbertura.FormatDate()}) não encerrada.{NewLine(2)}";

            // The terminal is named only when both the IP and the PC name are filled. If either
            // one is empty, the message just asks the user to find the terminal.
            if (aberturaNaoEncerrada.IpAbertura.IsEmpty() || aberturaNaoEncerrada.NomePcAbertura.IsEmpty())
            {
                message += "Favor localizar o terminal que efetuou a abertura, ";
            }
            else
            {
                message += $"Terminal que efetuou abertura: {aberturaNaoEncerrada.IpAbertura} ({aberturaNaoEncerrada.NomePcAbertura}).{NewLine(1)}Favor localizá-lo, ";
            }

            // The same closing instruction is added in both branches, so the sentence begun above
            // is always finished here.
            message += "acessar o VELTATEC.PDV com o usuário/senha da mesma registradora, e efetuar o encerramento.";

            return message;
        }

        private EmpresaSafeVO GetEmpresa(IEntityManager em, IEnumerable<Expression<Func<object>>> expressions = null) => SafeIntegratorBusiness.GetEmpresa(em, expressions);

        /// <summary>
        /// The expressions argument is passed on unchanged. A missing client is turned into an
        /// exception, so callers never get null.
        /// </summary>
        private ClienteSafeVO GetCliente(IEntityManager em, double clienteId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var clienteSafe = SafeIntegratorBusiness.GetCliente(em, clienteId, expressions);

            if (clienteSafe is null)
            {
                throw new InvalidOperationException($"Cliente '{clienteId}' inválido no Sistema Gestor.");
            }

            return clienteSafe;
        }

        /// <summary>
        /// Reads formaPagamento.Id.Value, so a payment form with no Id throws before any lookup
        /// runs.
        /// </summary>
        private FinanceiroPlanosPagamentosVO GetFormaPagamento(IEntityManager em, PdvFinanceiro.FinanceiroFormaPagamentoVO formaPagamento, IEnumerable<Expression<Func<object>>> expressions = null) => GetFormaPagamento(em, formaPagamento.Id.Value, expressions);

        private FinanceiroPlanosPagamentosVO GetFormaPagamento(IEntityManager em, double formaPagamentoId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var formaPagamentoSafe = SafeIntegratorBusiness.GetFormaPagamento(em, formaPagamentoId, expressions);

            if (formaPagamentoSafe is null)
            {
                throw new InvalidOperationException($"Forma de pagamento '{formaPagamentoId}' inválida no Sistema Gestor.");
            }

            return formaPagamentoSafe;
        }

        /// <summary>
        /// A null PDV network is rejected up front. Otherwise the network is first passed to
        /// CadastrarRedeCartaoSeNaoExistir, whose non-null result is returned as it is.
        /// </summary>
        private FinanceiroRedeCartaoVO GetRedeCartao(IEntityManager em, PdvFinanceiro.FinanceiroRedeCartaoVO redePdv, string rede)
        {
            if (redePdv is null)
            {
                throw new InvalidOperationException("Rede de cartão não pode ser vazia.");
            }

            var redePdvSafeVO = SafeIntegratorBusiness.CadastrarRedeCartaoSeNaoExistir(em, redePdv, rede);

            if (redePdvSafeVO is not null)
            {
                return redePdvSafeVO;
            }

            // Fallback path: the network is fetched by its PDV id. The error message uses the
            // network description and falls back to the id when the description is null.
            var redePdvId = redePdv.Id.Value;
            var redePdvDescricao = redePdv.Rede;

            redePdvSafeVO = SafeIntegratorBusiness.GetRedeCartao(em, redePdvId);

            if (redePdvSafeVO is null)
            {
                throw new InvalidOperationException($"Rede de cartão '{redePdvDescricao ?? Convert.ToString(redePdvId)}' inválida no Sistema Gestor.");
            }

            return redePdvSafeVO;
        }

        /// <summary>
        /// Has no null guard and never throws. The fallback passes bandeiraPdv?.Id, which may be
        /// null, and whatever GetBandeiraCartao returns goes back to the caller, null included.
        /// </summary>
        private FinanceiroBandeiraCartaoVO GetBandeiraCartao(IEntityManager em, PdvFinanceiro.FinanceiroBandeiraCartaoVO bandeiraPdv, string administradora)
        {
            var bandeiraPdvSafeVO = SafeIntegratorBusiness.CadastrarBandeiraCartaoSeNaoExistir(em, bandeiraPdv, administradora);

            if (bandeiraPdvSafeVO is not null)
            {
                return bandeiraPdvSafeVO;
            }

            return SafeIntegratorBusiness.GetBandeiraCartao(em, bandeiraPdv?.Id);
        }

        /// <summary>
        /// Returns the MesaVW view of the comanda, while GetComanda below returns the MesaVO
        /// entity. Both throw the same message when nothing is found.
        /// </summary>
        private MesaVW GetComandaVW(IEntityManager em, double comandaId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var comandaVO = SafeIntegratorBusiness.GetComandaVW(em, comandaId, expressions);

            if (comandaVO is null)
            {
                throw new InvalidOperationException($"Comanda '{comandaId}' inválida no Sistema Gestor.");
            }

            return comandaVO;
        }

        private MesaVO GetComanda(IEntityManager em, double comandaId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var comandaVO = SafeIntegratorBusiness.GetComanda(em, comandaId, expressions);

            if (comandaVO is null)
            {
                throw new InvalidOperationException($"Comanda '{comandaId}' inválida no Sistema Gestor.");
            }

            return comandaVO;
        }

        /// <summary>
        /// With a null id, any free delivery comanda is chosen and wrapped by NewComandaLoaded
        /// using only its Id and Descricao. With an id, that exact comanda is loaded and must
        /// exist.
        /// </summary>
        private MesaVO GetComandaDelivery(IEntityManager em, double? comandaId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            MesaVO comandaSafe;

            if (comandaId is null)
            {
                var comandaAny = GetAnyComandaDeliveryLivre(em, expressions);
                comandaSafe = SafeIntegratorBusiness.NewComandaLoaded(comandaAny.Id, comandaAny.Descricao);
            }
            else
            {
                comandaSafe = GetComanda(em, comandaId.Value, expressions);
            }

            return comandaSafe;
        }

        /// <summary>
        /// Throws when SafeIntegratorBusiness finds no free delivery comanda, so GetComandaDelivery
        /// never wraps a null.
        /// </summary>
        private MesaVW GetAnyComandaDeliveryLivre(IEntityManager em, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var comandaVO = SafeIntegratorBusiness.GetAnyComandaDeliveryLivre(em, expressions);

            if (comandaVO is null)
            {
                throw new InvalidOperationException($"Falha ao localizar uma comanda livre no Sistema Gestor.");
            }

            return comandaVO;
        }

        /// <summary>
        /// Same choice as the delivery case, but it draws from the free fast-food comandas.
        /// </summary>
        private MesaVO GetComandaFastFood(IEntityManager em, double? comandaId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            MesaVO comandaSafe;

            if (comandaId is null)
            {
                var comandaAny = GetAnyComandaFastFoodLivre(em, expressions);
                comandaSafe = SafeIntegratorBusiness.NewComandaLoaded(comandaAny.Id, comandaAny.Descricao);
            }
            else
            {
                comandaSafe = GetComanda(em, comandaId.Value, expressions);
            }

            return comandaSafe;
        }

        private MesaVW GetAnyComandaFastFoodLivre(IEntityManager em, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var comandaVO = SafeIntegratorBusiness.GetAnyComandaFastFoodLivre(em, expressions);

            if (comandaVO is null)
            {
                throw new InvalidOperationException($"Falha ao localizar uma comanda livre no Sistema Gestor.");
            }

            return comandaVO;
        }

        /// <summary>
        /// Throws when the operator id is unknown to the gestor side.
        /// </summary>
        private PdvOperadorVW GetOperador(IEntityManager em, double operadorId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var operadorSafe = SafeIntegratorBusiness.GetOperador(em, operadorId, expressions);

            if (operadorSafe is null)
            {
                throw new InvalidOperationException($"Operador '{operadorId}' inválido no Sistema Gestor.");
            }

            return operadorSafe;
        }

        /// <summary>
        /// No null check: the name comes straight from SafeIntegratorBusiness.
        /// </summary>
        private string GetUsuarioNome(IEntityManager em, double operadorId) => SafeIntegratorBusiness.GetUsuarioNome(em, operadorId);

        /// <summary>
        /// The bico text is used only in the error message; the lookup itself uses bicoId.
        /// </summary>
        private AbastecimentoBicoVO GetBombaBico(IEntityManager em, double bicoId, string bico)
        {
            var bombaBicoSafe = SafeIntegratorBusiness.GetBombaBico(em, bicoId);

            if (bombaBicoSafe is null)
            {
                throw new InvalidOperationException($"Bico '{bico ?? Convert.ToString(bicoId)}' inválido no Sistema Gestor.");
            }

            return bombaBicoSafe;
        }

        /// <summary>
        /// Matches on OrigemId, the PDV record's reference to the Safe fueling, and passes no
        /// expressions. The error shows the price with two decimals.
        /// </summary>
        private SafeOperacaoAbastecimento.AbastecimentoVO GetAbastecimento(IEntityManager em, AbastecimentoVO abastecimentoPdv)
        {
            var abastecimentoSafe = SafeIntegratorBusiness.GetAbastecimento(em, abastecimentoPdv.OrigemId, null);

            if (abastecimentoSafe is null)
            {
                throw new InvalidOperationException($"Abastecimento '{abastecimentoPdv.OrigemId}' (Valor: {abastecimentoPdv.PrecoTotal.FormatCurrency(2)}) não encontrado no Sistema Gestor.");
            }

            return abastecimentoSafe;
        }

        /// <summary>
        /// The DTO overload matches on the DTO's own Id instead of an OrigemId.
        /// </summary>
        private SafeOperacaoAbastecimento.AbastecimentoVO GetAbastecimento(IEntityManager em, AbastecimentoDto abastecimentoModel)
        {
            var abastecimentoSafe = SafeIntegratorBusiness.GetAbastecimento(em, abastecimentoModel.Id, null);

            if (abastecimentoSafe is null)
            {
                throw new InvalidOperationException($"Abastecimento '{abastecimentoModel.Id}' (Valor: {abastecimentoModel.PrecoTotal.FormatCurrency(2)}) não encontrado no Sistema Gestor.");
            }

            return abastecimentoSafe;
        }

        /// <summary>
        /// A null contaPixId asks for the default Pix account. The error message tells apart a
        /// wrong account id from no default key being set.
        /// </summary>
        private CaixaContaVO GetCaixaContaPix(IEntityManager em, double? contaPixId)
        {
            var caixaContaSafe = SafeIntegratorBusiness.GetCaixaContaPix(em, contaPixId);

            if (caixaContaSafe is null)
            {
                if (contaPixId.HasValue)
                {
                    throw new InvalidOperationException($"Conta Pix '{contaPixId}' inválida no Sistema Gestor.");
                }
                else
                {
                    throw new InvalidOperationException($"Chave Pix Padrão não informada no Sistema Gestor.");
                }
            }

            return caixaContaSafe;
        }

        private CaixaContaVO GetCaixaContaBancaria(IEntityManager em, double id)
        {
            // The new instance exists only so that the lambda can name the Descricao property for
            // ExpressionList. It is then replaced by the lookup result.
            var contaBancaria = new CaixaContaVO();
            contaBancaria = SafeIntegratorBusiness.GetCaixaContaById(em, id, ExpressionList.New(() => contaBancaria.Descricao));

            if (contaBancaria is null)
            {
                throw new InvalidOperationException($"Conta Bancária '{id}' inválida no Sistema Gestor.");
            }

            return contaBancaria;
        }

        /// <summary>
        /// Null and empty strings both count as having no original number.
        /// </summary>
        private static bool IsNumeroDocumentoOriginal(string numeroDocumento) => !string.IsNullOrEmpty(numeroDocumento);

        private static bool IsNumeroDocumentoOriginal(VendaPagamentoParcelaVO vendaPagamentoParcela) => IsNumeroDocumentoOriginal(vendaPagamentoParcela?.NumeroDocumento);

        /// <summary>
        /// Keeps the parcel's own document number when it has one. Otherwise it builds one, and in
        /// that case the parcel must not be null, because its Parcela is read.
        /// </summary>
        private static string GetNumerDocumento(VendaPagamentoParcelaVO vendaPagamentoParcela, double operacaoId, double vendaPagamentoId, int parcelas)
        {
            if (IsNumeroDocumentoOriginal(vendaPagamentoParcela))
            {
                return vendaPagamentoParcela.NumeroDocumento;
            }

            // Example: operacaoId 12 and vendaPagamentoId 3 join to "123", which is padded to
            // "00000123". Parcel 2 of 3 then gives "00000123-2/3". Joined values longer than 8
            // characters are left as they are.
            var preSequencia = string.Format("{0}{1}", operacaoId, vendaPagamentoId).PadLeft(8, '0');
            return string.Format("{0}-{1}/{2}", preSequencia, vendaPagamentoParcela.Parcela, parcelas);
        }

        /// <summary>
        /// A positive PortadorId on the parcel takes priority. Zero or null falls through to the
        /// portador set on the payment form.
        /// </summary>
        private double GetPortadorId(IEntityManager em, PdvFinanceiro.FinanceiroFormaPagamentoVO formaPagamento, VendaPagamentoParcelaVO vendaPagamentoParcela)
        {
            if (vendaPagamentoParcela.PortadorId.GetValueOrDefault() > 0)
            {
                return vendaPagamentoParcela.PortadorId.Value;
            }

            // The placeholder instance only lets the lambda select the Portador property before
            // the lookup replaces it.
            var formaPagamentoSafe = new FinanceiroPlanosPagamentosVO();
            formaPagamentoSafe = GetFormaPagamento(em, formaPagamento.Id.Value, ExpressionList.New(() => formaPagamentoSafe.Portador));

            var portador = formaPagamentoSafe.Portador;
            // A portador of zero on the payment form is sent as 1.
            return portador == 0 ? 1 : portador;
        }

        /// <summary>
        /// Uses the last payment in the collection. It returns 0 when the collection is empty or
        /// that payment has no form or id.
        /// </summary>
        private double GetFormaPagamentoId(IEnumerable<VendaPagamentoVO> vendaPagamentoPdvCollection)
        {
            return vendaPagamentoPdvCollection.LastOrDefault()?.FormaPagamento?.Id ?? 0;
        }

        /// <summary>
        /// Retorna o troco gerado por venda_pagamento do PDV.
        /// </summary>
        /// <returns>Troco gerado por venda_pagamento</returns>
        private decimal GetTrocoDeVendaPagamentoPdv(VendaPagamentoVO vendaPagamentoPdv)
        {
            // Change exists only when the payment has a change method and the amount handed over
            // is above the amount charged. Example: ValorIntegral 50 and Valor 42.30 give 7.70.
            if (vendaPagamentoPdv?.MeioPagamentoTroco is null) return decimal.Zero;
            if (vendaPagamentoPdv.ValorIntegral <= vendaPagamentoPdv.Valor) return decimal.Zero;
            return vendaPagamentoPdv.ValorIntegral - vendaPagamentoPdv.Valor;
        }

        /// <summary>
        /// The cost-center getters from here down pass the result straight through with no check,
        /// except for the Pix, deposit and Pix-receipt variants.
        /// </summary>
        private double GetCentroCustoSuprimentoId(IEntityManager em) => SafeIntegratorBusiness.GetCentroCustoSuprimentoId(em);

        private double GetCentroCustoSangriaId(IEntityManager em) => SafeIntegratorBusiness.GetCentroCustoSangriaId(em);

        private double GetCentroCustoVendaVistaId(IEntityManager em) => SafeIntegratorBusiness.GetCentroCustoVendaVistaId(em);

        private double GetCentroCustoVendaChequeId(IEntityManager em) => SafeIntegratorBusiness.GetCentroCustoVendaChequeId(em);

        private double GetCentroCustoVendaPrazoId(IEntityManager em) => SafeIntegratorBusiness.GetCentroCustoVendaPrazoId(em);

        private double GetCentroCustoVendaValeId(IEntityManager em) => SafeIntegratorBusiness.GetCentroCustoVendaValeId(em);

        private double GetCentroCustoVendaCartaoId(IEntityManager em) => SafeIntegratorBusiness.GetCentroCustoVendaCartaoId(em);

        private double GetCentroCustoVendaCreditoId(IEntityManager em) => SafeIntegratorBusiness.GetCentroCustoVendaCreditoId(em);

        private double GetCentroCustoVendaTrocaId(IEntityManager em) => SafeIntegratorBusiness.GetCentroCustoVendaTrocaId(em);

        /// <summary>
        /// Pix sales reject both null and zero, while the deposit and Pix-receipt variants below
        /// reject only null.
        /// </summary>
        private double GetCentroCustoVendaPixId(IEntityManager em)
        {
            var centroCustoId = SafeIntegratorBusiness.GetCentroCustoVendaPixId(em);

            if (centroCustoId == null || centroCustoId == 0)
            {
                throw new InvalidOperationException($"Centro de Custo de Venda Pix não informado no Sistema Gestor.");
            }

            return centroCustoId.Value;
        }

        private double GetCentroCustoVendaDepositoId(IEntityManager em)
        {
            var centroCustoId = SafeIntegratorBusiness.GetCentroCustoVendaDepositoId(em);

            if (centroCustoId == null)
            {
                throw new InvalidOperationException($"Centro de Custo de Depósito Bancário não informado no Sistema Gestor.");
            }

            return centroCustoId.Value;
        }

        private double GetCentroCustoRecebimentoId(IEntityManager em) => SafeIntegratorBusiness.GetCentroCustoRecebimentoId(em);

        private double GetCentroCustoRecebimentoPixId(IEntityManager em)
        {
            var centroCustoId = SafeIntegratorBusiness.GetCentroCustoRecebimentoPixId(em);

            if (centroCustoId == null)
            {
                throw new InvalidOperationException($"Centro de Custo de Recebimento Pix não informado no Sistema Gestor.");
            }

            return centroCustoId.Value;
        }

        private static double GetCustoRegistradoraFechaAfericaoId(IEntityManager em) => SafeIntegratorBusiness.GetCustoRegistradoraFechaAfericaoId(em);

        /// <summary>
        /// Keeps only items that are not cancelled and not services, and copies them into an array.
        /// Later changes to the source set do not reach the returned list.
        /// </summary>
        private IList<VendaItemVW> GetVendaItensNFe(HashSet<VendaItemGeralVW> itens)
        {
            return itens.Where(x => !x.Cancelado && x.IsServico == false).ToArray();
        }

        private IList<VendaItemVW> GetVendaItensNFe(IList<VendaItemVW> itens)
        {
            return itens.Where(x => !x.Cancelado && x.IsServico == false).ToArray();
        }

        /// <summary>
        /// The origin key combines the serial number, the movement date and the sale id. GetVenda
        /// uses it to find a sale that has no IdGestor yet.
        /// </summary>
        private string FormatPedidoIdOrigemPdv(VendaVO vendaPdv)
        {
            return FormatPedidoIdOrigemPdv(vendaPdv.Id.ToDouble(), vendaPdv.NumeroSerie, vendaPdv.DataMovimento);
        }

        /// <summary>
        /// Gives "serie|ddMMyyyyHHmm|id". The "0" format prints the id with no decimals and rounds
        /// any fraction, so 1234 becomes "1234".
        /// </summary>
        private string FormatPedidoIdOrigemPdv(double vendaId, string numeroSerie, DateTime dataMovimento)
        {
            return $"{numeroSerie}|{dataMovimento:ddMMyyyyHHmm}|{vendaId:0}";
        }

        /// <summary>
        /// Gives "COO padded to 6 digits|ddMMyyyyHHmm|launch id|payment id", which ties an
        /// atendimento billing to one non-fiscal launch and one payment.
        /// </summary>
        private string FormatAtendimentoFaturamentoIdOrigemPdv(EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, OperacaoPagamentoVO operacaoPagamento)
        {
            return $"{lancamentoNaoFiscal.NumCOO.PadLeftZero(6)}|{lancamentoNaoFiscal.DataHora:ddMMyyyyHHmm}|{lancamentoNaoFiscal.Id:0}|{operacaoPagamento.Id:0}";
        }

        private PdvVendaVO GetVenda(IEntityManager em, double vendaId, IEnumerable<Expression<Func<object>>> expressions = null) => SafeIntegratorBusiness.GetVenda(em, vendaId, expressions);

        /// <summary>
        /// A PDV sale that already holds its gestor id is loaded directly by that id. Otherwise it
        /// is looked up through the origin key built from the sale.
        /// </summary>
        private PdvVendaVO GetVenda(IEntityManager em, VendaVO vendaPdv, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            if (vendaPdv.IdGestor is not null)
            {
                return GetVenda(em, vendaPdv.IdGestor.Value, expressions);
            }

            return SafeIntegratorBusiness.GetVenda(em, vendaPdv, FormatPedidoIdOrigemPdv(vendaPdv), expressions);
        }

        private PdvOsVO GetOs(IEntityManager em, double osId, IEnumerable<Expression<Func<object>>> expressions = null) => SafeIntegratorBusiness.GetOs(em, osId, expressions);

        /// <summary>
        /// Needs IdGestor to be set; a null value throws before the lookup.
        /// </summary>
        private PdvOsVO GetOs(IEntityManager em, VendaVO vendaPdv, IEnumerable<Expression<Func<object>>> expressions = null) => GetOs(em, vendaPdv.IdGestor.Value, expressions);

        /// <summary>
        /// Reads Estado.Value, so the state must be present. The two Checar methods below check
        /// that before calling.
        /// </summary>
        protected void ValidarEstadoNFe(SafeNotaFiscalPropriaVO notaFiscalPropriaSafe, bool isChecarInutilizadaOuCancelada)
        {
            ValidarEstadoNFe(notaFiscalPropriaSafe.Estado.Value, notaFiscalPropriaSafe.Modelo, notaFiscalPropriaSafe.Serie.ToString(), notaFiscalPropriaSafe.NumeroNF.ToDouble(), isChecarInutilizadaOuCancelada);
        }

        /// <summary>
        /// A note with no state yet is not checked. Otherwise the check for resending also treats
        /// voided or cancelled notes as invalid.
        /// </summary>
        private void ChecarSePodeReenviarNotaFiscalPropria(SafeNotaFiscalPropriaVO notaFiscalPropriaSafe)
        {
            if (!notaFiscalPropriaSafe.Estado.HasValue)
            {
                return;
            }

            ValidarEstadoNFe(notaFiscalPropriaSafe, true);
        }

        /// <summary>
        /// Same guard as for resending, but the flag is false, so voided or cancelled notes are not
        /// treated as invalid here.
        /// </summary>
        private void ChecarSePodeCancelarNotaFiscalPropria(SafeNotaFiscalPropriaVO notaFiscalPropriaSafe)
        {
            if (!notaFiscalPropriaSafe.Estado.HasValue)
            {
                return;
            }

            ValidarEstadoNFe(notaFiscalPropriaSafe, false);
        }

        /// <summary>
        /// Cancels with only the user and the reason, and passes null for the other arguments of
        /// the full overload.
        /// </summary>
        private void CancelarVenda(IEntityManager em, PdvVendaVO vendaSafe, string usuario, string motivo)
        {
            CancelarVenda(em, vendaSafe, null, null, usuario, null, motivo);
        }

        #endregion
    }
}
