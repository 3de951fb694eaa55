/*
 * Describes a supplier type with the same shape as the segment record: an auto-numbered code, a
 * required description of up to 60 characters, and display by that description.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Fornecedor
{
    [Table(Name = "TbCad_FornecedorTipo", Description = "Tabela de Cadastro de Tipos de Fornecedor")]
    public class FornecedorTipoVO : PelnoDexEntity
    {
        [IncrementalKey, Column(Name = "cFornecedorTipo", Header = "Código", Description = "Código do Tipo do Fornecedor")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Tipo do Fornecedor", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        /// <summary>
        /// Returns Descricao as it is, with no base fallback, so a null description gives a null
        /// text.
        /// </summary>
        public override string DefaultText => Descricao;

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The getter captures the instance in a local and returns a fresh two-item list,
                // code then description, on each call.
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
