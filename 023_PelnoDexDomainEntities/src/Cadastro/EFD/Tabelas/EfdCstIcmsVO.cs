/*
 * Maps the ICMS tax-situation codes of TbCad_EFD_CST_ICMS, keyed by a string code, with a
 * description, several classification flags, a date, and an optional link to a parameters row.
 * Display text is the description, and the display expressions pair the code with it. The
 * parameters link is lazy, so it is fetched only when it is first read.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table("TbCad_EFD_CST_ICMS", Description = "Tabela de Cadastro de CST ICMS (Código Situação Tributária)")]
    public class EfdCstIcmsVO : PelnoDexEntity
    {

        #region [ Propriedades Pesquisa ]

        /// <summary>
        /// Text key part; a code is matched as a string, so "00" and "0" are different keys.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cCstIcms", Header = "Código", Description = "Código da CST ICMS")]
        public virtual string Id
        {
            get; set;
        }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da CST ICMS", Length = 500)]
        public virtual string Descricao
        {
            get; set;
        }
        #endregion

        /// <summary>
        /// Each flag column defaults to false in the table and also starts false on a new instance.
        /// </summary>
        [Column(Name = "IsTributada", Header = "Tributada?", Description = "Tributada?", Default = false)]
        public virtual bool IsTributada { get; set; }

        [Column(Name = "IsReducao", Header = "Redução?", Description = "Redução?", Default = false)]
        public virtual bool IsReducao { get; set; }

        [Column(Name = "IsSimplesNacional", Header = "Simples Nacional?", Description = "Simples Nacional?", Default = false)]
        public virtual bool IsSimplesNacional { get; set; }

        [Column(Name = "IsReducaoSubstituicaoTributaria", Header = "Redução ST?", Default = false)]
        public virtual bool IsReducaoSubstituicaoTributaria { get; set; }

        [Column(Name = "IsCobrancaSubstituicaoTributaria", Header = "Cobrança Substituição Tributaria?", Description = "Cobrança Substituição Tributaria?", Default = false)]
        public virtual bool IsCobrancaSubstituicaoTributaria { get; set; }

        /// <summary>
        /// Non-nullable, so an instance built without a date holds DateTime.MinValue.
        /// </summary>
        [Column(Name = "Data", Header = "Data", Description = "Data")]
        public virtual DateTime Data { get; set; }

        /// <summary>
        /// Stored as a boolean flag with a false default, not as a code value.
        /// </summary>
        [Column(Name = "Origem", Header = "Origem", Default = false)]
        public virtual bool Origem { get; set; }

        #region [ Propriedades de Relacionamento 1:N ]
        #endregion

        /// <summary>
        /// Optional and lazy: the related parameters row is joined through cCstIcmsParametros and
        /// may be absent, leaving the property null.
        /// </summary>
        [BelongsTo(Name = "cCstIcmsParametros", ForeignKey = "cCstIcmsParametros", IsNullable = true, Lazy = true)]
        public virtual EfdCstIcmsParametrosVO CstIcmsParametros
        {
            get; set;
        }

        #region Propriedades não mapeadas

        /// <summary>
        /// Null when Descricao was not filled, since the column allows it to stay empty.
        /// </summary>
        public override string DefaultText { get { return Descricao; } }

        public override IEnumerable<System.Linq.Expressions.Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The lambdas capture this entity, so they reflect its values whenever they are
                // evaluated.
                var entityInstance = this;

                return ExpressionList.New(
                    () => entityInstance.Id,
                    () => entityInstance.Descricao);
            }
        }
        #endregion
    }
}
