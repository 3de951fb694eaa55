/*
 * Defines a price table: its description, its cost, commission, profit and wholesale profit
 * percentages, and flags for discounts and for updating percentages when a price is formed.
 * DefaultText and DefaultTextExpressions override base members so the table is shown by its
 * description, and by its Id and Descricao, respectively.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_TabelaPreco", Description = "Tabela de Preços")]
    public class TabelaPrecoVO : PelnoDexEntity
    {
        /// <summary>
        /// Protected setter, so code outside this class and its subclasses can read the key but not
        /// assign it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cTabelaPreco", Header = "Código", Description = "Código da Tabela")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Tabela", Length = 150)]
        public string Descricao { get; set; }

        [Column(Name = "CustoFuncionalPercentual", Header = "Custo Funcional(%)", Default = 0)]
        public decimal CustoFuncionalPercentual { get; set; }

        [Column(Name = "ComissaoPercentual", Header = "Comissão(%)", Default = 0)]
        public decimal ComissaoPercentual { get; set; }

        [Column(Name = "LucroPercentual", Header = "Lucro(%)", Default = 0)]
        public decimal LucroPercentual { get; set; }

        [Column(Name = "LucroAtacadoPercentual", Header = "Lucro Atac.(%)", Default = 0)]
        public decimal LucroAtacadoPercentual { get; set; }

        [Column(Name = "IsManterLucroFaturarTodos", Default = false)]
        public Boolean IsManterLucroFaturarTodos { get; set; }

        [Column(Name = "IsNaoPermiteDesconto", Default = false)]
        public Boolean IsNaoPermiteDesconto { get; set; }

        /// <summary>
        /// Update flags exist for custo funcional, comissão and lucro only; LucroAtacadoPercentual
        /// has no matching flag.
        /// </summary>
        [Column(Name = "IsAtualizarCustoFuncionalPercentualAoFormarPreco", Default = false)]
        public Boolean IsAtualizarCustoFuncionalPercentualAoFormarPreco { get; set; }

        [Column(Name = "IsAtualizarComissaoPercentualAoFormarPreco", Default = false)]
        public Boolean IsAtualizarComissaoPercentualAoFormarPreco { get; set; }

        [Column(Name = "IsAtualizarLucroPercentualAoFormarPreco", Default = false)]
        public Boolean IsAtualizarLucroPercentualAoFormarPreco { get; set; }

        /// <summary>
        /// Uses ?? so only a null Descricao falls back to the base text; an empty description is
        /// returned as it is.
        /// </summary>
        public override string DefaultText => this.Descricao ?? base.DefaultText;

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The lambdas capture this local, so each expression reads Id and Descricao from
                // this same instance when evaluated.
                TabelaPrecoVO entityInstance = this;

                return ExpressionList.New(
                    () => entityInstance.Id,
                    () => entityInstance.Descricao);
            }
        }
    }
}
