/*
 * Maps a cost-center record to its table: an optional group and subgroup, a required description,
 * a partida dobrada code, a balance flag, purpose flags and a type. Display text is the
 * description, or the base entity's text when it is null, and the expression list is Id then
 * Descricao. The previsão entity reads CentroCusto.Descricao for its own text.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
    [Table(Name = "TbCad_FinanceiroCentroCusto", Description = "Tabela de Cadastro de Centro de Custo")]
    public class FinanceiroCentroCustoVO : PelnoDexEntity
    {
        /// <summary>
        /// Id da entidade FinanceiroCentroCusto.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cCentroCusto", Header = "Código", Description = "Código do Centro de Custo")]
        public double? Id { get; protected set; }

        #region Principais atributos

        /// <summary>
        /// Group and subgroup are independent nullable links. A subgroup also has its own group,
        /// but nothing here keeps this group equal to the subgroup's group.
        /// </summary>
        [BelongsTo(Name = "cCentroCustoGrupo", ForeignKey = "cCentroCustoGrupo", Description = "Código do Centro de Custo do Grupo", IsNullable = true, Lazy = true)]
        public FinanceiroCentroCustoGrupoVO CentroCustoGrupo { get; set; }

        [BelongsTo(Name = "cCentroCustoSubGrupo", ForeignKey = "cCentroCustoSubGrupo", Description = "Código do Centro de Custo do Subgrupo", IsNullable = true, Lazy = true)]
        public FinanceiroCentroCustoSubGrupoVO CentroCustoSubGrupo { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Centro de Custo", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        /// <summary>
        /// Typed double rather than double?, so the property itself cannot hold null, and an unset
        /// instance holds 0. It is a bare number, not a BelongsTo link like the group fields.
        /// </summary>
        [Column(Name = "cCentroCustoPartidaDobrada", Description = "Código da Partida Dobrada do Centro de Grupo", IsNullable = true)]
        public double CentroCustoPartidaDobrada { get; set; }

        [Column(Name = "Balanco", Header = "Balanço", Description = "Balanço do Centro de Custo")]
        public bool Balanco { get; set; }

        #endregion

        #region Atributos adicionais

        /// <summary>
        /// IsCompra, IsInvestimento and IsEmprestimo are separate bools, each defaulting to false,
        /// so more than one can be true at once.
        /// </summary>
        [Column(Name = "IsCompra", Header = "Compra", Default = false)]
        public bool IsCompra { get; set; }

        [Column(Name = "IsInvestimento", Header = "Investimento", Default = false)]
        public bool IsInvestimento { get; set; }

        [Column(Name = "IsEmprestimo", Header = "Empréstimo", Default = false)]
        public bool IsEmprestimo { get; set; }

        /// <summary>
        /// Tipo da entidade.
        /// </summary>
        [Column(Name = "Tipo", Header = "Tipo", Description = "Tipo do Centro de Custo", Default = CentroDeCustoTipoEnum.Transferencia)]
        public CentroDeCustoTipoEnum Tipo { get; set; }
        #endregion

        #region Overrides

        public override string DefaultText
        {
            get
            {
                // A null description falls back to base.DefaultText; any non-null string, even an
                // empty one, is returned unchanged.
                return Descricao ?? base.DefaultText;
            }
        }

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // NOTE: We need a dummy object
                FinanceiroCentroCustoVO entityInstance = this;

                Expression<Func<object>>[] lambdaExpressionArray = new Expression<Func<object>>[]
				{
                    () => entityInstance.Id,
                    () => entityInstance.Descricao
				};

                return ExpressionList.New(lambdaExpressionArray);
            }
        }
        #endregion
    }
}
