/*
 * Maps a class of electric-energy consumption to TbCad_EFD_ClasseConsumoEnergia, with a numeric
 * key and a description of up to 500 characters. DefaultText returns only the description, and
 * DefaultTextExpressions exposes code then description.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table("TbCad_EFD_ClasseConsumoEnergia", Description = "Tabela de Cadastro de Classe de consumo de energia elétrica")]
    public class EfdClasseConsumoEnergiaVO : PelnoDexEntity
    {
        /// <summary>
        /// The protected setter keeps outside code from assigning the key. It is a nullable double,
        /// so a new object holds null here until the key is set.
        /// </summary>
        [IncrementalKey()]
        [Column("cClasseConsumoEnergia", Header = "Código", Description = "Código da Classe de Energia Elétrica")]
        public double? Id { get; protected set; }

        [Column("Descricao", Header = "Descrição", Description = "Descrição da Classe de Cosumo de Energia Elétrica", Length = 500)]
        public string Descricao { get; set; }

        public override string DefaultText
        {
            get
            {
                // Returns null when Descricao is null, with no fallback to the base text.
                return this.Descricao;
            }
        }
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                EfdClasseConsumoEnergiaVO entityInstance = this;

                return ExpressionList.New<object>(() => entityInstance.Id,
                                                    () => entityInstance.Descricao);
            }
        }
    }
}
