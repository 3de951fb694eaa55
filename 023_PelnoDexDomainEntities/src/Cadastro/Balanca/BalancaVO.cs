/*
 * Maps a scale to TbCad_Balanca with a generated key, a required name and an optional-looking link
 * to a DepartamentoVO through cDepartamento. The name is the display text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Balanca
{
    [Table(
        Name = "TbCad_Balanca",
        Description = "Tabela de Balanças"
    )]
    public class BalancaVO : PelnoDexEntity
    {
        #region Propriedades

        [IncrementalKey()]
        [Column(
            Name = "cBalanca",
            Header = "Código"
        )]
        public double? Id { get; set; }

        [Column(
            Name = "Nome",
            Header = "Nome",
            IsNullable = false
        )]
        public String Nome { get; set; }

        /// <summary>
        /// No IsNullable is set on this link, whereas Nome declares IsNullable = false.
        /// </summary>
        [BelongsTo(
            Name = "cDepartamento",
            ForeignKey = "cDepartamento"
        )]
        public DepartamentoVO Departamento { get; set; }

        #endregion

        #region Metodos

        /// <summary>
        /// With no fallback, a null Nome gives null display text.
        /// </summary>
        public override String DefaultText => Nome;

        #endregion
    }
}
