/*
 * Reads the VwOpr_SintegraRegistro50Propria view, defined by the named SQL resource. For each
 * NotaFiscalPropriaVO invoice and ICMS rate it gives the net total, the ICMS base, the ICMS value
 * and other expenses.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;

namespace PelnoDex.Domain.Entities.Operacao.EFD
{
    [Table(Name = "VwOpr_SintegraRegistro50Propria", Description = "Tabela de Registro Sintegra Registro 50 Propria", IsView = true, Resource = "View.VwOpr_SintegraRegistro50Propria.sql")]
    public class SintegraRegistro50PropriaVW : PelnoDexEntity
    {
        /// <summary>
        /// The invoice reference and IcmsPercentual together form the composite key. A row is
        /// therefore identified by invoice plus rate, and one invoice can appear once per distinct
        /// rate. The link is made on the Numero column.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name   = "Numero",
                  ForeignKey = "Numero",
                  Description = "Nota Fiscal de Entrada")]
        public NotaFiscalPropriaVO NotaFiscalPropria { get; set; }

        [CompositeKeyPart]
        [Column(Name = "IcmsPercentual", Header = "IcmsPercentual")]
        public decimal IcmsPercentual { get; set; }

        [Column(Name = "ValorTotalLiquido", Header = "ValorTotalLiquido")]
        public decimal ValorTotalLiquido { get; set; }

        [Column(Name = "BaseCalculoIcms", Header = "BaseCalculoIcms")]
        public decimal BaseCalculoIcms { get; set; }

        [Column(Name = "IcmsValor", Header = "IcmsValor")]
        public decimal IcmsValor { get; set; }

        [Column(Name = "OutrasDespesas", Header = "OutrasDespesas", IsNullable = true)]
        public decimal OutrasDespesas { get; set; }
    }
}
