/*
 * Maps versions of the SPED Contribuições (PIS/COFINS) layout in
 * TbCad_EFD_VersaoLayoutContribuicoes, each with a numeric key, an optional short description, and
 * start and end dates. It overrides only the display expressions, so display text comes from the
 * base class.
 */
using System;
using System.Collections.Generic;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table("TbCad_EFD_VersaoLayoutContribuicoes", Description = "Tabela de Cadastro da Versao do Layout SPED de Contribuicoes (PIS/COFINS)")]
    public class EfdVersaoLayoutContribuicoesVO : PelnoDexEntity
    {
        #region [ Propriedades Pesquisa ]

        /// <summary>
        /// Hides the inherited Id; the protected setter keeps code outside the class hierarchy from
        /// assigning it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cVersaoLayoutContribuicoes", Header = "Código", Description = "Código da Versao do Layout SPED de Contribuicoes")]
        public new virtual double? Id
        { get; protected set; }

        /// <summary>
        /// Nullable and limited to 60 characters.
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Versao do Layout SPED de Contribuicoes", IsNullable = true, Length = 60)]
        public virtual string Descricao
        { get; set; }

        /// <summary>
        /// Both dates are non-nullable, so unset values hold DateTime.MinValue. The code does not
        /// enforce that DataInicio comes before DataFinal.
        /// </summary>
        [Column(Name = "dtInicio", Header = "Data de Início", Description = "Descrição da Versao do Layout SPED de Contribuicoes")]
        public virtual DateTime DataInicio { get; set; }

        [Column(Name = "dtFinal", Header = "Data do Fim", Description = "Descrição da Versao do Layout SPED de Contribuicoes")]
        public virtual DateTime DataFinal { get; set; }

        #endregion

        #region [ Propriedades de Relacionamento 1:N ]
        #endregion

        #region Propriedades não mapeadas
        /// <summary>
        /// DefaultText is not overridden, so only these expressions are specific to this entity.
        /// </summary>
        public override IEnumerable<System.Linq.Expressions.Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The lambdas capture this instance and read its current key and description.
                var entityInstance = this;

                return ExpressionList.New(
                    () => entityInstance.Id,
                    () => entityInstance.Descricao);
            }
        }
        #endregion
    }
}
