/*
 * Maps the classification of electric-energy and telecommunication items to
 * TbCad_EFD_ClassificacaoItensEnergiaTelecomunicacao, holding a numeric code and a description of
 * up to 500 characters. DefaultText is the description alone, and DefaultTextExpressions offers
 * code then description, in that order.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table("TbCad_EFD_ClassificacaoItensEnergiaTelecomunicacao", Description = "Tabela de Cadastro de classificação de itens de energia elétrica e servicos de telecomunicações")]
    public class EfdClassificacaoItensEnergiaTelecomunicacaoVO : PelnoDexEntity
    {
        /// <summary>
        /// The key column is named cClassificacaoEnergiaTelecomunicacao, which is shorter than the
        /// table name. The nullable double Id has a protected setter, so outside code cannot assign
        /// it.
        /// </summary>
        [IncrementalKey()]
        [Column("cClassificacaoEnergiaTelecomunicacao", Header = "Código", Description = "Código de classificação de itens de energia elétrica e servicos de telecomunicações")]
        public double? Id { get; protected set; }

        [Column("Descricao", Header = "Descrição", Description = "Descrição de classificação de itens de energia elétrica e servicos de telecomunicações", Length = 500)]
        public string Descricao { get; set; }

        public override string DefaultText
        {
            get
            {
                // Unlike the CFOP entity, this has no base-text fallback, so a null description is
                // returned as null.
                return this.Descricao;
            }
        }
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                EfdClassificacaoItensEnergiaTelecomunicacaoVO entityInstance = this;

                return ExpressionList.New<object>(() => entityInstance.Id,
                                                    () => entityInstance.Descricao);
            }
        }
    }
}
