/*
 * Maps the CadECF table, which identifies a fiscal printer. It holds a description, serial number,
 * type, brand and model, an optional letter for additional fiscal memory, and the installed
 * basic-software version with its install date and time. Description, serial number, type, brand
 * and model are required.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.ECF
{
    [Table(Name = "CadECF", Description = "Tabela de segmento de Regiões")]
    public class EcfIdentificacaoVO : SafeEntity
    {
        [IncrementalKey]
        [Column(Name = "Codigo")]
        public double? Id
        {
            get;
            protected set;
        }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 50)]
        public string Descricao { get; set; }

        [Column(Name = "NumeroSerie", Header = "Número Série", IsNullable = false, Length = 20)]
        public string NumeroSerie { get; set; }

        /// <summary>
        /// Single-letter indicator, nullable and limited to one character.
        /// </summary>
        [Column(Name = "MF", Header = "MF adicional", Description = "Letra indicativa de MF adicional", IsNullable = true, Length = 1)]
        public string MfAdicional { get; set; }

        [Column(Name = "Tipo", Header = "Tipo de ECF", IsNullable = false, Length = 7)]
        public string Tipo { get; set; }

        [Column(Name = "Marca", Header = "Marca do ECF", IsNullable = false, Length = 20)]
        public string Marca { get; set; }

        [Column(Name = "Modelo", Header = "Modelo", IsNullable = false, Length = 20)]
        public string Modelo { get; set; }

        [Column(Name = "VersaoSB", Header = "Versão do SB", IsNullable = true, Description = "Versão atual do Software Básico do ECF gravada na MF", Length = 10)]
        public string VersaoSB { get; set; }

        /// <summary>
        /// DataSB keeps only the date part, as IsOnlyDatePart states, while the install time is
        /// stored separately as text in HoraSB, up to 10 characters. DataSB is a non-nullable
        /// DateTime, so a new instance holds DateTime.MinValue.
        /// </summary>
        [Column(Name = "DataSB", Header = "Data de instalação do SB", IsNullable = true, IsOnlyDatePart =true)]
        public System.DateTime DataSB { get; set; }

        [Column(Name = "HoraSB", Header = "Data de instalação do SB", Length = 10, IsNullable = true)]
        public string HoraSB { get; set; }

    }
}
