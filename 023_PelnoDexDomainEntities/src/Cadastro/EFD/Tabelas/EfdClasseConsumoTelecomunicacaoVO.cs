/*
 * Maps a consumption class for telecommunication services to
 * TbCad_EFD_ClasseConsumoTelecomunicacao, with a numeric code and a description of up to 500
 * characters. DefaultText shows the description alone, and DefaultTextExpressions lists the code
 * followed by the description.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table("TbCad_EFD_ClasseConsumoTelecomunicacao", Description = "Tabela de Cadastro de Classe de consumo de Serviços de Telecomunicações")]
    public class EfdClasseConsumoTelecomunicacaoVO : PelnoDexEntity
    {
        /// <summary>
        /// The key is a nullable double whose setter is protected. It is null on a new object, and
        /// only the class or a subclass can assign it.
        /// </summary>
        [IncrementalKey()]
        [Column("cClasseConsumoTelecomunicacao", Header = "Código", Description = "Código da Classe de consumo de Serviços de Telecomunicações")]
        public double? Id { get; protected set; }

        [Column("Descricao", Header = "Descrição", Description = "Descrição da Classe de Cosumo de Serviços de Telecomunicações", Length = 500)]
        public string Descricao { get; set; }

        public override string DefaultText
        {
            get
            {
                // Returns Descricao unchanged, including when it is null, with no base-text
                // fallback.
                return this.Descricao;
            }
        }
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                EfdClasseConsumoTelecomunicacaoVO entityInstance = this;

                return ExpressionList.New<object>(() => entityInstance.Id,
                                                    () => entityInstance.Descricao);
            }
        }
    }
}
