/*
 * Opens the instalment editor for cheque payments, first generating a default list when the caller
 * passes an empty one. Service payments build their instalments from the billing record, and other
 * payments split the amount by the requested count. The inherited editor then edits that list.
 * Only a confirmed result with at least one instalment counts as success.
 */
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Gui.Forms;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Pagamento
{
    public class FrmPagamentoChequeParcela : FrmPagamentoGeraParcela
    {
        public static bool PreencherParcelas(FrmPagamento owner,
            FinanceiroFormaPagamentoVO formaPagamento, decimal valorPagamento, int? quantidadeParcelas,
            AtendimentoFaturamentoTempVO atendimentoFaturamento,
            ref IList<PagamentoParcelaBusinessArgs> parcelas)
        {
            // A non-null billing record marks a service payment and selects both the generator and
            // the editor's isFaturamento mode.
            bool isAtendimento = (atendimentoFaturamento != null);

            // Generates only for a non-null, empty list; a null list or one that already has
            // entries goes to the editor unchanged.
            if (parcelas?.Count == 0)
            {
                if (isAtendimento)
                {
                    parcelas = FinanceiroContasReceberBusiness.GerarChequeParcelas(atendimentoFaturamento);
                }
                else
                {
                    // Requires quantidadeParcelas to have a value on this path, since .Value
                    // throws otherwise.
                    parcelas = FinanceiroContasReceberBusiness.GerarParcelas(formaPagamento, valorPagamento, quantidadeParcelas.Value);
                }
            }

            using (var frm = new FrmPagamentoChequeParcela(formaPagamento, valorPagamento, parcelas, isAtendimento))
            {
                frm.Title = owner.Title;
                if (frm.ShowDialog(owner) == DialogResult.OK)
                {
                    parcelas = frm.Parcelas;
                }
                else
                {
                    // On cancel, clears the list in place, so the caller's list object is emptied
                    // too.
                    parcelas?.Clear();
                }
            }
            // A null list gives null > 0, which is false.
            return parcelas?.Count > 0;
        }

        public FrmPagamentoChequeParcela(
            FinanceiroFormaPagamentoVO formaPagamento, decimal valorPagamento,
            IList<PagamentoParcelaBusinessArgs> parcelas,
            bool isFaturamento)
            : base(formaPagamento, valorPagamento, parcelas, isFaturamento)
        {
            LblNumeroDocumento.Text = "Nr. Cheque:"; 
            // Makes the cheque number and the due date mandatory before the editor accepts an
            // instalment.
            controleObrigatorioBuilder
                .Add(TxtNumeroDocumento, LblNumeroDocumento)
                .Add(TxtVencimento, LblVencimento);
        }

    }
}
