/*
 * Maps a class of piped-water consumption to TbCad_EFD_ClasseConsumoAgua as a numeric code plus a
 * description of up to 250 characters. DefaultText returns the description, and
 * DefaultTextExpressions lists code then description.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table("TbCad_EFD_ClasseConsumoAgua", Description = "Tabela de Cadastro de Classe de consumo de água canalizada")]
    public class EfdClasseConsumoAguaVO : PelnoDexEntity
    {
        /// <summary>
        /// Id has a protected setter, so outside code cannot assign the key directly. It is a
        /// nullable double, so it stays null until set.
        /// </summary>
        [IncrementalKey()]
        [Column("cClasseConsumoAgua", Header = "Código", Description = "Código da Classe de Cosumo de Água Canalizada")]
        public double? Id { get; protected set; }

        [Column("Descricao", Header = "Descrição", Description = "Descrição da Classe de Cosumo de Água Canalizada", Length = 250)]
        public string Descricao { get; set; }

        public override string DefaultText
        {
            get
            {
                // There is no fallback here: an entity without a description yields null, unlike
                // the CFOP entity, which defers to the base text.
                return this.Descricao;
            }
        }
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                EfdClasseConsumoAguaVO entityInstance = this;

                return ExpressionList.New<object>(() => entityInstance.Id,
                                                    () => entityInstance.Descricao);
            }
        }
    }
}
