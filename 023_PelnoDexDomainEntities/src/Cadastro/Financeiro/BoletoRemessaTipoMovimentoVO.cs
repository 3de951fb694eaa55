namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
    #region usings

    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using Veltatec.Data.Framework.Criteria;

    #endregion usings

    /// <summary>
    /// Entidade para Tabela de Boleto Remessa Tipo Movimento
    /// </summary>
    [Table(Name = "TbCad_BoletoRemessaTipoMovimento", Description = "Tabela de Tipos de Ocorrência de Remessa de Boleto")]
    public class BoletoRemessaTipoMovimentoVO : PelnoDexEntity
    {
        #region atributos

        /// <summary>
        /// Busca o ID da Entidade.
        /// </summary>
        [IncrementalKey, Column(Name = "cBoletoRemessaTipoMovimento", Header = "Código", Description = "Código do Tipo da Remessa")]
        public Nullable<double> Id { get; protected set; }

        /// <summary>
        /// Busca ou atribui o Codigo do BoletoRemessaTipoMovimento.
        /// </summary>
        /// <value>
        /// O Codigo.
        /// </value>
        [Column(Name = "Codigo", Header = "Código", Description = "Código do Tipo da Remessa", IsNullable = false, Length = 4)]
        public Int32 Codigo { get; set; }

        /// <summary>
        /// Busca ou atribui a Descrição do BoletoRemessaTipoMovimento.
        /// </summary>
        /// <value>
        /// A Descrição.
        /// </value>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Tipo da Remessa", IsNullable = false, Length = 100)]
        public String Descricao { get; set; }

        #endregion atributos

        #region construtores

        /// <summary>
        /// Inicializa uma nova instancia da classe Entity.
        /// </summary>
        public BoletoRemessaTipoMovimentoVO()
        {
        }

        #endregion construtores

        #region propriedades

        /// <summary>
        /// This class has no DefaultText override, so its display relies on the base implementation
        /// and these expressions.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The instance is captured in a local so that the expression trees reference a
                // variable rather than "this".
                BoletoRemessaTipoMovimentoVO entityInstance = this;
                // Codigo is left out, so lookups show the Id and description rather than the
                // occurrence code.
                return ExpressionList.New<object>(() => entityInstance.Id, () => entityInstance.Descricao);
            }
        }

        #endregion propriedades
    }
}
