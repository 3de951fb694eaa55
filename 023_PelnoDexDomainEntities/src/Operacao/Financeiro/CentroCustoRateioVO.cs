/*
 * Maps one cost-center apportionment row. It assigns a Valor to a FinanceiroCentroCustoVO under a
 * RegistroFinanceiroVO, and records the UsuarioVO and DataHora of the entry.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro
{
    /// <summary>
    /// TbFin_CentroCustoRateio
    /// </summary>
    [Table(Name = "TbFin_CentroCustoRateio", Description = "Tabela de Rateio de Centro de Custo")]
    public class CentroCustoRateioVO : PelnoDexEntity
    {
        #region Atributos
        /// <summary>
        /// Id has a protected setter, so code outside this type and its subclasses cannot assign
        /// the key. Because it is nullable, a new instance starts with no key value.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cCentroCustoRateio", Header = "Código")]
        public double? Id { get; protected set; }

        [BelongsTo(Name = "cRegistroFinanceiro", ForeignKey = "cRegistroFinanceiro")]
        public RegistroFinanceiroVO RegistroFinanceiro { get; set; }

        [Column(Name = "Valor")]
        public decimal Valor { get; set; }

        [BelongsTo(Name = "cCentroCusto", ForeignKey = "cCentroCusto")]
        public FinanceiroCentroCustoVO CentroCusto { get; set; }

        /// <summary>
        /// IsOnlyDatePart = false keeps the time of day in DataHora along with the date.
        /// </summary>
        [Column(Name = "DataHora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }
        #endregion
    }
}
