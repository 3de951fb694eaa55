namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
    #region usings

    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Enums.EFD;
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using Veltatec.Data.Framework.Criteria;

    #endregion usings

    /// <summary>
    /// Entidade para Tabela de Conta Contábil
    /// </summary>
    [Table(Name = "TbCad_ContaContabil", Description = "Tabela de Cadastro de Conta Contábil")]
    public class ContaContabilVO : PelnoDexEntity
    {
        #region atributos

        /// <summary>
        /// Busca o ID da Entidade.
        /// </summary>
        [IncrementalKey, Column(Name = "cContaContabil", Header = "Código")]
        public Nullable<double> Id { get; protected set; }

        /// <summary>
        /// Busca ou atribui a Codigo da Natureza que esta conta esta inserida
        /// </summary>
        /// <value>
        /// O Codigo da Natureza.
        /// </value>
        [Column(Name = "CodigoNatureza", Header = "CodigoNatureza", Default = CodNaturezaContaGrupoContas.ContasAtivo)]
        public CodNaturezaContaGrupoContas CodigoNatureza { get; set; }

        /// <summary>
        /// Busca ou atribui a Indicador do Tipo da Conta
        /// </summary>
        /// <value>
        /// O Indicador do Tipo da Conta
        /// </value>
        [Column(Name = "IndicadorTipoConta", Header = "IndicadorTipoConta", Default = IndicadorTipoConta.Sintetica)]
        public IndicadorTipoConta IndicadorTipoConta { get; set; }

        /// <summary>
        /// Busca ou atribui o Nivel que esta conta esta inserido
        /// </summary>
        /// <value>
        /// O Nivel
        /// </value>
        [Column(Name = "Nivel", Header = "Nivel")]
        public Int32 Nivel { get; set; }

        /// <summary>
        /// Busca ou atribui o Codigo da Conta.
        /// </summary>
        /// <value>
        /// O Codigo da Conta.
        /// </value>
        [Column(Name = "CodigoConta", Header = "Cod. Conta", Length = 60)]
        public String CodigoConta { get; set; }

        /// <summary>
        /// Busca ou atribui o Nome da Conta.
        /// </summary>
        /// <value>
        /// O Nome da Conta.
        /// </value>
        [Column(Name = "NomeConta", Header = "Nome Conta", Length = 60)]
        public String NomeConta { get; set; }

        /// <summary>
        /// Busca ou atribui o Codigo da Conta Referenciado.
        /// </summary>
        /// <value>
        /// O Codigo da Conta Referenciado.
        /// </value>
        [Column(Name = "CodigoContaReferenciado", Header = "Conta Ref.", Length = 60)]
        public String CodigoContaReferenciado { get; set; }

        /// <summary>
        /// Busca ou atribui a Conta Contabil Pai.
        /// </summary>
        /// <value>
        /// A Conta Contabil Pai.
        /// </value>
        [BelongsTo(Name = "cContaContabilPai", ForeignKey = "cContaContabil", IsNullable = true)]
        public ContaContabilVO ContaContabilPai { get; set; }

        /// <summary>
        /// Busca ou atribui a Data/Hora da Alteração.
        /// </summary>
        /// <value>
        /// A Data/Hora da Alteração.
        /// </value>
        [Column(Name = "DataHoraAlteracao", Header = "D/H Alteração", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime? DataHoraAlteracao { get; set; }

        #endregion atributos

        #region propriedades

        /// <summary>
        /// Busca ou atribui o Texto Padrão associado a esta entidade.
        /// </summary>
        /// <value>
        /// O Texto Padrão.
        /// </value>
        public override String DefaultText => CodigoConta + " - " + NomeConta;

        /// <summary>
        /// The Id, code and name are listed here to match the "code - name" format of DefaultText.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The instance is captured in a local so that the expression trees reference a
                // variable rather than "this".
                ContaContabilVO entityInstance = this;
                // The parent account is not included, so showing an account does not load its
                // hierarchy.
                return ExpressionList.New<object>(() => entityInstance.Id, () => entityInstance.CodigoConta, () => entityInstance.NomeConta);
            }
        }
        #endregion propriedades
    }
}
