/*
 * Maps fiscal regimes of TbCad_EFD_RegimeFiscal with a numeric key and a short description. It
 * also adds three checks that classify a regime by its key value. Its display expressions are
 * built on a new, empty instance instead of on this one.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using Veltatec.Data.Framework.Criteria;
using System.Collections.Generic;

namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table("TbCad_EFD_RegimeFiscal", Description = "Tabela de Cadastro de Regime Fiscal")]
    public class EfdRegimeFiscalVO : PelnoDexEntity
    {
        #region [ Propriedades Pesquisa ]

        /// <summary>
        /// Hides the inherited Id with a nullable double that any caller can set.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cRegimeFiscal", Header = "Código", Description = "Código do Regime")]
        public new virtual double? Id
        {
            get; set;
        }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Regime", Length = 100)]
        public virtual string Descricao
        {
            get; set;
        }
        #endregion

        #region Propriedades não mapeadas
        /// <summary>
        /// Falls back to base.ToString() when Descricao is null.
        /// </summary>
        public override string DefaultText { get { return Descricao ?? base.ToString(); } }

        /// <summary>
        /// True only for Id 1 or 4; a null Id gives false. For example, Id 4 gives true and Id 2
        /// gives false.
        /// </summary>
        public bool IsSimplesNacional()
        {
            return this.Id.HasValue && (this.Id.Value == 1 || this.Id.Value == 4);
        }
        /// <summary>
        /// True only when Id equals 2; null gives false.
        /// </summary>
        public bool IsLucroPresumido()
        {
            return this.Id.HasValue && this.Id.Value == 2;
        }
        /// <summary>
        /// True only when Id equals 3. Each of the three checks matches distinct key values, so at
        /// most one of them is true for a given Id.
        /// </summary>
        public bool IsLucroReal()
        {
            return this.Id.HasValue && this.Id.Value == 3;
        }

        public override IEnumerable<System.Linq.Expressions.Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Uses a fresh instance, so the lambdas name the Id and Descricao properties
                // without reading this entity's values.
                var efdRegimeFiscal = new EfdRegimeFiscalVO();

                return ExpressionList.New(
                    () => efdRegimeFiscal.Id,
                    () => efdRegimeFiscal.Descricao);
            }
        }
        #endregion
    }
}
