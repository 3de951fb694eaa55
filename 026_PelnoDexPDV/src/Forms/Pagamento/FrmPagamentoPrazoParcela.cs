/*
 * Shows a modal dialog where the user reviews or edits the installment list for a deferred
 * payment. When the caller passes an empty list, the static helper first fills it with a default
 * schedule, built from the billing record when one is given or otherwise from the payment form,
 * amount and installment count. The edited list goes back through the ref parameter. The
 * constructor relabels the document-number field and makes the due date mandatory.
 */
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Pagamento
{
    public class FrmPagamentoPrazoParcela : FrmPagamentoGeraParcela
    {
        public static bool PreencherParcelas(
            FrmPagamento owner,
            FinanceiroFormaPagamentoVO formaPagamento,
            decimal valorPagamento,
            int? quantidadeParcelas,
            Domain.Entities.Operacao.Venda.AtendimentoFaturamentoTempVO atendimentoFaturamento,
            ref IList<PagamentoParcelaBusinessArgs> parcelas)
        {
            // A non-null billing record chooses the generation source and is passed to the base
            // form as a flag.
            var isFaturamento = atendimentoFaturamento != null;

            // Only a non-null empty list is regenerated: a null list gives null == 0, which is
            // false, so null reaches the dialog unchanged.
            if (parcelas?.Count == 0)
            {
                // The non-billing path reads quantidadeParcelas.Value, so a null count throws
                // InvalidOperationException there.
                if (isFaturamento)
                    parcelas = FinanceiroContasReceberBusiness.GerarParcelas(atendimentoFaturamento);
                else
                    parcelas = FinanceiroContasReceberBusiness.GerarParcelas(formaPagamento, valorPagamento, quantidadeParcelas.Value);
            }

            using var f = new FrmPagamentoPrazoParcela(formaPagamento, valorPagamento, parcelas, isFaturamento)
            {
                Title = owner.Title
            };

            // On cancel the caller's list is cleared in place, so it ends up empty and the method
            // returns false.
            if (f.ShowDialog(owner) == DialogResult.OK)
                parcelas = f.Parcelas;
            else
                parcelas?.Clear();

            return parcelas?.Count > 0;
        }

        public FrmPagamentoPrazoParcela(FinanceiroFormaPagamentoVO formaPagamento, decimal valorPagamento, IList<PagamentoParcelaBusinessArgs> parcelas, bool isFaturamento)
           : base(formaPagamento, valorPagamento, parcelas, isFaturamento)
        {
            LblNumeroDocumento.Text = "Nr. Documento:";
            // Registers the due-date box, with its label, as a required field.
            controleObrigatorioBuilder.Add(TxtVencimento, LblVencimento);
        }
    }
}
