/*
 * Maps one import declaration (DI, DSI, DIRE and similar) attached to an item of an own-issued
 * invoice onto the TbOpr_NotaFiscalPropriaDeclaracaoImportacao table through the data framework's
 * attributes. Each record belongs to one NotaFiscalPropriaItemVO, and that reference is part of
 * its composite key together with the generated Id. The other properties hold customs clearance
 * data: registration and clearance dates, place and state of clearance, the transport route and
 * AFRMM amount, the intermediation form, and the acquirer's CNPJ and state.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.NotaFiscal;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria
{
    [Table(Name = "TbOpr_NotaFiscalPropriaDeclaracaoImportacao", Description="Tabela de Notas Fiscais de Proprias - DI")]
    public class NotaFiscalPropriaDeclaracaoImportacaoVO : PelnoDexEntity
    {
        /// <summary>
        /// The key is generated incrementally and is a nullable double, so it holds null until a
        /// value is assigned.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cNotaFiscalPropriaDeclaracaoImportacao", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        /// The owning item is a composite key part, so a declaration row is identified by its item
        /// together with Id and not by Id alone.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cNotaFiscalPropriaItem", ForeignKey = "cNotaFiscalPropriaItem", Description = "Item de Nota Fiscal Pópria")]
        public NotaFiscalPropriaItemVO NotaFiscalPropriaItem { get; set; }

        [Column(Name = "NumeroDocumento", Header = "Número Documento", Description = "Número do Documento de Importação (DI, DSI, DIRE, ...)", Length = 15)]
        public string NumeroDocumento { get; set; }

        [Column(Name = "DataRegistro", Header = "Data Registro", Description = "Data de registro da DI/DSI/DA", IsNullable = true)]
        public DateTime DataRegistro { get; set; }

        [Column(Name = "LocalDesembaraco", Header = "Local Desembaraço", Description = "Local do desembaraço aduaneiro", Length = 60, IsNullable = true)]
        public string LocalDesembaraco { get; set; }

        /// <summary>
        /// The length of 2 holds a two-letter state abbreviation, the same width as UfAdquirente
        /// below.
        /// </summary>
        [Column(Name = "UfDesembaraco", Header = "UF Desembaraço", Description = "UF onde ocorreu o desembaraço aduaneiro", Length = 2, IsNullable = true)]
        public string UfDesembaraco { get; set; }
        
        [Column(Name = "DataDesembaraco", Header = "Data Desembaraço", Description = "Data do desembaraço aduaneiro", IsNullable = true)]
        public DateTime DataDesembaraco { get; set; }

        /// <summary>
        /// Stored through the TipoViaTransporteDI enum, so only that enum's values map to the
        /// column.
        /// </summary>
        [Column(Name = "TipoViaTransporte", Header = "Tipo Via Transporte", Description = "Via de transporte internacional informada na DI")]
        public TipoViaTransporteDI TipoViaTransporte { get; set; }

        [Column(Name = "ValorAfrmn", Header = "Valor AFRMM", Description = "Valor Adicional ao frete para renovação de marinha mercante", IsNullable = true)]
        public decimal ValorAfrmn { get; set; }

        [Column(Name = "FormaImportacao", Header = "Forma Importação", Description = "Forma de Importação quanto a intermediação")]
        public TipoIntermedioDI FormaImportacao { get; set; }

        /// <summary>
        /// The length of 14 holds a CNPJ written as its 14 digits without punctuation.
        /// </summary>
        [Column(Name = "CnpjAdquirente", Header = "CNPJ Adquirente", Description = "CNPJ do adquirente ou do encomendante", Length = 14, IsNullable = true)]
        public string CnpjAdquirente { get; set; }

        [Column(Name = "UfAdquirente", Header = "UF Adquirente", Description = "Sigla da UF do adquirente ou do encomendante", Length = 2, IsNullable = true)]
        public string UfAdquirente { get; set; }

        [Column(Name = "CodigoExportador", Header = "Código Exportador", Description = "Código do exportador (usado nos sistemas internos de informação do emitente da NF-e)", Length = 60)]
        public string CodigoExportador { get; set; }
    }
}
