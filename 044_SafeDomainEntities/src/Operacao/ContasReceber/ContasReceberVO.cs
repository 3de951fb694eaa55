using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using Safe.Domain.Entities.Cadastro.Cliente;
using System;

namespace Safe.Domain.Entities.Operacao.ContasReceber
{
    /// <summary>
    /// Persisted as table ContasReceber. It is the main open-receivable record, tied to a client
    /// and optionally to a sale.
    /// </summary>
    [Table(Name = "ContasReceber", Description = "Tabela de contas a receber")]
    public class ContasReceberVO : SafeEntity
    {
        /// <summary>
        /// The Id is assigned by the IncrementalKey generator and stays null until the record is
        /// saved.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Cod", Description = "Código do Documento")]
        public double? Id { get; protected set; }

        /// <summary>
        /// The same Cliente column is also mapped as the scalar ClienteId. Code should keep the two
        /// in agreement rather than set only one.
        /// </summary>
        [BelongsTo(Name = "Cliente", ForeignKey = "Cliente", Description = "Código do Cliente", IsNullable = true, Lazy = true)]
        public ClienteSafeVO ClienteSafe { get; set; }

        /// <summary>
        /// Número do Documento
        /// </summary>
        [Column(Header = "Emissao", Name = "NumeroDocumento", Description = "Número do Documento", Length = 80)]
        public string NumeroDocumento { get; set; }

        /// <summary>
        /// Data emissão do Documento
        /// </summary>
        [Column(Header = "Emissao", Name = "Emissao", Description = "Data emissão do Documento")]
        public DateTime Emissao { get; set; }

        /// <summary>
        /// Vencimento do documento
        /// </summary>
        [Column(Header = "Vencimento", Name = "Vencimento", Length = 80, Description = "Vencimento do documento")]
        public DateTime Vencimento { get; set; }

        /// <summary>
        /// Digitação do documento
        /// </summary>
        [Column(Header = "Digitacao", Name = "Digitacao", Length = 80, Description = "Digitação do documento")]
        public string Digitacao { get; set; }

        /// <summary>
        /// Centro de Custo da contas a receber
        /// </summary>
        [Column(Header = "Centro de Custo", Name = "CentroCusto", Description = "Centro de Custo da contas a receber")]
        public double? CentroCusto { get; set; }

        /// <summary>
        /// Valor do documento
        /// </summary>
        [Column(Name = "Valor", Header = "Valor", Description = "Valor do documento")]
        public decimal Valor { get; set; }

        /// <summary>
        /// Juros do documento
        /// </summary>
        [Column(Name = "Juros", Header = "Juros", Description = "Juros do documento")]
        public decimal Juros { get; set; }

        /// <summary>
        /// Multa do documento
        /// </summary>
        [Column(Name = "Multa", Header = "Multa", Description = "Multa do documento")]
        public decimal Multa { get; set; }

        /// <summary>
        /// Desconto do documento
        /// </summary>
        [Column(Header = "Desconto", Name = "Desconto", Description = "Desconto do documento")]
        public decimal Desconto { get; set; }

        /// <summary>
        /// Data do Desconto do documento
        /// </summary>
        [Column(Header = "Valor", Name = "DataDesc", Description = "Data do Desconto do documento")]
        public DateTime DataDesconto { get; set; }

        /// <summary>
        /// Situação do documento
        /// </summary>
        [Column(Header = "Valor", Name = "Situacao", Description = "Situação do documento")]
        public string Situacao { get; set; }

        /// <summary>
        /// This is null while the document is open. It holds the settlement (baixa) record id once
        /// the document is paid.
        /// </summary>
        [Column(Name = "CodBaixa", Header = "ID da Baixa")]
        public double? BaixaId { get; set; }

        /// <summary>
        /// É marcado o documento
        /// </summary>
		[Column(Header = "Marcado", Name = "Marcado", Description = "É marcado o documento")]
        public bool Marcado { get; set; }

        /// <summary>
        /// Hora da baixa do documento
        /// </summary>
        [Column(Header = "HoraBaixa", Name = "HoraBaixa", Description = "Hora da baixa do documento")]
        public string HoraBaixa { get; set; }

        /// <summary>
        /// Tipo de Cobrança Centro de Custo da contas a receber
        /// </summary>
        [Column(Header = "TipoCobranca", Name = "TipoCobranca", Description = "Tipo de Cobrança Centro de Custo da contas a receber")]
        public string TipoCobranca { get; set; }

        /// <summary>
        /// Portador de Cobrança Centro de Custo da contas a receber
        /// </summary>
        [Column(Header = "Portador do Centro de Custo", Name = "Portador", Description = "Portador de Cobrança Centro de Custo da contas a receber")]
        public string Portador { get; set; }

        /// <summary>
        /// Data do Pagamento do documento
        /// </summary>
        [Column(Header = "Data do pagamento", Name = "DataPag", Description = "Data do Pagamento do documento")]
        public DateTime DataPagamento { get; set; }

        /// <summary>
        /// Quantidade de Juros do documento
        /// </summary>
        [Column(Header = "Quantidade dos juros", Name = "QtdJuros", Description = "Quantidade de Juros do documento")]
        public decimal QuantidadeJuros { get; set; }

        /// <summary>
        /// Quantidade de Parcelas do documento
        /// </summary>
        [Column(Header = "Parcelas", Name = "ParcelaQtd", Description = "Quantidade de Parcelas do documento")]
        public decimal QuantidadeParcelas { get; set; }

        /// <summary>
        /// Valor Refaturado da Parcelas do documento
        /// </summary>
        [Column(Header = "Valor Refaturado", Name = "ValorRefaturado", Description = "Valor Refaturado da Parcelas do documento")]
        public decimal ValorRefaturado { get; set; }

        /// <summary>
        /// Valor Pago da Parcelas do documento
        /// </summary>
        [Column(Header = "Valor Pago", Name = "ValorPag", Description = "Valor Pago da Parcelas do documento")]
        public decimal ValorPago { get; set; }

        /// <summary>
        /// This is the only money column here marked nullable. Treat null as "no unification
        /// discount", not as zero, when summing.
        /// </summary>
        [Column(Header = "Desconto Unificação", Name = "DescontoUnificacao", IsNullable = true, Description = "")]
        public decimal? DescontoUnificacao { get; set; }

        /// <summary>
        /// Numero do Cheque documento
        /// </summary>
        [Column(Header = "Numero do cheque", Name = "NCheque", Length = 20, Description = "Numero do Cheque documento")]
        public string NumeroCheque { get; set; }

        /// <summary>
        /// Observação documento
        /// </summary>
        [Column(Header = "Observação do Documento", Name = "Obs", Description = "Observação documento")]
        public string Observacao { get; set; }

        /// <summary>
        /// Estorno da contas a receber
        /// </summary>
        [Column(Name = "Estorno", Header = "Estorno", Description = "Estorno da contas a receber")]
        public string Estorno { get; set; }

        /// <summary>
        /// Empresa da contas a receber
        /// </summary>
        [Column(Name = "Empresa", Description = "Empresa da contas a receber", Header = "Empresa")]
        public int Empresa { get; set; }

        /// <summary>
        /// Usuario da contas a receber
        /// </summary>
        [Column(Name = "Usuario", Description = "Usuario da contas a receber", Header = "Usuario")]
        public string Usuario { get; set; }

        /// <summary>
        /// This is a non-nullable double, even though the ClienteSafe link above allows null. A
        /// missing client therefore reads as 0 here.
        /// </summary>
        [Column(Name = "Cliente", Header = "Código do Cliente")]
        public double ClienteId { get; set; }


        /// <summary>
        /// The sale is stored as a raw id, not as a navigation property, so no sale is loaded with
        /// this record.
        /// </summary>
        [Column(Name = "Venda",
            Header = "Venda")]
        public double? Venda { get; set; }

        /// <summary>
        /// Stored as a double here, while CRRevertidasVO stores TipoDocumento as a string.
        /// Converting between them needs an explicit cast.
        /// </summary>
        [Column(Name = "TipoDocumento", Header = "Tipo do Documento")]
        public double TipoDocumento { get; set; }

        [Column(Name = "TipoOrigem", Header = "Tipo de Origem")]
        public double TipoOrigem { get; set; }
    }
}
