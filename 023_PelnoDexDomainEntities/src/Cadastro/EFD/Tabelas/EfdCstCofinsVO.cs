/*
 * Maps a COFINS tax-situation code (CST) to TbCad_EFD_CST_COFINS. Each record holds a string code,
 * a description, four boolean flags for entry, taxed, Simples Nacional and profit regime, and a
 * date. DefaultText and DefaultTextExpressions present it by description, and by code plus
 * description.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table("TbCad_EFD_CST_COFINS", Description = "Tabela de Cadastro de CST COFINS (Código Situação Tributária)")]
    public class EfdCstCofinsVO : PelnoDexEntity
    {
        /// <summary>
        /// This string key has no Length set, unlike the IBS/CBS CST key, which is capped at 3
        /// characters.
        /// </summary>
        [CompositeKeyPart]
        [Column("cCstCofins", Header = "Código", Description = "Código da CST COFINS")]
        public string Id { get; set; }

        [Column("Descricao", Header = "Descrição", Description = "Descrição da CST COFINS", Length = 500)]
        public string Descricao { get; set; }

        [Column("IsEntrada", Header = "Entrada?", Description = "Entrada?", Default = false)]
        public bool IsEntrada { get; set; }

        [Column("IsTributada", Header = "Tributada?", Description = "Tributada?", Default = false)]
        public bool IsTributada { get; set; }

        [Column("IsSimplesNacional", Header = "Simples Nacional?", Description = "Simples Nacional?", Default = false)]
        public bool IsSimplesNacional { get; set; }

        [Column("IsLucroPresumido", Header = "Lucro Presumido?", Description = "Lucro: Real ou Presumido", Default = false)]
        public bool IsLucroPresumido { get; set; }

        /// <summary>
        /// Data is a non-nullable DateTime with no Default, so a new object holds DateTime.MinValue
        /// until it is assigned.
        /// </summary>
        [Column("Data", Header = "Data", Description = "Data")]
        public DateTime Data { get; set; }

        public override string DefaultText
        {
            get
            {
                // Returns Descricao directly, so a null description gives a null display text.
                return this.Descricao;
            }
        }
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                EfdCstCofinsVO entityInstance = this;

                return ExpressionList.New<object>(() => entityInstance.Id,
                                                    () => entityInstance.Descricao);
            }
        }
    }
}
