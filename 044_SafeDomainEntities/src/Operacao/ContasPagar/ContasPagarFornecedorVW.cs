/*
 * A flat read shape of payable documents with supplier data. The supplier appears as its raw
 * nullable code plus its CPF/CNPJ text, instead of the related object that ContasPagarVO exposes.
 * Apart from that, and Marcado being bool rather than string, its columns match ContasPagarVO by
 * name. These cover dates, cost centre, value, interest, fine, discount, status, collection type,
 * bearer, payment, refaturado and paid values, cheque number, notes and user.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Operacao.ContasPagar
{
    [Table(Name = "VwOpr_ContasPagarFornecedor", Description = "View utilizada na conversão de dados")]
    public class ContasPagarFornecedorVW : SafeEntity
    {
        /// <summary>
        /// Id has a protected setter, so code outside the class hierarchy cannot assign it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Cod", Description = "Código do Documento")]
        public double? Id { get; protected set; }

        /// <summary>
        /// FornecedorSafe is a double? here, a plain code read from the Fornecedor column; null
        /// means no supplier code is present.
        /// </summary>
        [Column(Name = "Fornecedor", Description = "Código do Cliente")]
        public double? FornecedorSafe { get; set; }

        [Column(Name = "Fornec_CpfCnpj", Description = "CpfCnpj Fornecedor")]
        public string FornecCpfCnpj { get; set; }

        [Column(Name = "NumeroDocumento", Description = "Número do Documento", Header = "Emissao", Length = 80)]
        public string NumeroDocumento { get; set; }

        [Column(Name = "Emissao", Description = "Data emissão do Documento", Header = "Emissao")]
        public DateTime Emissao { get; set; }

        [Column(Name = "Vencimento", Description = "Vencimento do documento", Header = "Vencimento", Length = 80)]
        public DateTime Vencimento { get; set; }

        [Column(Name = "Digitacao", Description = "Digitação do documento", Header = "Digitacao", Length = 80)]
        public string Digitacao { get; set; }

        [Column(Name = "CentroCusto", Header = "Centro de Custo", Description = "Centro de Custo da contas a receber")]
        public double? CentroCusto { get; set; }

        /// <summary>
        /// Valor, Juros, Multa and Desconto are separate decimals. No total is computed here; each
        /// amount is held as stored.
        /// </summary>
        [Column(Name = "Valor", Description = "Valor do documento", Header = "Valor")]
        public decimal Valor { get; set; }

        [Column(Name = "Juros", Description = "Juros do documento", Header = "Juros")]
        public decimal Juros { get; set; }

        [Column(Name = "Multa", Description = "Multa do documento", Header = "Multa")]
        public decimal Multa { get; set; }

        [Column(Name = "Desconto", Description = "Desconto do documento", Header = "Desconto")]
        public decimal Desconto { get; set; }

        /// <summary>
        /// DataDesconto and DataPagamento are non-nullable DateTime values, so an unset property
        /// holds DateTime.MinValue rather than null.
        /// </summary>
        [Column(Name = "DataDesc", Description = "Data do Desconto do documento", Header = "Valor")]
        public DateTime DataDesconto { get; set; }

        [Column(Name = "Situacao", Description = "Situação do documento", Header = "Valor")]
        public string Situacao { get; set; }

        /// <summary>
        /// Marcado is bool in this view but string in ContasPagarVO, so values cannot be copied
        /// between the two without conversion.
        /// </summary>
        [Column(Name = "Marcado", Description = "É marcado o documento", Header = "Marcado")]
        public bool Marcado { get; set; }

        [Column(Name = "TipoCobranca", Header = "TipoCobranca", Description = "Tipo de Cobrança Centro de Custo da contas a receber")]
        public string TipoCobranca { get; set; }

        [Column(Name = "Portador", Header = "Portador do Centro de Custo", Description = "Portador de Cobrança Centro de Custo da contas a receber")]
        public string Portador { get; set; }

        [Column(Name = "DataPag", Description = "Data do Pagamento do documento", Header = "Data do pagamento")]
        public DateTime DataPagamento { get; set; }

        /// <summary>
        /// QuantidadeJuros is decimal, so it can hold a fractional quantity.
        /// </summary>
        [Column(Name = "QtdJuros", Description = "Quantidade de Juros do documento", Header = "Quantidade dos juros")]
        public decimal QuantidadeJuros { get; set; }

        /// <summary>
        /// ValorRefaturado and ValorPago map to different columns (ValorRefaturado and ValorPag)
        /// and are kept apart.
        /// </summary>
        [Column(Name = "ValorRefaturado", Description = "Valor Refaturado da Parcelas do documento", Header = "Valor Refaturado")]
        public decimal ValorRefaturado { get; set; }

        [Column(Name = "ValorPag", Description = "Valor Refaturado da Parcelas do documento", Header = "Valor Refaturado")]
        public decimal ValorPago { get; set; }

        [Column(Name = "NCheque", Description = "Numero do Cheque documento", Header = "Numero do cheque", Length = 20)]
        public string NumeroCheque { get; set; }

        [Column(Name = "Obs", Description = "Observação documento", Header = "Observação do Documento")]
        public string Observacao { get; set; }

        [Column(Name = "Usuario", Header = "Usuario", Description = "Usuario da contas a receber")]
        public string Usuario { get; set; }
    }
}
