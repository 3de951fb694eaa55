/*
 * Defines a product grid: a required description, the captions of its two axes and an inactive
 * flag. The column and row values themselves are separate records that point back here through
 * cGrade.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Grade
{
    /// <summary>
    /// Size/colour grid of products: the captions of its two axes and, in GradeColunaVO and
    /// GradeLinhaVO, the values of each axis.
    /// </summary>
    [Table(Name = "TbCad_Grade", Description = "Tabela de Cadastro de Grades")]
    public class GradeVO : PelnoDexEntity
    {
        [IncrementalKey, Column(Name = "cGrade", Header = "Código", Description = "Código da Grade")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Grade", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        /// <summary>
        /// Caption for the whole column axis, not a value of it; required, up to 60 characters.
        /// </summary>
        [Column(Name = "Coluna", Header = "Coluna", Description = "Nome das Colunas da Grade", IsNullable = false, Length = 60)]
        public string Coluna { get; set; }

        [Column(Name = "Linha", Header = "Linha", Description = "Nome das Linhas da Grade", IsNullable = false, Length = 60)]
        public string Linha { get; set; }

        [Column(Name = "IsInativo", Header = "Inativo", Description = "Grade Inativa?", Default = false)]
        public bool IsInativo { get; set; }

        /// <summary>
        /// Uses the base text when Descricao is null.
        /// </summary>
        public override string DefaultText => Descricao ?? base.DefaultText;
    }
}
