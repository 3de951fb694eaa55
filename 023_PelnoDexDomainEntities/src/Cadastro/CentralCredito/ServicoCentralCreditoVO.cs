/*
 * Maps a central-credit service to TbCad_ServicoCentralCredito with a generated key, a description
 * of up to 100 characters, decimal commission and price values that default to 0, and an Inativo
 * flag. Descricao is the display text, and Id and Descricao are exposed as expressions.
 * ServicoCentralCreditoVW reads a view through these same mappings.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.CentralCredito
{
    [Table(
        Name = "TbCad_ServicoCentralCredito",
        Description = "Tabela de Cadastro de Serviços da Central de Crédito"
    )]
    public class ServicoCentralCreditoVO : PelnoDexEntity
    {
        #region Propriedades

        /// <summary>
        /// A protected setter limits assignment of Id to this class and its subclasses.
        /// </summary>
        [IncrementalKey()]
        [Column(
            Name = "cServicoCentralCredito",
            Header = "Código"
        )]
        public double? Id { get; protected set; }

        [Column(
            Name = "Descricao",
            Header = "Descrição",
            Length = 100
        )]
        public String Descricao { get; set; }

        /// <summary>
        /// Comissao and Preco are Decimal rather than double, so amounts such as 0.1 keep exact
        /// decimal digits in arithmetic.
        /// </summary>
        [Column(
            Name = "Comissao",
            Header = "Comissão",
            Default = 0
        )]
        public Decimal Comissao { get; set; }

        [Column(
            Name = "Preco",
            Header = "Preço",
            Default = 0
        )]
        public Decimal Preco { get; set; }

        [Column(
            Name = "Inativo",
            Header = "Inativo",
            Default = false
        )]
        public Boolean Inativo { get; set; }

        #endregion Propriedades

        #region Metodos

        /// <summary>
        /// The base text is used only when Descricao is null.
        /// </summary>
        public override String DefaultText => Descricao ?? base.DefaultText;

        public override IEnumerable<Expression<Func<Object>>> DefaultTextExpressions
        {
            get
            {
                // Capturing this local gives both expression bodies a member access on the current
                // instance.
                ServicoCentralCreditoVO entityInstance = this;

                return Veltatec.Data.Framework.Criteria.ExpressionList.New<Func<Object>>(
                    () => entityInstance.Id,
                    () => entityInstance.Descricao
                );
            }
        }

        #endregion Metodos
    }
}
