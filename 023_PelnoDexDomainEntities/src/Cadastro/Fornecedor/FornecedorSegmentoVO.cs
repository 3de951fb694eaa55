/*
 * Describes a supplier segment: an auto-numbered code and a required description of up to 60
 * characters. It is shown by its description and listed through an expression pair of code and
 * description.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Fornecedor
{
    [Table(Name = "TbCad_FornecedorSegmento", Description = "Tabela de Cadastro de Segmentos de Fornecedor")]
    public class FornecedorSegmentoVO : PelnoDexEntity
    {
        [IncrementalKey, Column(Name = "cFornecedorSegmento", Header = "Código", Description = "Código do Segmento do Fornecedor")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Segmento do Fornecedor", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        /// <summary>
        /// There is no fallback, so a segment without a description has a null display text.
        /// </summary>
        public override string DefaultText => Descricao;

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Copying this into a local makes each lambda read through a captured variable.
                // Every call builds a new list, with the Id expression first and then Descricao.
                var entity = this;
                return new Expression<Func<object>>[]
                {
                    () => entity.Id,
                    () => entity.Descricao,
                }.ToList();
            }
        }
    }
}
