/*
 * Grid payload extended with decimal summary totals for contas a receber, such as Vencidas,
 * Vencer, VenceHoje, Juros, Multa, Emitidas, Recebidas, EmAberto, capital and with-interest
 * totals, and three document figures.
 */
using System.Web;
using PelnoDex.Web.ViewModels.Generic;

namespace PelnoDex.Web.ViewModels.Operacoes.ContasReceber
{
    /// <summary>
    /// Resumo de Contas a Receber no datagrid
    /// </summary>
    public class ContasReceberResumoUcGridPanelViewModel : UcGridPanelViewModel
    {
        #region Propriedades

        public decimal Vencidas { get; set; }
        public decimal Vencer { get; set; }
        public decimal VenceHoje { get; set; }
        public decimal Juros { get; set; }
        public decimal Multa { get; set; }
        public decimal Emitidas { get; set; }
        public decimal Recebidas { get; set; }
        public decimal EmAberto { get; set; }
        public decimal TotalCapital { get; set; }
        public decimal TotalComJuros { get; set; }
        public decimal Documento1 { get; set; }
        public decimal Documento2 { get; set; }
        public decimal Documento3 { get; set; }
        /// <summary>
        /// The two limits are nullable, so they can be absent, while every other total defaults to
        /// zero.
        /// </summary>
        public decimal? LimiteTotal { get; set; }
        public decimal? LimiteDisponivel { get; set; }
        #endregion
    }
}
