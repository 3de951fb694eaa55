/*
 * Maps a customer type record with an incremental code and a required description of up to 60
 * characters. DefaultText returns the description, and DefaultTextExpressions returns trees for
 * the code and the description, in that order.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Linq.Expressions;
using System.Linq;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using System.Collections.Generic;

namespace PelnoDex.Domain.Entities.Cadastro.Cliente
{
    [Table(Name = "TbCad_ClienteTipo", Description = "Tabela de Cadastro de Tipo de Clientes")]
    public class ClienteTipoVO : PelnoDexEntity
    {
        [IncrementalKey, Column(Name = "cClienteTipo", Header = "Código", Description = "Código do Tipo do Cliente")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Tipo do Cliente", IsNullable = false, Length = 60)]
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
                // A new List is made on every get, and the captured local ties both trees to this
                // instance; nothing is evaluated until a consumer compiles or reads them.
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
