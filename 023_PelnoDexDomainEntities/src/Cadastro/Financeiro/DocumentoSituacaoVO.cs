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
    /// Entidade para Tabela de Documento Situação
    /// </summary>
    [Table(Name = "TbCad_FinanceiroDocumentoSituacao", Description = "Tabela de Cadastro de Situação de Documento")]
    public class DocumentoSituacaoVO : PelnoDexEntity
    {
        #region atributos

        /// <summary>
        /// Busca o ID da Entidade.
        /// </summary>
        [IncrementalKey, Column(Name = "cDocumentoSituacao", Header = "Código", Description = "Código do Financeiro Situação de Documento")]
        public Nullable<double> Id { get; protected set; }

        /// <summary>
        /// Busca ou atribui a Descrição do DocumentoSituacao.
        /// </summary>
        /// <value>
        /// A Descrição.
        /// </value>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Financeiro Situação de Documento", IsNullable = false, Length = 60)]
        public String Descricao { get; set; }

        /// <summary>
        /// Busca ou atribui o Liquidado do DocumentoSituacao.
        /// </summary>
        /// <value>
        /// O Liquidado.
        /// </value>
        [Column(Name = "Liquidado", Header = "Liquidado", Description = "Situação do Documento indica liquidação?", IsNullable = false)]
        public Boolean Liquidado { get; set; }

        #endregion atributos

        #region propriedades

        /// <summary>
        /// This falls back to base.ToString(), not base.DefaultText, when Descricao is null, even
        /// though the column is declared non-nullable.
        /// </summary>
        public override string DefaultText => Descricao ?? base.ToString();

        /// <summary>
        /// Liquidado is not part of the display; only the Id and description are shown.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The instance is captured in a local so that the expression trees reference a
                // variable rather than "this".
                DocumentoSituacaoVO entityInstance = this;
                return ExpressionList.New<object>(() => entityInstance.Id, () => entityInstance.Descricao);
            }
        }

        #endregion propriedades
    }
}
