/*
 * Maps one row of a log table to a class that extends PelnoDexEntity, binding each property to a
 * column through Column attributes that set name, header, nullability, length and default.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Relatorio.Entities
{
    [Table(Name = "TbOpr_RelatorioImpressaoLog", Description = "Tabela de Log de Impressão de Relatórios")]
    public class RelatorioImpressaoVO : PelnoDexEntity
    {
        /// <summary>
        /// Id is the incremental key and, like the other code columns here, is a nullable double.
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "cRelatorioImpressaoLog", Header = "Código")]
        public double? Id { get; set; }

        [Column(Name = "cEmpresa", Header = "Empresa")]
        public double? Empresa { get; set; }

        [Column(Name = "cRelatorio", Header = "Relatorio")]
        public double? Relatorio { get; set; }

        [Column(Name = "cUsuario", Header = "Usuario")]
        public double? Usuario { get; set; }

        /// <summary>
        /// DataHora is a non-nullable DateTime, so an unset value stays DateTime.MinValue instead
        /// of null, unlike DataImpresso.
        /// </summary>
        [Column(Name = "DataHora", Header = "Data/Hora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [Column(Name = "ReportQueryStringKey", IsNullable = true)]
        public string ReportQueryStringKey { get; set; }

        /// <summary>
        /// The default of true is declared only on the attribute, so a newly constructed object
        /// still holds false until it is set.
        /// </summary>
        [Column(Name = "IsImpresso", Default = true)]
        public bool IsImpresso { get; set; }

        [Column(Name = "DataImpresso", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataImpresso { get; set; }

        [Column(Name = "NomeArquivo", IsNullable = true)]
        public string NomeArquivo { get; set; }

        [Column(Name = "Parametros", IsNullable = true, Length = 200)]
        public string Parametros { get; set; }

        [Column(Name = "Impressora", IsNullable = true, Length = 200)]
        public string Impressora { get; set; }

        /// <summary>
        /// A nullable binary column marked IsMax with no fixed Length, unlike Parametros and
        /// Impressora, which are capped at 200.
        /// </summary>
        [Column(
            Name = "Arquivo",
            Header = "Arquivo",
            Description = "Arquivo",
            IsMax = true,
            DbType = System.Data.DbType.Binary,
            IsNullable = true
            )]
        public byte[] Arquivo { get; set; }
    }
}
