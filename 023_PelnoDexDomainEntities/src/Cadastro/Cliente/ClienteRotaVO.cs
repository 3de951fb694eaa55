/*
 * Maps a customer route record with an incremental code, a required description of up to 60
 * characters and a commission percentage. DefaultText shows the description.
 * DefaultTextExpressions hands out the code and description as expression trees, so other code can
 * inspect the property paths as well as evaluate them.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using System.Collections.Generic;

namespace PelnoDex.Domain.Entities.Cadastro.Cliente
{
    [Table(Name = "TbCad_ClienteRota", Description = "Tabela de Cadastro de Rotas de Cliente")]
    public class ClienteRotaVO : PelnoDexEntity
    {
        [IncrementalKey, Column(Name = "cClienteRota", Header = "Código", Description = "Código da Rota do do Cliente")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Rota do Cliente", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        /// <summary>
        /// Decimal with a column default of 0; nothing in this class limits it to a 0–100 range.
        /// </summary>
        [Column(Name = "PercentualComissao", Header = "Comissão(%)", Description = "Percentual de Comissão", Default = 0)]
        public decimal PercentualComissao { get; set; }

        public override string DefaultText
        {
            get
            {
                return Descricao;
            }
        }

        public override IEnumerable<Expression<Func<Object>>> DefaultTextExpressions
        {
            get
            {
                // The lambdas capture this local, so each tree reaches Id or Descricao through a
                // captured variable; a fresh collection is built on every get, with Id first and
                // Descricao second.
                var entityInstance = this;
                return (ICollection<Expression<Func<object>>>)ExpressionList.New(
                    () => entityInstance.Id,
                    () => entityInstance.Descricao);
            }
        }

    }
}
