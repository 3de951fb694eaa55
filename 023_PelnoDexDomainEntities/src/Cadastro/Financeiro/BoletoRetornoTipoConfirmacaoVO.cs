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
    /// Entidade para Tabela de Boleto Retorno Tipo Confirmação
    /// </summary>
    [Table(Name = "TbCad_BoletoRetornoTipoConfirmacao", Description = "Tabela de Tipos de Retorno de Confirmação de Boleto")]
    public class BoletoRetornoTipoConfirmacaoVO : PelnoDexEntity
    {
        #region atributos

        /// <summary>
        /// Busca o ID da Entidade.
        /// </summary>
        [IncrementalKey, Column(Name = "cBoletoRetornoTipoConfirmacao", Header = "Código", Description = "Código do Tipo do Retorno")]
        public Nullable<double> Id { get; protected set; }

        /// <summary>
        /// Busca ou atribui o Codigo do BoletoRetornoTipoConfirmacao.
        /// </summary>
        /// <value>
        /// O Codigo.
        /// </value>
        [Column(Name = "Codigo", Header = "Código", Description = "Código do Tipo do Retorno", IsNullable = false, Length = 4)]
        public String Codigo { get; set; }

        /// <summary>
        /// Busca ou atribui a Descrição do BoletoRetornoTipoConfirmacao.
        /// </summary>
        /// <value>
        /// A Descrição.
        /// </value>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Tipo do Retorno", IsNullable = false, Length = 100)]
        public String Descricao { get; set; }

        #endregion atributos

        #region construtores

        /// <summary>
        /// Inicializa uma nova instancia da classe Entity.
        /// </summary>
        public BoletoRetornoTipoConfirmacaoVO()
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
                BoletoRetornoTipoConfirmacaoVO entityInstance = this;
                // Codigo is a string of up to 4 characters here, unlike the Int32 code on the
                // movement types, and it is not part of the display.
                return ExpressionList.New<object>(() => entityInstance.Id, () => entityInstance.Descricao);
            }
        }

        #endregion propriedades
    }
}
