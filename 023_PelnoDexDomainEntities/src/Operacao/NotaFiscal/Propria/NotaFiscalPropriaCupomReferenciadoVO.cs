/*
 * Maps a fiscal coupon referenced by an own-issued invoice, identified within that invoice by its
 * COO number, with printer serial and sequence kept as indexed text.
 */
using System;

using PelnoDex.Domain.Contracts;

using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria {
    [Table(Name = "TbOpr_NotaFiscalPropriaCupomReferenciado", Description = "Tabela de Cupons Referenciados à Notas Fiscais Proprias")]
    public class NotaFiscalPropriaCupomReferenciadoVO : PelnoDexEntity {

        #region [ Propriedades ]

        [CompositeKeyPart]
        [BelongsTo(Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal de Entrada")]
        public NotaFiscalPropriaVO NotaFiscalPropria { get; set; }

        /// <summary>
        /// The key is the parent note plus this number, so one note cannot hold two references with
        /// the same COO even when their serial numbers differ.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "NumCOO", Header = "COO")]
        public Int32 NumeroCOO { get; set; }

        [Index()]
        [Column(Name = "NumeroSerieECF", Header = "Número Série", Length=20)]
        public string NumeroSerie { get; set; }

        [Index()]
        [Column(Name = "Sequencia", Header = "Sequência", Length = 10)]
        public string Sequencial { get; set; }

        #endregion
    }
}
