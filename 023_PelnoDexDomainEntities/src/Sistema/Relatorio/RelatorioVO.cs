using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Domain.Entities.Sistema.Relatorio
{
    /// <summary>
    /// Classe que representa a tabela de relatórios
    /// </summary>
    [Table(Name = "TbSys_Relatorio", Description = "Tabela de Relatórios")]
    public class RelatorioVO : PelnoDexEntity
    {
        /// <summary>
        /// Identificador único
        /// </summary>
        [IncrementalKey()]
        [Column(Header = "Código", Name = "cRelatorio", Description = "Código do Relatório")]
        public double? Id { get; set; }

        /// <summary>
        /// Menu
        /// </summary>
        [BelongsTo(Name = "cMenu", ForeignKey = "cMenu", Description = "Código do Menu", IsNullable = true, Lazy = true)]
        public MenuVO Menu { get; set; }

        /// <summary>
        /// Titulo do relatório
        /// </summary>
        [Column(Header = "Título", Name = "Titulo", Description = "Título do Relatório", Length = 1000)]
        public string Titulo { get; set; }

        /// <summary>
        /// Descrição do relatório
        /// </summary>
        [Column(Header = "Descrição", Name = "Descricao", Description = "Descrição do Relatório", Length = 1000, IsNullable = true)]
        public string Descricao { get; set; }

        /// <summary>
        /// Path do arquivo do relatório
        /// </summary>
        [Column(Header = "Caminho", Name = "Path", Description = "Caminho do Arquivo de Relatório", Length = 1000)]
        public string Path { get; set; }

        /// <summary>
        /// Propriedade que indica se o relatório e da elretec ou do customizado
        /// </summary>
        [Column(Header = "Personalizado?", Name = "IsPersonalizado", Default = false)]
        public bool IsPersonalizado { get; set; }

        /// <summary>
        /// Propriedade que indica se o relatório é no formato matricial
        /// </summary>
        [Column(Header = "Matricial?", Name = "IsMatricial", Default = false)]
        public bool IsMatricial { get; set; }

        /// <summary>
        /// Observação do relatório
        /// </summary>
        [Column(Header = "Observação", Name = "Observacao", Length = 2000, IsNullable = true)]
        public string Observacao { get; set; }

        /// <summary>
        /// Retorna o valor único da entidade
        /// </summary>
        #region Small Text
        public override string DefaultText
        {
            // Falls back to the base text when Titulo is null, so a report with no title still
            // shows something.
            get
            {
                // Titulo is mapped without IsNullable, unlike Descricao and Observacao, yet the
                // getter still guards against null in memory.
                return this.Titulo ?? base.DefaultText;
            }
        }

        /// <summary>
        /// Expressions naming the members that make up the entity's short text: first the Id, then
        /// the Titulo.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The lambdas capture this local rather than the property access, so each
                // expression reads the same instance.
                var entityInstance = this;
                // The cast relies on ExpressionList.New returning a type that implements
                // ICollection; if it does not, the property throws InvalidCastException.
                return (ICollection<Expression<Func<object>>>)ExpressionList.New(
                    () => entityInstance.Id,
                    () => entityInstance.Titulo);
            }
        }
        #endregion
    }
}
