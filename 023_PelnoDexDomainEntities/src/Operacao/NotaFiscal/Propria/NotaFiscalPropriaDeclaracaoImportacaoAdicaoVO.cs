/*
 * Maps one addition of an import declaration tied to an own-issued invoice, recording the addition
 * and item sequence numbers, the foreign manufacturer code, the discount and the drawback number.
 * Rows hang off their declaration through a key that pairs an incremental Id with the parent
 * declaration reference.
 */
using PelnoDex.Domain.Contracts;

using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria {
    [Table(Name = "TbOpr_NotaFiscalPropriaDeclaracaoImportacaoAdicao", Description = "Tabela de Notas Fiscais de Proprias - DI - Adição")]
    public class NotaFiscalPropriaDeclaracaoImportacaoAdicaoVO : PelnoDexEntity {

        #region [ Propriedades ]

        [IncrementalKey]
        [Column(Name = "cNotaFiscalPropriaDeclaracaoImportacaoAdicao", Header="Código")]
        public double? Id { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cNotaFiscalPropriaDeclaracaoImportacao", ForeignKey = "cNotaFiscalPropriaDeclaracaoImportacao", Description = "Adição DI de Nota Fiscal Pópria")]
        public NotaFiscalPropriaDeclaracaoImportacaoVO NotaFiscalPropriaDeclaracaoImportacao { get; set; }

        /// <summary>
        /// Both numbers are plain ints, so a new instance holds 0 until they are set; nothing in
        /// this class checks their range or uniqueness within the declaration.
        /// </summary>
        [Column(Name = "NumeroAdicao", Header = "Número Adição", Description = "Número da Adição")]                                      
        public int NumeroAdicao { get; set; }

        [Column(Name = "NumeroSequencia", Header = "Número Sequencial", Description = "Número sequencial do item dentro da Adição")]                                                
        public int NumeroSequencia { get; set; }

        [Column(Name = "CodigoFabricante", Header = "Código Fabricante", Description = "Código do fabricante estrangeiro (usado nos sistemas internos de informação do emitente da NF-e)", Length = 60)]   
        public string CodigoFabricante { get; set; }

        /// <summary>
        /// The property is a non-nullable decimal, so an instance whose discount was never set
        /// carries 0.
        /// </summary>
        [Column(Name = "ValorDescontoAdicao", Header = "Valor Desconto Adição", Description = "Valor do desconto do item da DI – adição", IsNullable = true)]                            
        public decimal ValorDescontoAdicao { get; set; }

        [Column(Name = "NumeroDrawback", Header = "Número Drawback", Description = "Número do ato concessório de Drawback", Length=20, IsNullable = true)]         
        public string NumeroDrawback { get; set; }

        #endregion
    }
}
