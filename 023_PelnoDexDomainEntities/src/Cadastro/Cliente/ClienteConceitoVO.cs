/*
 * Maps a client concept (conceito) to TbCad_ClienteConceito, with a protected-set key and a
 * required description of up to 60 characters that doubles as display text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Cliente
{
    [Table(Name = "TbCad_ClienteConceito", Description = "Tabela de Conceitos de Cliente")]
    public class ClienteConceitoVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cClienteConceito", Header = "Código", Description = "Código do Conceito do Cliente")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Conceito do Cliente", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        /// <summary>
        /// Returns Descricao with no fallback, so the display text is null until a description is
        /// set.
        /// </summary>
        public override string DefaultText => Descricao;

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                var entity = this;
                // Builds a plain List with ToList rather than ExpressionList.New, creating a new
                // list on every get. The captured local makes both lambdas read from this
                // instance.
                return new Expression<Func<object>>[] { () => entity.Id, () => entity.Descricao }.ToList();
            }
        }

    }
}
