/*
 * Maps a cube record to TbCad_Cubo with a generated key, a required name and a required
 * description. Nome alone is the display text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.BI
{
    [Table(
        Name = "TbCad_Cubo",
        Description = "Tabela de Cubos"
    )]
    public class CuboVO : PelnoDexEntity
    {
        #region Propriedades
        [IncrementalKey()]
        [Column(
            Name = "cCubo",
            Header = "Código"
        )]
        public double? Id { get; set; }

        [Column(
            Name = "Nome",
            Header = "Nome",
            IsNullable = false
        )]
        public String Nome { get; set; }

        [Column(
            Name = "Descricao",
            Header = "Descrição",
            IsNullable = false
        )]
        public String Descricao { get; set; }
        #endregion

        #region Metodos
        /// <summary>
        /// This returns Nome with no fallback, so a cube whose Nome is unset has null display text.
        /// </summary>
        public override String DefaultText => Nome;
        #endregion
    }
}
