/*
 * Maps a department to TbCad_Departamento with a generated key and a name. The name is the display
 * text, with no fallback when it is null.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Balanca
{
    [Table(
        Name = "TbCad_Departamento",
        Description = "Tabela de Departamentos"
    )]
    public class DepartamentoVO : PelnoDexEntity
    {
        #region Propriedades

        [IncrementalKey()]
        [Column(
            Name = "cDepartamento",
            Header = "Código"
        )]
        public double? Id { get; set; }

        [Column(
            Name = "Nome",
            Header = "Nome"
        )]
        public String Nome { get; set; }

        #endregion

        #region Metodos

        /// <summary>
        /// A department whose Nome is unset has null display text.
        /// </summary>
        public override String DefaultText => Nome;

        #endregion
    }
}
