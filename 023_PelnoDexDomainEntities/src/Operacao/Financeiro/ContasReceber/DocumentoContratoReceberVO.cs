/*
 * Describes a receivable contract document as a persisted row. It holds company and client
 * references, instalment count and amounts, and emission, due and settlement moments, each split
 * into a DateTime date plus a TimeSpan time. The class holds no logic, so every rule about how
 * these values relate must be kept by whoever fills them. Named indexes on DataVencimento,
 * DataEmissao and Referencia back lookups by those columns.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Upload;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber
{
    [Table(Name = "TbFin_DocumentoContratoReceber", Description = "Tabela de Documentos Financeiros")]
	[NamedIndex(Name = "IDX_DataVencimento_CUSTOM_INDEX", Fields = "DataVencimento")]
	[NamedIndex(Name = "IDX_DataEmissao_CUSTOM_INDEX", Fields = "DataEmissao")]
	[NamedIndex(Name = "IDX_Referencia_CUSTOM_INDEX", Fields = "Referencia")]
    public class DocumentoContratoReceberVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// Key generated by increment. The protected setter keeps code outside the class hierarchy
        /// from assigning it, and being a nullable double it is null until a value is supplied.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cDocumentoContratoReceber", Header = "Código", Description = "Código do Documento")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Marked as a composite key part alongside the incremental Id, so the company reference
        /// takes part in the row's identity.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Description = "Código da Cliente")]
        public ClienteVW Cliente { get; set; }

        [Column(Name = "QuantidadeParcelas", Header = "Parcelas", Description = "Quantidade de Parcelas do Documento")]
        public int QuantidadeParcelas { get; set; }

        [Column(Name = "ValorTotal", Header = "Total", Description = "Valor Total do Documento")]
        public decimal ValorTotal { get; set; }

        /// <summary>
        /// Nothing here ties ValorPorParcela to ValorTotal and QuantidadeParcelas. With 300.00 over
        /// 3 parcels the caller must set 100.00 itself, and a QuantidadeParcelas of 0 is not
        /// rejected.
        /// </summary>
        [Column(Name = "ValorPorParcela", Header = "Valor Parcela", Description = "Valor por Parcela do Documento")]
        public decimal ValorPorParcela { get; set; }

        [Column(Name = "DataEmissao", Header = "Data Emissão", Description = "Data de Emissão do Documento")]
        public DateTime DataEmissao { get; set; }

        [Column(Name = "HoraEmissao", Header = "Hora Emissão", Description = "Hora de Emissão do Documento")]
        public TimeSpan HoraEmissao { get; set; }

        [Column(Name = "DataVencimento", Header = "Data Vencimento", Description = "Data de Vencimento do Documento")]
        public DateTime DataVencimento { get; set; }

        [Column(Name = "HoraVencimento", Header = "Hora Vencimento", Description = "Hora de Vencimento do Documento")]
        public TimeSpan HoraVencimento { get; set; }

        /// <summary>
        /// Settlement date and time are nullable and independent, so a row can carry neither, or
        /// one without the other. The emission and due pairs are non-nullable.
        /// </summary>
        [Column(Name = "DataLiquidacao", Header = "Data Liquidação", Description = "Data de Liquidação do Documento", IsNullable = true)]
        public DateTime? DataLiquidacao { get; set; }

        [Column(Name = "HoraLiquidacao", Header = "Hora Liquidação", Description = "Hora de Liquidação do Documento", IsNullable = true)]
        public TimeSpan? HoraLiquidacao { get; set; }

        [BelongsTo(Name = "cDocumentoSituacao", ForeignKey = "cDocumentoSituacao", Description = "Situação do Documento")]
        public DocumentoSituacaoVO Situacao { get; set; }

        /// <summary>
        /// Nullable, so a document may be stored with no linked receipt operation.
        /// </summary>
        [BelongsTo(Name = "cOperacaoRecebimento", ForeignKey = "cOperacaoRecebimento", Description = "Código da Forma de Pagamento", IsNullable = true)]
        public OperacaoRecebimentoVO OperacaoRecebimento { get; set; }

        [Column(Name = "Referencia", Header = "Referência", Description = "Referência", IsNullable = true)]
        public string Referencia { get; set; }

        [Column(Name = "Observacao", Header = "Observação", Description = "Observação", Length = 5000, IsNullable = true)]
        public string Observacao { get; set; }

		/// <summary>
		/// Overrides the base Persisted flag to map it as a non-nullable column defaulting to
		/// false.
		/// </summary>
		[Column(Name = "Persisted", Header = "Persisted", Description = "Persisted", IsNullable = false, Default = false)]
		public override bool Persisted { get; set; }
    }
}
