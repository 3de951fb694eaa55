using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Sistema.Etiqueta
{
    /// <summary>
    /// Classe que representa a tabela de etiquetas
    /// </summary>
    [Table(Name = "TbCad_Etiqueta", Description = "Tabela de Etiquetas")]
    public class EtiquetaVO : PelnoDexEntity
    {
        /// <summary>
        /// Identificador único
        /// </summary>
        [IncrementalKey()]
        [Column(Header = "Código", Name = "cEtiqueta", Description = "Código do Etiqueta")]
        public double? Id { get; set; }

        /// <summary>
        /// Titulo da etiqueta
        /// </summary>
        [Column(Header = "Título", Name = "Titulo", Description = "Título do Relatório", Length = 1000)]
        public string Titulo { get; set; }

        /// <summary>
        /// Descrição da etiqueta
        /// </summary>
        [Column(Header = "Descrição", Name = "Descricao", Description = "Descrição do Relatório", Length = 1000, IsNullable = true)]
        public string Descricao { get; set; }

        /// <summary>
        /// Path do arquivo da etiqueta
        /// </summary>
        [Column(Header = "Caminho", Name = "Path", Description = "Caminho do Arquivo de Relatório", Length = 1000)]
        public string Path { get; set; }

        /// <summary>
        /// Retorna o valor único da entidade
        /// </summary>
        #region Small Text
        public override string DefaultText
        {
            // Returns Titulo as is, with no fallback to the base text, unlike RelatorioVO.
            get
            {
                return this.Titulo;
            }
        }
        /// <summary>
        /// Members that form the label's short text, listed in this order: Id, then Titulo.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The lambdas capture this local so each expression names a member of this
                // instance.
                var entity = this;
                // A plain List is built here, so no cast is needed.
                return new List<Expression<Func<object>>>
                {
                    () => entity.Id,
                    () => entity.Titulo
                };
            }
        }
        #endregion
    }
}
