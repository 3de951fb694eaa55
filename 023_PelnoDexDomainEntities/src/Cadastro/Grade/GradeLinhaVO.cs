/*
 * Stores one row value of a grid: the required grid it belongs to, its description, and who added
 * it and when. It also holds the inactive flag with the user and time of the change to inactive.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Cadastro.Grade
{
    /// <summary>
    /// One value of the linha axis of a grid. A value in use is not deleted but marked inactive,
    /// with the user and time of that change.
    /// </summary>
    [Table(Name = "TbCad_GradeLinha", Description = "Tabela de Cadastro de Linhas da Grade")]
    public class GradeLinhaVO : PelnoDexEntity
    {
        [IncrementalKey, Column(Name = "cGradeLinha", Header = "Código", Description = "Código da Linha da Grade")]
        public double? Id { get; protected set; }

        [BelongsTo(Name = "cGrade", ForeignKey = "cGrade", Description = "Código da Grade", IsNullable = false)]
        public GradeVO Grade { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Linha da Grade", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Usuário que incluiu", IsNullable = true)]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// Kept with its time part, like DataInativo.
        /// </summary>
        [Column(Name = "DataHora", Header = "Data/Hora", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHora { get; set; }

        /// <summary>
        /// Indexed flag; marking a row value inactive keeps it in the table.
        /// </summary>
        [Index, Column(Name = "IsInativo", Header = "Inativo", Default = false)]
        public bool IsInativo { get; set; }

        /// <summary>
        /// Its column is cUsuarioInativo while its foreign key name is cUsuario, the same as
        /// Usuario; both links may be null.
        /// </summary>
        [BelongsTo(Name = "cUsuarioInativo", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioInativo { get; set; }

        [Column(Name = "DataInativo", Header = "Data Inativo", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataInativo { get; set; }

        /// <summary>
        /// Uses the base text when Descricao is null.
        /// </summary>
        public override string DefaultText => Descricao ?? base.DefaultText;
    }
}
