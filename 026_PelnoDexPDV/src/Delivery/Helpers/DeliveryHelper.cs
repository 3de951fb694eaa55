/*
 * Static helper layer between the PDV's delivery screens and the delivery business and service
 * classes. Order completion and its reversal resolve a per-sale IDeliveryService through the
 * factory, pass its async call to TaskUtils.Run, and rethrow any failure as eCommerceException
 * with a readable message. Most other members build Portuguese user messages, most of which embed
 * the provider's description and the order code formatted by DeliveryBusiness. The rest resolve
 * the provider, the default delivery customer and payment means, and put the new-order
 * notification sound on disk.
 */
using System;
using System.IO;
using PelnoDex.PDV.Exceptions;
using Veltatec.Api.eCommerce.Client.Exceptions;
using Veltatec.Base.Utils;
using System.Linq;

namespace PelnoDex.PDV.Delivery.Helpers
{
    internal static class DeliveryHelper
    {
        /// <summary>
        /// Shared closing sentence for the inconsistent-values and pending-list messages, telling
        /// the user to check the order again on the next refresh.
        /// </summary>
        private const string CONFIRA_NOVAMENTE_NA_PROXIMA_ATUALIZACAO_MSG = "Confira novamente na próxima atualização.";

        /// <summary>
        /// The service is resolved from the sale on every call and nothing is cached here, so the
        /// factory decides which provider implementation handles each operation.
        /// </summary>
        private static Services.IDeliveryService GetService(Domain.Entities.Operacao.Venda.VendaVO venda) => Services.DeliveryServiceFactory.GetService(venda);

        public static void ConcluirPedido(Domain.Entities.Operacao.Venda.VendaVO venda)
        {
            // The service is resolved outside the try block, so a failure in the factory
            // propagates as it is and is not wrapped in eCommerceException.
            var service = GetService(venda);

            try
            {
                // The async service call is handed to TaskUtils.Run from this synchronous method,
                // and any exception that escapes it is caught below.
                TaskUtils.Run(async () => await service.ConcluirPedido(venda));
            }
            catch (Exception ex)
            {
                // Only ex.Message goes into the new exception, not the exception itself. Callers
                // see the provider description, the order code and the original reason, but no
                // inner exception.
                throw new eCommerceException(GetFalhaAoConcluirPedidoMsg(venda, ex));
            }
        }

        public static void CancelarConclusaoPedido(Domain.Entities.Operacao.Venda.VendaVO venda)
        {
            var service = GetService(venda);

            try
            {
                TaskUtils.Run(async () => await service.CancelarConclusaoPedido(venda));
            }
            catch (Exception ex)
            {
                // Wraps failures the same way as ConcluirPedido, using the cancel-completion
                // wording.
                throw new eCommerceException(GetFalhaAoCancelarConclusaoPedidoMsg(venda, ex));
            }
        }

        /// <summary>
        /// Returns the full path of the new-order sound. It extracts the sound from the embedded
        /// resource only when the file is not already on disk.
        /// </summary>
        public static string GetNovoPedidoNotificacao()
        {
            // The folder is relative to the process's current working directory, not the
            // executable's location. Starting from another directory creates another Sons folder
            // and extracts the file again.
            var currentDir = Directory.GetCurrentDirectory();
            var directory = Path.Combine(currentDir, "Sons");
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
            var novosPedidos = new FileInfo(Path.Combine(directory, "NovoPedido.mp3"));

            // An existing file is returned as is, so replacing NovoPedido.mp3 on disk changes the
            // sound without touching the resource.
            if (novosPedidos.Exists)
                return novosPedidos.FullName;

            // FileMode.Create creates or truncates the target file. Both streams are disposed by
            // the using blocks before the path is returned, so the copied bytes are flushed first.
            using (var ms = Resources.Utils.PdvResourceUtils.GetNovoPedido())
            using (var fs = new FileStream(novosPedidos.FullName, FileMode.Create, FileAccess.Write))
                ms.CopyTo(fs);

            return novosPedidos.FullName;
        }

        /// <summary>
        /// The message builders below use the Format* overloads to write the provider description
        /// and the quoted order code. The variants that take an Exception append ex.Message after a
        /// line break.
        /// </summary>
        public static string GetFalhaAoCriarPedidoAceitoMsg(Veltatec.Api.eCommerce.Client.Results.Pedido pedido)
            => $"Falha ao obter {FormatPedidoDeliveryDescricao(pedido)} '{FormatPedidoDeliveryCodigo(pedido)}'.";

        public static string GetFalhaAoCriarPedidoAceitoMsg(Veltatec.Api.eCommerce.Client.Results.Pedido pedido, Exception ex)
            => $"Falha ao obter {FormatPedidoDeliveryDescricao(pedido)} '{FormatPedidoDeliveryCodigo(pedido)}':" + NewLine() + ex.Message;

        public static string GetFalhaAoImprimirPedidoAceitoMsg(Veltatec.Api.eCommerce.Client.Results.Pedido pedido, Exception ex)
            => $"Falha ao imprimir {FormatPedidoDeliveryDescricao(pedido)} '{FormatPedidoDeliveryCodigo(pedido)}':" + NewLine() + ex.Message;

        public static string GetFalhaAoImprimirPedidoAceitoMsg(Domain.Entities.Operacao.ZeDelivery.PedidoAceitoVO pedidoAceito, Exception ex)
            => $"Falha ao imprimir {FormatPedidoDeliveryDescricao(pedidoAceito)} '{FormatPedidoDeliveryCodigo(pedidoAceito)}':" + NewLine() + ex.Message;

        /// <summary>
        /// Joins product code and description as "code - description" and drops the separator when
        /// one side is missing. ("123", "Coca") gives "123 - Coca", ("123", null) gives "123",
        /// (null, "Coca") gives "Coca", and both null or empty give an empty string.
        /// </summary>
        private static string FormatProdutoDelivery(string codigo, string descricao)
        {
            if (string.IsNullOrEmpty(codigo) && string.IsNullOrEmpty(descricao))
            {
                return string.Empty;
            }
            else if (codigo != null && string.IsNullOrEmpty(descricao))
            {
                return Convert.ToString(codigo);
            }
            else if (codigo == null && !string.IsNullOrEmpty(descricao))
            {
                return Convert.ToString(descricao);
            }
            return codigo + " - " + descricao;
        }

        public static string FormatPedidoDeliveryCodigo(Domain.Entities.Operacao.Venda.VendaVO venda)
            => Business.Operacoes.Delivery.DeliveryBusiness.FormatPedidoDeliveryCodigo(venda);

        public static string FormatPedidoDeliveryCodigo(Domain.Entities.Operacao.ZeDelivery.PedidoAceitoVO pedidoAceito)
            => Business.Operacoes.Delivery.DeliveryBusiness.FormatPedidoDeliveryCodigo(pedidoAceito);

        /// <summary>
        /// Null-conditional access lets a null pedido pass a null code and provider on to
        /// DeliveryBusiness instead of throwing here. The enum is cast to int? because the business
        /// method takes the raw provider value.
        /// </summary>
        public static string FormatPedidoDeliveryCodigo(Veltatec.Api.eCommerce.Client.Results.Pedido pedido)
            => Business.Operacoes.Delivery.DeliveryBusiness.FormatPedidoDeliveryCodigo(pedido?.Codigo, (int?)pedido?.Provider);

        public static string FormatPedidoDeliveryCodigo(string pedidoId, int provider)
            => Business.Operacoes.Delivery.DeliveryBusiness.FormatPedidoDeliveryCodigo(pedidoId, provider);

        public static string FormatPedidoDeliveryDescricao(Domain.Entities.Operacao.Venda.VendaVO venda)
            => Business.Operacoes.Delivery.DeliveryBusiness.FormatPedidoDeliveryDescricao(venda);

        /// <summary>
        /// Only the provider decides the description; no other field of the order is read.
        /// </summary>
        public static string FormatPedidoDeliveryDescricao(Veltatec.Api.eCommerce.Client.Results.Pedido pedido)
            => Business.Operacoes.Delivery.DeliveryBusiness.FormatPedidoDeliveryDescricao((int?)pedido?.Provider);

        public static string FormatPedidoDeliveryDescricao(Domain.Entities.Operacao.ZeDelivery.PedidoAceitoVO pedidoAceito)
            => Business.Operacoes.Delivery.DeliveryBusiness.FormatPedidoDeliveryDescricao(pedidoAceito);

        public static string GetPedidoEstaComStatusMsg(Veltatec.Api.eCommerce.Client.Results.Pedido pedido, Veltatec.Api.eCommerce.Client.Enums.StatusPedido status)
            => $"{FormatPedidoDeliveryDescricao(pedido)} '{FormatPedidoDeliveryCodigo(pedido)}' está com Status: {status.Description()}.";

        public static string GetPedidoNaoEstaComStatusMsg(Veltatec.Api.eCommerce.Client.Results.Pedido pedido, Veltatec.Api.eCommerce.Client.Enums.StatusPedido[] statusList)
        {
            // Joins each status description with " ou ", so two statuses give "A ou B". An empty
            // array leaves nothing after "Status:", and a null array makes Select throw
            // ArgumentNullException.
            var statusListMsg = string.Join(" ou ", statusList.Select(s => s.Description()).ToArray());
            return $"{FormatPedidoDeliveryDescricao(pedido)} '{FormatPedidoDeliveryCodigo(pedido)}' não está com Status: {statusListMsg}.";
        }

        public static string GetPedidoNaoEncontradoMsg(Veltatec.Api.eCommerce.Client.Results.Pedido pedido)
            => $"{FormatPedidoDeliveryDescricao(pedido)} '{FormatPedidoDeliveryCodigo(pedido)}' não informado.";

        public static string GetPedidoNaoPodeSerRecuperadoMsg(Veltatec.Api.eCommerce.Client.Results.Pedido pedido, string motivo)
            => $"{FormatPedidoDeliveryDescricao(pedido)} '{FormatPedidoDeliveryCodigo(pedido)}' não pode ser recuperado.{NewLine()}Motivo: {motivo}";

        public static string GetPedidoInvalidoMsg(Veltatec.Api.eCommerce.Client.Results.Pedido pedido, string motivo)
            => $"{FormatPedidoDeliveryDescricao(pedido)} '{FormatPedidoDeliveryCodigo(pedido)}' está inválido.{NewLine()}Motivo: {motivo}";

        public static string GetPedidoAceitoContemItemComReferenciaNaoInformadaMsg(Domain.Entities.Operacao.ZeDelivery.PedidoAceitoVO pedidoAceito)
        {
            // The provider's short display name qualifies the word "Produto" in the message.
            var produtoDelivery = Business.Operacoes.Delivery.DeliveryBusiness.GetProviderDisplayShortName(pedidoAceito.Provider);
            return $"{FormatPedidoDeliveryDescricao(pedidoAceito)} '{FormatPedidoDeliveryCodigo(pedidoAceito)}' com Produto {produtoDelivery} com 'Referência' não informada.";
        }

        public static string GetPedidoAceitoContemItemComProdutoInvalidoMsg(Domain.Entities.Operacao.ZeDelivery.PedidoAceitoVO pedidoAceito,
            string codigoDelivery, string descricao)
        {
            var produtoDelivery = Business.Operacoes.Delivery.DeliveryBusiness.GetProviderDisplayShortName(pedidoAceito.Provider);
            return $"{FormatPedidoDeliveryDescricao(pedidoAceito)} '{FormatPedidoDeliveryCodigo(pedidoAceito)}' com Produto {produtoDelivery} [{FormatProdutoDelivery(codigoDelivery, descricao)}] inválido no Sistema Gestor.";
        }

        public static string GetPedidoItemComProdutoDuplicadosMsg(Veltatec.Api.eCommerce.Client.Results.Pedido pedido, string codigoDelivery, string descricao)
        {
            // Unlike the other Pedido overloads, this one reads pedido.Provider directly and casts
            // it to int, so pedido must not be null here.
            var produtoDelivery = Business.Operacoes.Delivery.DeliveryBusiness.GetProviderDisplayShortName((int)pedido.Provider);
            return $"{FormatPedidoDeliveryDescricao(pedido)} '{FormatPedidoDeliveryCodigo(pedido)}' contém Produto {produtoDelivery} [{FormatProdutoDelivery(codigoDelivery, descricao)}] duplicado.";
        }

        public static string GetPedidoItemComDescontoAcimaDoPrecoTotalMsg(Domain.Entities.Operacao.ZeDelivery.PedidoAceitoVO pedidoAceito, string codigoDelivery, string descricao, decimal descontoValor, decimal precoTotal)
        {
            var produtoDelivery = Business.Operacoes.Delivery.DeliveryBusiness.GetProviderDisplayShortName(pedidoAceito.Provider);
            // Both amounts are formatted as currency with two decimals. The text ends with a
            // yes/no question about continuing.
            return $"{FormatPedidoDeliveryDescricao(pedidoAceito)} '{FormatPedidoDeliveryCodigo(pedidoAceito)}' com Produto {produtoDelivery} [{FormatProdutoDelivery(codigoDelivery, descricao)}] com Desconto ({FormaterUtils.FormatCurrency(descontoValor, 2)}) acima do Pr. Total ({FormaterUtils.FormatCurrency(precoTotal, 2)}).{NewLine()}O item será vendido apenas com o Pr. de Venda.{NewLine()}Deseja continuar?";
        }

        public static string GetPedidoComValoresInconsistentesMsg(Veltatec.Api.eCommerce.Client.Results.Pedido pedido)
            => $"{FormatPedidoDeliveryDescricao(pedido)} '{FormatPedidoDeliveryCodigo(pedido)}' com valores inconsistentes.{NewLine()}{CONFIRA_NOVAMENTE_NA_PROXIMA_ATUALIZACAO_MSG}";

        public static string GetPedidoContemVendaMsg(Domain.Entities.Operacao.ZeDelivery.PedidoAceitoVO pedidoAceito)
            => $"{FormatPedidoDeliveryDescricao(pedidoAceito)} '{FormatPedidoDeliveryCodigo(pedidoAceito)}' contém venda, porém houve falha ao remover da listagem de pedidos pendentes.{NewLine()}{CONFIRA_NOVAMENTE_NA_PROXIMA_ATUALIZACAO_MSG}";

        public static string GetPedidoAceitoComSucessoMsg(Domain.Entities.Operacao.ZeDelivery.PedidoAceitoVO pedidoAceito)
            => $"{FormatPedidoDeliveryDescricao(pedidoAceito)} '{FormatPedidoDeliveryCodigo(pedidoAceito)}' aceito com sucesso.";

        public static string GetPedidoCanceladoComSucessoMsg(Domain.Entities.Operacao.ZeDelivery.PedidoAceitoVO pedidoAceito)
            => $"{FormatPedidoDeliveryDescricao(pedidoAceito)} '{FormatPedidoDeliveryCodigo(pedidoAceito)}' cancelado com sucesso.";

        public static string GetPedidoImpressoComSucessoMsg(Domain.Entities.Operacao.ZeDelivery.PedidoAceitoVO pedidoAceito)
            => $"{FormatPedidoDeliveryDescricao(pedidoAceito)} '{FormatPedidoDeliveryCodigo(pedidoAceito)}' impresso com sucesso.";

        public static string GetPedidoNaoPossuiItensMsg(Veltatec.Api.eCommerce.Client.Results.Pedido pedido)
            => $"{FormatPedidoDeliveryDescricao(pedido)} '{FormatPedidoDeliveryCodigo(pedido)}' não possui item(s).";

        public static string GetPedidoNaoPossuiItensNaoPodeSerImpressoMsg(Domain.Entities.Operacao.ZeDelivery.PedidoAceitoVO pedidoAceito)
            => $"{FormatPedidoDeliveryDescricao(pedidoAceito)} '{FormatPedidoDeliveryCodigo(pedidoAceito)}' não possui item(s). O mesmo não pôde ser impresso.";

        public static string GetPedidoNaoContemCodigoDeColetaNaoPodeSerImpressoMsg(Domain.Entities.Operacao.ZeDelivery.PedidoAceitoVO pedidoAceito)
            => $"{FormatPedidoDeliveryDescricao(pedidoAceito)} '{FormatPedidoDeliveryCodigo(pedidoAceito)}' não contém Código de Coleta. O mesmo não pôde ser impresso.";

        public static string GetFalhaAoAceitarPedidoMsg(Veltatec.Api.eCommerce.Client.Results.Pedido pedido)
            => $"Falha ao aceitar pedido {FormatPedidoDeliveryDescricao(pedido)} '{FormatPedidoDeliveryCodigo(pedido)}'.";

        /// <summary>
        /// Used only by ConcluirPedido. The VendaVO formatter overloads take the provider and the
        /// code from the sale itself.
        /// </summary>
        private static string GetFalhaAoConcluirPedidoMsg(Domain.Entities.Operacao.Venda.VendaVO venda, Exception ex)
            => $"Falha ao concluir {FormatPedidoDeliveryDescricao(venda)} '{FormatPedidoDeliveryCodigo(venda)}':" + NewLine() + ex.Message;

        private static string GetFalhaAoCancelarConclusaoPedidoMsg(Domain.Entities.Operacao.Venda.VendaVO venda, Exception ex)
            => $"Falha ao cancelar conclusão de {FormatPedidoDeliveryDescricao(venda)} '{FormatPedidoDeliveryCodigo(venda)}':" + NewLine() + ex.Message;

        public static string GetDesejaRecuperarPedidoMsg(Veltatec.Api.eCommerce.Client.Results.Pedido pedido)
            => $"Deseja recuperar o {FormatPedidoDeliveryDescricao(pedido)} '{FormatPedidoDeliveryCodigo(pedido)}'?";

        /// <summary>
        /// Extension on IDeliveryService. The provider name comes from the service rather than from
        /// a sale, and the payment means is shown through its Description().
        /// </summary>
        public static string GetMeioDePagamentoNaoSuportadoMsg(this Services.IDeliveryService deliveryService, Domain.Enums.FinanceiroMeioPagamentoEnum meioPagamento)
        {
            var gatewayName = GetProviderDisplayName(deliveryService.Provider);
            return $"Meio de pagamento '{meioPagamento.Description()}' não suportado para {gatewayName}.";
        }

        /// <summary>
        /// True only when the sale's service reports FinanceiroMeioPagamentoEnum.Online as the
        /// payment means; any other means gives false.
        /// </summary>
        public static bool IsFormaPagamentoOnline(Domain.Entities.Operacao.Venda.VendaVO venda)
        {
            var service = GetService(venda);
            return service.GetMeioPagamento(venda) == Domain.Enums.FinanceiroMeioPagamentoEnum.Online;
        }

        /// <summary>
        /// A null ClienteId means no default customer is configured for that provider, and
        /// GetClientePadrao turns that into an InvalidOperationException.
        /// </summary>
        private static double? GetClienteId(Veltatec.Api.eCommerce.Client.Enums.TipoProvider provider)
            => Services.DeliveryServiceFactory.GetService(provider).ClienteId;

        /// <summary>
        /// Returns null for a sale that is not a delivery or has no provider. When a provider
        /// exists but its default customer is not configured or not found in the management system,
        /// it throws InvalidOperationException instead.
        /// </summary>
        public static Domain.Entities.Cadastro.Cliente.ClienteVO GetClientePadrao(Domain.Entities.Operacao.Venda.VendaVO venda)
        {
            if (!Business.Operacoes.Venda.VendaBusiness.IsVendaDelivery(venda))
                return null;

            if (!venda.DeliveryProvider.HasValue)
                return null;

            var provider = venda.DeliveryProvider.Value.GetEnumByValue<Veltatec.Api.eCommerce.Client.Enums.TipoProvider>();

            var clienteId = GetClienteId(provider);
            if (!clienteId.HasValue)
            {
                var msg = $"Cliente padrão para {GetProviderDisplayName(venda)} não configurado.";
                throw new InvalidOperationException(msg);
            }

            // The variable has to be assigned before the lambda that reads cliente.Id is built, as
            // C# definite assignment requires. The lookup result then replaces this placeholder
            // instance.
            Domain.Entities.Cadastro.Cliente.ClienteVO cliente = new Domain.Entities.Cadastro.Cliente.ClienteVO();

            cliente = Business.Cadastros.Pessoa.ClienteBusiness.GetClienteVOById(clienteId.Value,
                Veltatec.Data.Framework.Criteria.ExpressionList.New(() => cliente.Id));

            // A null result means no customer record matches the configured Id. The message
            // includes that Id, so an Id of 42 gives "Cliente padrão (42) ...".
            if (cliente == null)
            {
                var msg = $"Cliente padrão ({clienteId}) para {GetProviderDisplayName(venda)} não encontrado no sistema gestor.";
                throw new InvalidOperationException(msg);
            }

            return cliente;
        }

        /// <summary>
        /// True only when the sale is a delivery, a customer is given, and its Id equals the
        /// provider's default customer Id. GetClientePadrao can still throw for a misconfigured
        /// provider, so this check can raise an exception.
        /// </summary>
        public static bool IsClienteDelivery(Domain.Entities.Operacao.Venda.VendaVO venda, Domain.Entities.Cadastro.Cliente.ClienteVO cliente)
        {

            if (!Business.Operacoes.Venda.VendaBusiness.IsVendaDelivery(venda))
                return false;

            if (cliente == null)
                return false;

            var clienteDelivery = GetClientePadrao(venda);

            if (clienteDelivery == null)
                return false;

            // The comparison is by Id only, so a separate ClienteVO instance for the same record
            // still matches.
            return cliente.Id == clienteDelivery.Id;
        }

        /// <summary>
        /// Extension form. A null sale, or a sale without DeliveryProvider, ends in the
        /// null-provider exception of the overload below.
        /// </summary>
        public static Veltatec.Api.eCommerce.Client.Enums.TipoProvider GetProvider(this Domain.Entities.Operacao.Venda.VendaVO venda)
            => GetProvider(venda?.DeliveryProvider);

        /// <summary>
        /// Validates the raw value. Null throws InvalidOperationException, a value with no matching
        /// TipoProvider member throws NotSupportedException, and any other value is cast directly.
        /// </summary>
        public static Veltatec.Api.eCommerce.Client.Enums.TipoProvider GetProvider(int? provider)
        {
            if (provider == null)
            {
                throw new InvalidOperationException("Provedor de delivery inválido.");
            }

            if (!Enum.IsDefined(typeof(Veltatec.Api.eCommerce.Client.Enums.TipoProvider), provider.Value))
            {
                throw new NotSupportedException($"Provider '{provider}' de delivery não suportado.");
            }

            return (Veltatec.Api.eCommerce.Client.Enums.TipoProvider)provider.Value;
        }

        public static string GetProviderDisplayName(Veltatec.Api.eCommerce.Client.Enums.TipoProvider provider)
            => Business.Operacoes.Delivery.DeliveryBusiness.GetProviderDisplayName((int)provider);

        public static string GetProviderDisplayName(Domain.Entities.Operacao.Venda.VendaVO venda)
            => Business.Operacoes.Delivery.DeliveryBusiness.GetProviderDisplayName(venda);

        /// <summary>
        /// Every message in this class gets its line breaks from StringUtils.NewLine, always called
        /// here with the default total of 1.
        /// </summary>
        private static string NewLine(int total = 1) => StringUtils.NewLine(total);

        /// <summary>
        /// Maps the API's order payment form onto the PDV's payment means. Only Dinheiro, Cartao
        /// and Online have direct counterparts; every other value falls to Outros.
        /// </summary>
        public static Domain.Enums.FinanceiroMeioPagamentoEnum MapFormaPagamentoToMeioPagamentoEnum(Veltatec.Api.eCommerce.Client.Enums.FormaPagamentoPedido formaPagamento)
        {
            switch (formaPagamento)
            {
                case Veltatec.Api.eCommerce.Client.Enums.FormaPagamentoPedido.Dinheiro:
                    return Domain.Enums.FinanceiroMeioPagamentoEnum.Dinheiro;

                case Veltatec.Api.eCommerce.Client.Enums.FormaPagamentoPedido.Cartao:
                    return Domain.Enums.FinanceiroMeioPagamentoEnum.Cartao;

                case Veltatec.Api.eCommerce.Client.Enums.FormaPagamentoPedido.Online:
                    return Domain.Enums.FinanceiroMeioPagamentoEnum.Online;

                default:
                    return Domain.Enums.FinanceiroMeioPagamentoEnum.Outros;

            }
        }

    }
}
