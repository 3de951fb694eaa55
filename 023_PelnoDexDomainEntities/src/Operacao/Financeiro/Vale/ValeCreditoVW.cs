/*
 * Reads vale crédito rows from the VwOpr_FinanceiroValeCredito view, whose SQL comes from the
 * named resource. Every ValeCreditoVO column is inherited, and ValorRestante is added.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts.Persistence;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Vale
{
    /// <summary>
    /// VwOpr_FinanceiroValeCredito
    /// </summary>
    [Table(Name = "VwOpr_FinanceiroValeCredito", Description = "View de Vale Crédito", IsView = true, Resource = "View.VwOpr_FinanceiroValeCredito.sql")]
    public class ValeCreditoVW : ValeCreditoVO, IPersisted, IManagedEntity
    {
        #region Atributos
        /// <summary>
        /// No code here computes ValorRestante. Its value comes only from the view's result.
        /// </summary>
        [Column(Name = "ValorRestante", Header = "Valor Restante", Description = "Valor restantante disponível no Vale")]
        public decimal ValorRestante { get; set; }
        #endregion
    }
}
