/*
 * Grid payload extended with decimal registradora balances: one SaldoTipo value per kind
 * (Dinheiro, Duplicata, Boleto, Cheque, Cartao, Credito, Vale, Pix), plus credit, debit and total
 * balances.
 */
using System.Web;
using PelnoDex.Web.ViewModels.Generic;

namespace PelnoDex.Web.ViewModels.Operacoes.Registradora
{
    public class RegistradoraResumoUcGridPanelViewModel : UcGridPanelViewModel
    {
        #region PROPRIEDADES

        public decimal SaldoTipoDinheiro { get; set; }
        public decimal SaldoTipoDuplicata { get; set; }
        public decimal SaldoTipoBoleto { get; set; }
        public decimal SaldoTipoCheque { get; set; }
        public decimal SaldoTipoCartao { get; set; }
        public decimal SaldoTipoCredito { get; set; }
        public decimal SaldoTipoVale { get; set; }
        public decimal SaldoTipoPix { get; set; }
        public decimal SaldoCredito { get; set; }
        public decimal SaldoDebito { get; set; }
        /// <summary>
        /// SaldoTotal is only carried here; nothing in this class computes it from the other
        /// balances.
        /// </summary>
        public decimal SaldoTotal { get; set; }
        
        #endregion PROPRIEDADES
    }
}
