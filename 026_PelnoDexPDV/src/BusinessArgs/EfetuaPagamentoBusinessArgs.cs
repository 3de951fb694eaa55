using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Enums;
using System.Collections.Generic;

namespace PelnoDex.PDV.BusinessArgs
{
    public class EfetuaPagamentoBusinessArgs
    {
        public int Sequencia { get; set; }
        /// <summary>
        /// Enum para qual menu foi selecionado
        /// </summary>
        public MenuPagamentoItemEnum MeioPagamentoEnum { get; set; }
        /// <summary>
        /// Forma de Pagamento
        /// </summary>
        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }
        /// <summary>
        /// Cliente
        /// </summary>
        public ClienteVO Cliente { get; set; }
        /// <summary>
        /// Conta Bancária
        /// </summary>
        public FinanceiroContaBancariaVO ContaBancaria { get; set; }
        /// <summary>
        /// Quantidade TOTAL de Parcelas do Pagamento
        /// </summary>
        public int QuantidadeParcelas { get; set; }
        /// <summary>
        /// Valor do Pagamento
        /// </summary>
        public decimal ValorPagamento { get; set; }
        /// <summary>
        /// Acréscimo
        /// </summary>
        public decimal AcrescimoValor { get; set; }
        /// <summary>
        /// Desconto
        /// </summary>
        public decimal DescontoValor { get; set; }
        /// <summary>
        /// Saque
        /// </summary>

        public decimal SaqueValor { get; set; }
        /// <summary>
        /// Cheque
        /// </summary>
        public PagamentoChequeBusinessArgs PagamentoChequeArgs { get; set; }
        /// <summary>
        /// Cartão
        /// </summary>
        public PagamentoCartaoBusinessArgs PagamentoCartaoArgs { get; set; }

        /// <summary>
        /// Starts as an empty list, so Count works until someone assigns null.
        /// </summary>
        public IList<PagamentoParcelaBusinessArgs> Parcelas { get; set; } = new List<PagamentoParcelaBusinessArgs>();

        private bool isGerarParcela = true;
        /// <summary>
        /// Reading this while Parcelas has items stores false and returns it. Clearing the list
        /// later does not bring back true unless the setter is called again. With Parcelas null,
        /// the stored value is returned as is.
        /// </summary>
        public bool IsGerarParcela
        {
            get
            {
                if (Parcelas?.Count > 0)
                    isGerarParcela = false;

                return isGerarParcela;
            }
            set => isGerarParcela = value;
        }

        public string IdOrigemControle { get; set; }
        public string DescricaoPagador { get; set; }
        public string IdePix { get; set; }
		public string EndToEndIdPix { get; set; }

		/// <summary>
		/// Forma de Pagamento do Troco
		/// </summary>
		public FinanceiroMeioPagamentoVO MeioPagamentoTroco { get; set; }
        public AtendimentoFaturamentoTempVO AtendimentoFaturamento { get; set; }

        /// <summary>
        /// Uses the payment form's DefaultText when it is an Entity. Otherwise, or when that text
        /// is null, returns the type name.
        /// </summary>
        public override string ToString()
        {
            if (FormaPagamento is Entity entity)
                return entity.DefaultText ?? base.ToString();

            return base.ToString();
        }
    }
}
