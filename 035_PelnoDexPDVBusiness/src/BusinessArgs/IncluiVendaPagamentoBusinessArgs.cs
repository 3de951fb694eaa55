using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using System.Collections.Generic;

namespace PelnoDex.PDV.Business.BusinessArgs
{
    /// <summary>
    /// Classe que agrupa os dados para a geração do contas a receber.
    /// </summary>
    public class IncluiVendaPagamentoBusinessArgs
    {
        #region declarations

        /// <summary>
        /// Caller-owned entity manager; the payment is written inside its transaction.
        /// </summary>
        public IEntityManager EntityManager { get; set; }

        /// <summary>
        /// Venda para a qual será gerado o contas a receber.
        /// </summary>
        public VendaVO Venda { get; set; }

        /// <summary>
        /// Valor do documento (nota fiscal ou documento auxiliar) para o qual será gerado o contas a receber
        /// </summary>
        public decimal ValorDocumento { get; set; }

        /// <summary>
        /// Valor do pagamento para a qual será gerado o contas a receber.
        /// </summary>
        public decimal ValorPagamento { get; set; }

        /// <summary>
        /// Quantidade de parcelas do pagamento.
        /// </summary>
        public int QuantidadeParcelas { get; set; }

        /// <summary>
        /// Forma de pagamento do pagamento.
        /// </summary>
        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }

        /// <summary>
        /// Cliente para o qual será gerado o contas a receber.
        /// </summary>
        public ClienteVO Cliente { get; set; }

        /// <summary>
        /// Meio de pagamento para receber o troco.
        /// </summary>
        public FinanceiroMeioPagamentoVO MeioPagamentoTroco { get; set; }

        /// <summary>
        /// Id que identifica de onde o documento se origino, ex: pedido de venda
        /// </summary>
        public string IdOrigemControle { get; set; }

        /// <summary>
        /// Billing data kept temporarily for the service being invoiced.
        /// </summary>
        public AtendimentoFaturamentoTempVO Faturamento { get; set; }
        public double? ClienteConsumidorId { get; set; }
        /// <summary>
        /// True by default; false keeps the consumer unidentified on this payment.
        /// </summary>
        public bool PodeIdentificarConsumidor { get; set; } = true;
        public string IdePix { get; set; }
        /// <summary>
        /// PIX onde o cliente realiza o Pagamento via QRCode
        /// </summary>
        public string EndToEndIdPix { get; set; }
        /// <summary>
        /// Atualiza o Cadastro do Cliente caso ele exista ou cria um Caixa Anonimato.
        /// </summary>
        public bool IsCadastrarAtualizarCliente { get; set; }
        /// <summary>
        /// Explicit instalments; when given, QuantidadeParcelas should agree with their count.
        /// </summary>
        public IList<PagamentoParcelaBusinessArgs> Parcelas { get; set; }
        #endregion
    }
}
