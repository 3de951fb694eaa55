/*
 * Maps the CEST table, keyed by a string code, with a description of up to 2000 characters and a
 * nullable NCMs text column. It also supplies the display text and the expressions naming the
 * fields that make it up.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table(Name = "TbCad_EFD_CEST", Description = "Tabela de Cadastro de CEST")]
    public class EfdCestVO : PelnoDexEntity
    {
        [IncrementalKey, Column(Name = "cCest", Header = "Código")]
        public string Id { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", Length = 2000)]
        public string Descricao { get; set; }

        [Column(Name = "NCMs", Header = "NCMs", IsNullable = true)]
        public string NCMs { get; set; }

        public override string DefaultText
        {
            get
            {
                // Falls back in order from description to code to base text. An empty description
                // is not null, so it is returned as-is.
                return Descricao ?? Id ?? (base.DefaultText);
            }
        }

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                var entityInstance = this; //can't use "this" in an expression
                // Only the code and description are listed; NCMs is not part of the default text.
                return ExpressionList.New<object>(
                    () => entityInstance.Id,
                    () => entityInstance.Descricao
            );
            }
        }
    }
}
