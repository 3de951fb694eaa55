/*
 * Maps a bearer to TbCad_FinanceiroPortador, holding only an incremental key and a description of
 * up to 60 characters; payment plans point to it through cFinanceiroPortador.
 */
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;



namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
    /// <summary>
    /// Entidade de mapeamento da tabela "TbCad_FinanceiroPortador"
    /// </summary>
    [Table(Name = "TbCad_FinanceiroPortador", Description = "Tabela de Cadastro de Portadores")]
    public class FinanceiroPortadorVO: PelnoDexEntity
    {

        [IncrementalKey]
        [Column(Name="cFinanceiroPortador", Header="Código")]
        public double? Id { get; protected set; }

        [Column(Name="Descricao", Header="Descrição", Length=60)]
        public string Descricao { get; set; }

        #region Default

        /// <summary>
        /// Returns Descricao with no fallback to the base text, so a record without a description
        /// gives null.
        /// </summary>
        public override string DefaultText => Descricao;
        public override IEnumerable<System.Linq.Expressions.Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                var entityInstance = this;
                return Veltatec.Data.Framework.Criteria.ExpressionList.New(() => entityInstance.Id, () => entityInstance.Descricao);
            }
        }

        #endregion
    }
}
