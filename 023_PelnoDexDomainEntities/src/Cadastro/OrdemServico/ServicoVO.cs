/*
 * Defines a billable service: a required description, an optional SPED code and group, a unit
 * price, commission data and a maximum sale discount. It also holds the CFOP and the ISSQN, PIS
 * and COFINS tax codes with their rates. Numbers default to zero and every tax link may be null,
 * so a new service can be saved with no tax data. It is shown by its description and listed by
 * code and description.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.OrdemServico
{
    /// <summary>
    /// Service that a service order or a service invoice bills: its price, commission, the most
    /// discount allowed on a sale, and the tax codes and rates copied to the items.
    /// </summary>
    [Table(Name = "TbCad_Servico", Description = "Tabela de Cadastro de Serviços")]
    public class ServicoVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cServico", Header = "Código", Description = "Código do Serviço")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Serviço", IsNullable = false, Length = 120)]
        public string Descricao { get; set; }

        [Column(Name = "CodigoSPED", Header = "Cód. SPED", Description = "Código do Serviço no SPED", IsNullable = true, Length = 20)]
        public string CodigoSPED { get; set; }

        [BelongsTo(Name = "cServicoGrupo", ForeignKey = "cServicoGrupo", Description = "Código do Grupo do Serviço", IsNullable = true)]
        public ServicoGrupoVO ServicoGrupo { get; set; }

        /// <summary>
        /// Defaults to zero, so an unpriced service is stored with price 0.
        /// </summary>
        [Column(Name = "ValorUnitario", Header = "Valor Unitário", Default = 0)]
        public decimal ValorUnitario { get; set; }

        [Column(Name = "ValorBaseComissao", Header = "Valor Base Comissão", Default = 0)]
        public decimal ValorBaseComissao { get; set; }

        /// <summary>
        /// A percentage, as its header says, so 5 means five percent; ValorBaseComissao sits beside
        /// it as a separate stored value.
        /// </summary>
        [Column(Name = "Comissao", Header = "Comissão (%)", Default = 0)]
        public decimal Comissao { get; set; }

        /// <summary>
        /// Also a percentage, defaulting to 0.
        /// </summary>
        [Column(Name = "DescontoMaximoNaVendaPercentual", Header = "Desconto Máximo na Venda (%)", Default = 0)]
        public decimal DescontoMaximoNaVendaPercentual { get; set; }

        [BelongsTo(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP", IsNullable = true)]
        public EfdCfopVO Cfop { get; set; }

        /// <summary>
        /// Each tax link below is nullable while its rate column defaults to 0, so a code and its
        /// rate are stored independently of each other.
        /// </summary>
        [BelongsTo(Name = "cCstIssqn", ForeignKey = "cCstIssqn", Description = "Código do CST ISSQN", IsNullable = true)]
        public EfdCstIssqnVO CstIssqn { get; set; }

        [Column(Name = "AliquotaIssqn", Header = "Alíquota ISSQN", Default = 0)]
        public decimal AliquotaIssqn { get; set; }

        [BelongsTo(Name = "cCstPis", ForeignKey = "cCstPis", Description = "Código do CST PIS", IsNullable = true)]
        public EfdCstPisVO CstPis { get; set; }

        [Column(Name = "AliquotaPis", Header = "Alíquota PIS", Default = 0)]
        public decimal AliquotaPis { get; set; }

        [BelongsTo(Name = "cCstCofins", ForeignKey = "cCstCofins", Description = "Código do CST COFINS", IsNullable = true)]
        public EfdCstCofinsVO CstCofins { get; set; }

        [Column(Name = "AliquotaCofins", Header = "Alíquota COFINS", Default = 0)]
        public decimal AliquotaCofins { get; set; }

        [Column(Name = "IsInativo", Header = "Inativo?", Description = "Serviço Inativo?", Default = false)]
        public bool IsInativo { get; set; }

        /// <summary>
        /// No fallback: a null Descricao gives a null text.
        /// </summary>
        public override string DefaultText => Descricao;

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Typed local copy of this; the lambdas capture it, and the list puts code before
                // description.
                ServicoVO entity = this;
                return new Expression<Func<object>>[]
                {
                    () => entity.Id,
                    () => entity.Descricao
                }.ToList();
            }
        }
    }
}
