/*
 * Read model for a view of receivable documents per client, declared with the view name and a
 * description that ties it to data conversion. Every property is a plain auto-property tagged with
 * its source column, so adding a field means adding a property whose column name matches the view.
 * The class computes nothing itself.
 */
using System;
using Safe.Domain.Contracts;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Attributes;

namespace Safe.Domain.Entities.Operacao.ContasReceber
{
    /// <summary>
    /// Classe que representa a view de Contas a Receber por Cliente
    /// </summary>
    [TableAttribute(Name = "VwOpr_ContasReceberCliente", Description = "View utilizada na conversão de dados")]
    public class ContasReceberClienteVW : SafeEntity
    {
        /// <summary>
        /// The key column is Cod rather than Codigo as in other entities here. The protected setter
        /// keeps outside code from assigning it.
        /// </summary>
        [IncrementalKey]
        [ColumnAttribute(Name = "Cod", Description = "Código do Documento")]
        public double? Id { get; protected set; }

        /// <summary>
        /// The property name differs from its column, Cliente. It is nullable, so a document
        /// without a client reads as null instead of 0.
        /// </summary>
        [ColumnAttribute(Name = "Cliente", Description = "Código do Cliente", IsNullable = true)]
        public double? ClienteSafe { get; set; }

        [ColumnAttribute(Name = "Cliente_CpfCnpj", Description = "CpfCnpj Cliente")]
        public string ClienteCpfCnpj { get; set; }

        /// <summary>
        /// Length 80 caps the document number text.
        /// </summary>
        [ColumnAttribute(Name = "NumeroDocumento", Description = "Número do Documento", Header = "Emissao", Length = 80)]
        public string NumeroDocumento { get; set; }

        [ColumnAttribute(Name = "Emissao", Description = "Data emissão do Documento", Header = "Emissao")]
        public DateTime Emissao { get; set; }

        [ColumnAttribute(Name = "Vencimento", Description = "Vencimento do documento", Header = "Vencimento", Length = 80)]
        public DateTime Vencimento { get; set; }

        /// <summary>
        /// Unlike Emissao and Vencimento, the typing date is kept as a string, so no date parsing
        /// or comparison happens on it here.
        /// </summary>
        [ColumnAttribute(Name = "Digitacao", Description = "Digitação do documento", Header = "Digitacao", Length = 80)]
        public string Digitacao { get; set; }

        [ColumnAttribute(Name = "CentroCusto", Header = "Centro de Custo", Description = "Centro de Custo da contas a receber")]
        public double? CentroCusto { get; set; }

        /// <summary>
        /// Monetary fields are decimal and non-nullable, so an unassigned amount reads 0. Only
        /// DescontoUnificacao below is nullable and can tell an absent value from zero.
        /// </summary>
        [ColumnAttribute(Name = "Valor", Description = "Valor do documento", Header = "Valor")]
        public decimal Valor { get; set; }

        [ColumnAttribute(Name = "Juros", Description = "Juros do documento", Header = "Juros")]
        public decimal Juros { get; set; }

        [ColumnAttribute(Name = "Multa", Description = "Multa do documento", Header = "Multa")]
        public decimal Multa { get; set; }

        [ColumnAttribute(Name = "Desconto", Description = "Desconto do documento", Header = "Desconto")]
        public decimal Desconto { get; set; }

        /// <summary>
        /// DataDesconto and DataPagamento are non-nullable DateTime, so an instance never given a
        /// value holds DateTime.MinValue.
        /// </summary>
        [ColumnAttribute(Name = "DataDesc", Description = "Data do Desconto do documento", Header = "Valor")]
        public DateTime DataDesconto { get; set; }

        [ColumnAttribute(Name = "Situacao", Description = "Situação do documento", Header = "Valor")]
        public String Situacao { get; set; }

        [ColumnAttribute(Name = "Marcado", Description = "É marcado o documento", Header = "Marcado")]
        public bool Marcado { get; set; }

        /// <summary>
        /// The settlement time is a separate string rather than part of a DateTime.
        /// </summary>
        [ColumnAttribute(Name = "HoraBaixa", Description = "Hora da baixa do documento", Header = "HoraBaixa")]
        public string HoraBaixa { get; set; }

        [ColumnAttribute(Name = "TipoCobranca", Header = "TipoCobranca", Description = "Tipo de Cobrança Centro de Custo da contas a receber")]
        public string TipoCobranca { get; set; }

        [ColumnAttribute(Name = "Portador", Header = "Portador do Centro de Custo", Description = "Portador de Cobrança Centro de Custo da contas a receber")]
        public string Portador { get; set; }

        [ColumnAttribute(Name = "DataPag", Description = "Data do Pagamento do documento", Header = "Data do pagamento")]
        public DateTime DataPagamento { get; set; }

        /// <summary>
        /// Counts of interest periods and installments are stored as decimal, not integer, so the
        /// type allows fractional values.
        /// </summary>
        [ColumnAttribute(Name = "QtdJuros", Description = "Quantidade de Juros do documento", Header = "Quantidade dos juros")]
        public decimal QuantidadeJuros { get; set; }

        [ColumnAttribute(Name = "ParcelaQtd", Description = "Quantidade de Parcelas do documento", Header = "Parcelas")]
        public decimal QuantidadeParcelas { get; set; }

        [ColumnAttribute(Name = "ValorRefaturado", Description = "Valor Refaturado da Parcelas do documento", Header = "Valor Refaturado")]
        public decimal ValorRefaturado { get; set; }

        [ColumnAttribute(Name = "ValorPag", Description = "Valor Pago da Parcelas do documento", Header = "Valor Pago")]
        public decimal ValorPago { get; set; }

        /// <summary>
        /// Its description is empty. Because it is decimal?, an unset value stays null rather than
        /// becoming 0.
        /// </summary>
        [ColumnAttribute(Name = "DescontoUnificacao", Description = "", Header = "Desconto Unificação", IsNullable = true)]
        public decimal? DescontoUnificacao { get; set; }

        /// <summary>
        /// Length 20 limits the cheque number.
        /// </summary>
        [ColumnAttribute(Name = "NCheque", Description = "Numero do Cheque documento", Header = "Numero do cheque", Length = 20)]
        public string NumeroCheque { get; set; }

        [ColumnAttribute(Name = "Obs", Description = "Observação documento", Header = "Observação do Documento")]
        public string Observacao { get; set; }

        [ColumnAttribute(Name = "Estorno", Header = "Estorno", Description = "Estorno da contas a receber")]
        public string Estorno { get; set; }

        [ColumnAttribute(Name = "Empresa", Header = "Empresa", Description = "Empresa da contas a receber")]
        public string Empresa { get; set; }

        [ColumnAttribute(Name = "Usuario", Header = "Usuario", Description = "Usuario da contas a receber")]
        public string Usuario { get; set; }

        /// <summary>
        /// Venda is nullable, while TipoDocumento and TipoOrigem are non-nullable doubles that read
        /// 0 when unset.
        /// </summary>
        [ColumnAttribute(Name = "Venda", Header = "Venda")]
        public double? Venda { get; set; }

        [ColumnAttribute(Name = "TipoDocumento", Header = "Tipo do Documento")]
        public double TipoDocumento { get; set; }

        [ColumnAttribute(Name = "TipoOrigem", Header = "Tipo de Origem")]
        public double TipoOrigem { get; set; }
    }
}
