/*
 * Maps versions of the SPED ICMS/IPI layout in TbCad_EFD_VersaoLayoutICMSIPI, with the same shape
 * as the Contribuições layout table: a numeric key, an optional description, and start and end
 * dates. Only the display expressions are overridden.
 */
using System;
using System.Collections.Generic;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table("TbCad_EFD_VersaoLayoutICMSIPI", Description = "Tabela de Cadastro da Versao do Layout SPED de ICMS/IPI")]
    public class EfdVersaoLayoutIcmsIpiVO : PelnoDexEntity
    {
        #region [ Propriedades Pesquisa ]

        /// <summary>
        /// Hides the inherited Id with a nullable double and a protected setter, so outside code
        /// cannot assign the key.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cVersaoLayoutICMSIPI", Header = "Código", Description = "Código da Versao do Layout SPED de ICMS/IPI")]
        public new virtual double? Id
        { get; protected set; }

        /// <summary>
        /// Nullable and limited to 60 characters.
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Versao do Layout SPED de ICMS/IPI", IsNullable = true, Length = 60)]
        public virtual string Descricao
        { get; set; }

        /// <summary>
        /// Non-nullable dates, so unset values hold DateTime.MinValue. Nothing here checks that the
        /// start date precedes the end date.
        /// </summary>
        [Column(Name = "dtInicio", Header = "Data de Início", Description = "Data de Início da Versao do Layout SPED de ICMS/IPI")]
        public virtual DateTime DataInicio { get; set; }

        [Column(Name = "dtFinal", Header = "Data do Fim", Description = "Data do Fim da Versao do Layout SPED de ICMS/IPI")]
        public virtual DateTime DataFinal { get; set; }

        #endregion

        #region [ Propriedades de Relacionamento 1:N ]
        #endregion

        #region Propriedades não mapeadas
        /// <summary>
        /// Display text itself is left to the base class.
        /// </summary>
        public override IEnumerable<System.Linq.Expressions.Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Captures this entity so the expressions read its own Id and Descricao.
                var entityInstance = this;

                return ExpressionList.New(
                    () => entityInstance.Id,
                    () => entityInstance.Descricao);
            }
        }
        #endregion
    }
}
