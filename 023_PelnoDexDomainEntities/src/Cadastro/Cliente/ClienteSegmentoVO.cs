/*
 * Maps a customer segment record with an incremental code and a required description of up to 60
 * characters. DefaultText returns the description, and DefaultTextExpressions returns trees that
 * name the code and then the description.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;
using System.Linq;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using System.Collections.Generic;

namespace PelnoDex.Domain.Entities.Cadastro.Cliente
{
    [Table(Name = "TbCad_ClienteSegmento", Description = "Tabela de Cadastro de Segmentos de Cliente")]
    public class ClienteSegmentoVO : PelnoDexEntity
    {
        [IncrementalKey, Column(Name = "cClienteSegmento", Header = "Código", Description = "Código do Segmento do Cliente")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Segmento do Cliente", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        public override string DefaultText
        {
            get
            {
                return Descricao;
            }
        }

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Each get builds a new two-item List from the array, so a caller that changes it
                // does not affect later calls. The trees are not evaluated here, so a null
                // Descricao raises nothing at this point.
                var entity = this;
                return new Expression<Func<object>>[]
                {
                    () => entity.Id,
                    () => entity.Descricao,
                }.ToList();
            }
        }

    }
}
