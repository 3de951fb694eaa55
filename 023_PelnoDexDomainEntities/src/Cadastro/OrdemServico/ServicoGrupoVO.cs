/*
 * Maps one row of TbCad_ServicoGrupo: a service group with an incremental numeric code and a
 * required description of at most 60 characters. It overrides the base entity's default display
 * members so that the description serves as its display text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.OrdemServico
{
    [Table(Name = "TbCad_ServicoGrupo", Description = "Tabela de Grupos de Serviço")]
    public class ServicoGrupoVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cServicoGrupo", Header = "Código", Description = "Código do Grupo do Serviço")]
        public Double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Grupo do Serviço", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        [Column(Name = "DataAlteracao", Header = "Data Alteração", Description = "Data da Alteração do Cadastro", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime? DataAlteracao { get; set; }

        #region PelnoDexEntity Members

        public override string DefaultText
        {
            get
            { 
                return Descricao;
            }
        }


        /// <summary>
        /// The result is an array of lambda expressions turned into a list, one for the code and
        /// one for the description. They capture the local variable entity, so each expression
        /// reads this instance's current property value when it is evaluated.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                ServicoGrupoVO entity = this;
                    return new Expression<Func<object>>[]
                    {
                        () => entity.Id,
                        () => entity.Descricao
                    }.ToList();
            }
        }

        #endregion
    }
}
