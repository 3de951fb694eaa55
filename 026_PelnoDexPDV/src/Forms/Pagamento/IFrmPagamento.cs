/*
 * Payment-dialog contract: both overloads take an owner window and a subtotal, report the outcome
 * as a bool, and output business arguments.
 */
using System.Windows.Forms;
using PelnoDex.PDV.BusinessArgs;

namespace PelnoDex.PDV.Forms.Pagamento
{
    public interface IFrmPagamento
    {
        bool EfetuarPagamento(IWin32Window owner, decimal subTotal, out EfetuaPagamentoBusinessArgs args);
        /// <summary>
        /// Adds a valorRestante amount next to the subtotal.
        /// </summary>
        bool EfetuarPagamento(IWin32Window owner, decimal subTotal, decimal valorRestante, out EfetuaPagamentoBusinessArgs args);
    }
}
