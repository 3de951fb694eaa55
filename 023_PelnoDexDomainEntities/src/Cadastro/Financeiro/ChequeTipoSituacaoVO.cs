namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
    #region usings

    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Enums.Financeiro;
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using Veltatec.Data.Framework.Criteria;

    #endregion usings

    /// <summary>
    /// Entidade para Tabela de Cheque Tipo Situacao
    /// </summary>
    [Table(Name = "TbCad_ChequeTipoSituacao", Description = "Tabela de Cadastro de tipos de situações de cheques")]
    public class ChequeTipoSituacaoVO : PelnoDexEntity
    {
        #region atributos

        /// <summary>
        /// Busca o ID da Entidade.
        /// </summary>
        [IncrementalKey, Column(Name = "cChequeTipoSituacao", Header = "Código", Description = "Código do tipo da situação do Cheque")]
        public Nullable<double> Id { get; set; }

        /// <summary>
        /// Busca ou atribui a Descrição do ChequeTipoSituacao.
        /// </summary>
        /// <value>
        /// A Descrição.
        /// </value>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da situação do Cheque", Length = 2000)]
        public String Descricao { get; set; }

        /// <summary>
        /// Busca ou atribui a Classificacao do ChequeTipoSituacao.
        /// </summary>
        /// <value>
        /// A Classificacao.
        /// </value>
        [Column(Name = "Classificacao", Header = "Classificação", Description = "Classificação da situação do Cheque", Length = 200)]
        public String Classificacao { get; set; }

        #endregion atributos

        #region propriedades

        /// <summary>
        /// The description, of up to 2000 characters, is the display text. Classificacao is not
        /// shown.
        /// </summary>
        public override string DefaultText => Descricao;

        /// <summary>
        /// These expressions match DefaultText: the Id plus the description.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The instance is captured in a local so that the expression trees reference a
                // variable rather than "this".
                ChequeTipoSituacaoVO entityInstance = this;
                return ExpressionList.New<object>(() => entityInstance.Id, () => entityInstance.Descricao);
            }
        }

        #endregion propriedades
    }
}
