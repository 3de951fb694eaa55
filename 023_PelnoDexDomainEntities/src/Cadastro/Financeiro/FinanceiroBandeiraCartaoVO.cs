/*
 * Maps a card-brand registration record to its table, including its TEF key, change date and
 * inactive flag. Display text is the description when set, otherwise the base entity's text, plus
 * Id and Descricao as expression trees.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
    [Table(Name = "TbCad_FinanceiroBandeiraCartao", Description = "Tabela de Cadastro de Bandeiras de Cartão de Crédito")]
    public class FinanceiroBandeiraCartaoVO : PelnoDexEntity
    {
        /// <summary>
        /// Unlike the bank key, the setter here is public, so any caller can assign the incremental
        /// key.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cBandeiraCartao", Header = "Código", Description = "Código da Bandeira do Cartão")]
        public double? Id { get; set; }

        [Index]
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Bandeira do Cartao", IsNullable = false, Length = 40)]
        public string Descricao { get; set; }

        [Column(Name = "ChaveTEF", Header = "ChaveTEF", Description = "Chave TEF", IsNullable = true, Length = 40)]
        public string ChaveTEF { get; set; }

        [Column(Name = "DataAlteracao", Header = "Data Alteração", Description = "Data da Alteração do Cadastro", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime? DataAlteracao { get; set; }

        [Column(Name = "Inativo", Header = "Inativo", Default = false)]
        public bool Inativo { get; set; }

        public override string DefaultText
        {
            get
            {
                // Example: a Descricao of "Debito" gives "Debito". A null Descricao falls through
                // to base.DefaultText.
                return Descricao ?? base.DefaultText;
            }
        }

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // NOTE: We need a dummy object
                FinanceiroBandeiraCartaoVO entityInstance = this;

                // Only Id and Descricao take part; ChaveTEF, DataAlteracao and Inativo are left
                // out of the display text.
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
