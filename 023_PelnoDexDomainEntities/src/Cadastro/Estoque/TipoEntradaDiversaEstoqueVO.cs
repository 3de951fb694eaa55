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
    /// Entidade para Tabela de Tipo Entrada Diversa Estoque
    /// </summary>
    [Table(Name = "TbOpr_TipoEntradaDiversaEstoque", Description = "Tipo Entrada Diversa Estoque")]
    public class TipoEntradaDiversaEstoqueVO : PelnoDexEntity
    {
        #region propriedades

        /// <summary>
        /// Busca o ID da Entidade.
        /// </summary>
        [IncrementalKey, Column(Name = "cTipoEntradaDiversaEstoque", Header = "Código", Description = "Código Tipo Entrada")]
        public Nullable<double> Id { get; protected set; }

        /// <summary>
        /// Busca ou atribui a Descrição do TipoEntradaDiversaEstoque.
        /// </summary>
        /// <value>
        /// A Descrição.
        /// </value>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Tipo Entrada", Length = 200)]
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
        /// Busca ou atribui o atributo do Tipo Entrada Diversa Estoque.
        /// </summary>
        [Column(Name = "IsSupervisor", Header = "Requer Supervisão?", Default = false)]
        public bool IsSupervisionado { get; set; }

        /// <summary>
        /// Busca ou atribui a atributo que indica se o Tipo de Entrada Diversa vai utilizar o preco de venda
        /// no momento de fazer a entrada do produto
        /// </summary>
        [Column(Name = "IsUtilizarPrecoVenda", Header = "Utilizar Preço de Venda?", Default = false)]
        public Boolean IsUtilizarPrecoVenda { get; set; }


        /// <summary>
        /// This is the paired exit type used for transfers. It is nullable because only transfer
        /// entries need a matching exit type.
        /// </summary>
        [BelongsTo(Name = "cTipoSaidaDiversaEstoque", ForeignKey = "cTipoSaidaDiversaEstoque", Description = "Tipo Saída Diversa Estoque - Transferência", IsNullable = true)]
        public TipoSaidaDiversaEstoqueVO TipoSaidaDiversaEstoque { get; set; }

        #endregion propriedades

        #region construtores

        /// <summary>
        /// Inicializa uma nova instancia da classe Tipo Entrada Diversa Estoque.
        /// </summary>
        public TipoEntradaDiversaEstoqueVO()
        {
        }

        #endregion construtores

        #region propriedades

        /// <summary>
        /// This returns null when Descricao is null. There is no fallback to the base text here.
        /// </summary>
        public override string DefaultText => Descricao;

        /// <summary>
        /// This includes the paired exit type's Id, so displaying the entry type also requires
        /// loading that relation.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The instance is captured in a local so that the expression trees reference a
                // variable rather than "this".
                TipoEntradaDiversaEstoqueVO entityInstance = this;
                // The TipoSaidaDiversaEstoque.Id expression is evaluated as a path, so a null
                // relation must be tolerated by whatever consumes these expressions.
                return ExpressionList.New<object>(() => entityInstance.Id, () => entityInstance.Descricao, () => entityInstance.TipoSaidaDiversaEstoque.Id);
            }
        }

        #endregion propriedades
    }
}
