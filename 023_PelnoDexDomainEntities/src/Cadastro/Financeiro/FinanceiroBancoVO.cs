/*
 * Maps a bank registration record to its table and supplies the text shown for it. DefaultText
 * returns the description directly. DefaultTextExpressions lists Id then Descricao as expression
 * trees for callers that build that text from columns.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
    [Table(Name = "TbCad_FinanceiroBanco", Description = "Tabela de Cadastro de Bancos")]
    public class FinanceiroBancoVO : PelnoDexEntity
    {
        /// <summary>
        /// Id da entidade FinanceiroBanco.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cBanco", Header = "Código", Description = "Código do Financeiro Banco")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Required, up to 200 characters. DefaultText returns this unchanged, so an unset value
        /// yields null because no base fallback is applied.
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Financeiro Banco", IsNullable = false, Length = 200)]
        public string Descricao { get; set; }

        public override string DefaultText
        {
            get
            {
                return Descricao;
            }
        }

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // NOTE: We need a dummy object
                FinanceiroBancoVO entityInstance = this;

                // The expressions are only built here, not evaluated; their order, Id then
                // Descricao, is the order handed on.
                Expression<Func<object>>[] lambdaExpressionArray = new Expression<Func<object>>[]
				{
                    () => entityInstance.Id,
                    () => entityInstance.Descricao
				};

                return ExpressionList.New(lambdaExpressionArray);
            }
        }
    }
}
