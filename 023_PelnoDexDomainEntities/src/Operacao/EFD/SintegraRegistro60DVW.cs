/*
 * Reads the VwOpr_SintegraRegistro60D view, defined by the named SQL resource. Each row is
 * identified by company, movement date, serial number and EAN. It gives the quantity, ICMS rate,
 * net value, ICMS base and ICMS value for that combination.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;

namespace PelnoDex.Domain.Entities.Operacao.EFD
{
    [Table(Name = "VwOpr_SintegraRegistro60D", Description = "Tabela de Registro Sintegra Registro 60D", IsView = true, Resource = "View.VwOpr_SintegraRegistro60D.sql")]
    public class SintegraRegistro60DVW : PelnoDexEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name   = "cEmpresa",
                  ForeignKey = "cEmpresa",
                  Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Part of a four-column composite key with Empresa, NumeroSerie and Ean. IsOnlyDatePart is
        /// false, so the time of day is kept, and two movements on the same date at different times
        /// are distinct keys.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name        = "DataMovimento",
               Header      = "Data do Movimento",
               IsNullable  = false,
               IsOnlyDatePart = false
        )]
        public DateTime DataMovimento { get; set; }

        /// <summary>
        /// Key part declared with length 20, not nullable.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name        = "NumeroSerie",
               Header      = "Número de Fabricação",
               IsNullable  = false,
               Length      = 20
        )]
        public string NumeroSerie { get; set; }

        /// <summary>
        /// A key part that, unlike NumeroSerie, declares no length.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name        = "Ean",
               Header      = "Ean",
               IsNullable  = false
        )]
        public string Ean { get; set; }

        [Column(Name = "Quantidade", Header = "Quantidade")]
        public decimal Quantidade { get; set; }

        [Column(Name = "IcmsPercentual", Header = "IcmsPercentual")]
        public decimal IcmsPercentual { get; set; }

        [Column(Name = "ValorTotalLiquido", Header = "ValorTotalLiquido")]
        public decimal ValorTotalLiquido { get; set; }

        [Column(Name = "BaseCalculoIcms", Header = "BaseCalculoIcms")]
        public decimal BaseCalculoIcms { get; set; }

        [Column(Name = "IcmsValor", Header = "IcmsValor")]
        public decimal IcmsValor { get; set; }
    }
}
