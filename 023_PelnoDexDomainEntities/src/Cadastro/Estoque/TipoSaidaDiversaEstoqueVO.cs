namespace PelnoDex.Domain.Entities.Cadastro.Estoque
{
    #region usings

    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.EFD;
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using Veltatec.Data.Framework.Criteria;

    #endregion usings

    /// <summary>
    /// Entidade para Tabela de Tipo Saida Diversa Estoque
    /// </summary>
    [Table(Name = "TbOpr_TipoSaidaDiversaEstoque", Description = "Tipo Saida Diversa Estoque")]
    public class TipoSaidaDiversaEstoqueVO : PelnoDexEntity
    {
        #region propriedades

        /// <summary>
        /// Busca o ID da Entidade.
        /// </summary>
        [IncrementalKey, Column(Name = "cTipoSaidaDiversaEstoque", Header = "Código", Description = "Código Tipo Saida")]
        public Nullable<double> Id { get; protected set; }

        /// <summary>
        /// Busca ou atribui a Descrição do TipoSaidaDiversaEstoque.
        /// </summary>
        /// <value>
        /// A Descrição.
        /// </value>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Tipo Saida", Length = 200)]
        public String Descricao { get; set; }

        /// <summary>
        /// Busca ou atribui a Regra Tributária.
        /// </summary>
        /// <value>
        /// A Regra Tributária.
        /// </value>
        [BelongsTo(Name = "cRegraTributaria", ForeignKey = "cRegraTributaria", Description = "Regra Tributária", IsNullable = true)]
        public RegraTributariaVO RegraTributaria { get; set; }

        /// <summary>
        /// Busca ou atribui o atributo do Tipo Saida Diversa Estoque.
        /// </summary>
        [Column(Name = "IsSupervisor", Header = "Requer Supervisão?", Default = false)]
        public bool IsSupervisionado { get; set; }


        /// <summary>
        /// This mirrors TipoEntradaDiversaEstoqueVO.TipoSaidaDiversaEstoque. The two types point at
        /// each other to pair the exit side of a transfer with its entry side.
        /// </summary>
        [BelongsTo(Name = "cTipoEntradaDiversaEstoque", ForeignKey = "cTipoEntradaDiversaEstoque", Description = "Tipo Entrada Diversa Estoque - Transferência", IsNullable = true)]
        public TipoEntradaDiversaEstoqueVO TipoEntradaDiversaEstoque { get; set; }

        #endregion propriedades

        #region construtores

        /// <summary>
        /// Inicializa uma nova instancia da classe Tipo Saida Diversa Estoque.
        /// </summary>
        public TipoSaidaDiversaEstoqueVO()
        {
        }

        #endregion construtores

        #region propriedades

        /// <summary>
        /// This returns null when Descricao is null. There is no fallback to the base text here.
        /// </summary>
        public override string DefaultText => Descricao;

        /// <summary>
        /// This includes the paired entry type's Id, so displaying the exit type also requires
        /// loading that relation.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The instance is captured in a local so that the expression trees reference a
                // variable rather than "this".
                TipoSaidaDiversaEstoqueVO entityInstance = this;
                // The TipoEntradaDiversaEstoque.Id expression is evaluated as a path, so a null
                // relation must be tolerated by whatever consumes these expressions.
                return ExpressionList.New<object>(() => entityInstance.Id, () => entityInstance.Descricao, () => entityInstance.TipoEntradaDiversaEstoque.Id);
            }
        }

        #endregion propriedades
    }
}
