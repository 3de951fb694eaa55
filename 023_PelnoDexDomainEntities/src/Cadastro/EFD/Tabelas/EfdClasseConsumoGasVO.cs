/*
 * Maps a class of piped-gas consumption to TbCad_EFD_ClasseConsumoGas, storing a numeric code and
 * a description of up to 500 characters. The two overrides present the record by description
 * alone, and by code then description.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table("TbCad_EFD_ClasseConsumoGas", Description = "Tabela de Cadastro de Classe de consumo de Gás canalizado")]
    public class EfdClasseConsumoGasVO : PelnoDexEntity
    {
        /// <summary>
        /// The key is a nullable double with a protected setter. It is null until assigned and
        /// cannot be written from outside the class hierarchy.
        /// </summary>
        [IncrementalKey()]
        [Column("cClasseConsumoGas", Header = "Código", Description = "Código da Classe de Gás canalizado")]
        public double? Id { get; protected set; }

        [Column("Descricao", Header = "Descrição", Description = "Descrição da Classe de Cosumo de Gás canalizado", Length = 500)]
        public string Descricao { get; set; }

        public override string DefaultText
        {
            get
            {
                // There is no fallback to the base text, so a null Descricao gives a null display
                // text.
                return this.Descricao;
            }
        }
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                EfdClasseConsumoGasVO entityInstance = this;

                return ExpressionList.New<object>(() => entityInstance.Id,
                                                    () => entityInstance.Descricao);
            }
        }
    }
}
