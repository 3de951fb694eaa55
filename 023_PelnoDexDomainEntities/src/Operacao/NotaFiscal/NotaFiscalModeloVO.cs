/*
 * Maps the invoice model table to an entity with a string code, a description, an optional species
 * and six boolean flags, each defaulting to false. Its display text is the description, or the
 * base entity's text when the description is null. Its default text expressions give the code
 * first, then the description.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal
{
    /// <summary>
    /// Each instance is one row of TbCad_NotaFiscalModelo, keyed by Id, which is a string even
    /// though it is marked as an incremental key.
    /// </summary>
    [Table(Name = "TbCad_NotaFiscalModelo", Description = "Tabela de Modelos de Notas Fiscais")]
    public class NotaFiscalModeloVO : PelnoDexEntity
    {
        /// <summary>
        /// Código
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cNotaFiscalModelo", Header = "Código", Description = "Código do Modelo")]
        public string Id { get; set; }

        /// <summary>
        /// Descrição
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Modelo", Length = 200)]
        public string Descricao { get; set; }

        /// <summary>
        /// The six flags below are independent columns, and nothing in this class stops more than
        /// one from being true at once.
        /// </summary>
        [Column(Name = "IsPropria", Header = "Nota Própria?", Description = "Nota Própria?", Default = false)]
        public bool IsPropria { get; set; }

        [Column(Name = "IsFornecedor", Header = "Nota de Fornecedor?", Description = "Nota de Fornecedor?", Default = false)]
        public bool IsFornecedor { get; set; }

        [Column(Name = "IsServico", Header = "Nota de Serviço?", Description = "Nota de Serviço?", Default = false)]
        public bool IsServico { get; set; }

        [Column(Name = "IsEnergia", Header = "Nota de Energia?", Description = "Nota de Energia?", Default = false)]
        public bool IsEnergia { get; set; }

        [Column(Name = "IsTelecomunicacao", Header = "Nota de Telecomunicação?", Description = "Nota de Telecomunicação?", Default = false)]
        public bool IsTelecomunicacao { get; set; }

        [Column(Name = "IsTransporte", Header = "Nota de Transporte?", Description = "Nota de Transporte?", Default = false)]
        public bool IsTransporte { get; set; }

        /// <inheritdoc />
        [Column(Name = "Especie", Header = "Espécie", Description = "Espécie do Modelo", Length = 20, IsNullable = true)]
        public string Especie { get; set; }

        /// <inheritdoc />
        public override string DefaultText { get { return this.Descricao ?? base.DefaultText; } }

        /// <inheritdoc />
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The lambdas capture this local, so evaluating them reads the instance's current
                // Id and Descricao, not values copied when the getter ran.
                NotaFiscalModeloVO entityInstance = this;

                // Each read of the property builds a new list, with the code first and the
                // description second.
                return ExpressionList.New<Func<object>>
                (
                    () => entityInstance.Id,
                    () => entityInstance.Descricao
                );
            }
        }
    }
}
