using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Web.IntegratorBusiness;
using Safe.Domain.Entities.Operacao.NFe;
using FinanceiroCentroCustoVO = Safe.Domain.Entities.Cadastro.Financeiro.FinanceiroCentroCustoVO;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class SafeImporter : Importer
    {
        /// <summary>
        /// An invoice the PDV started earlier is taken up again for the sale: its voided mark,
        /// left by a cancelled sale, no longer applies.
        /// </summary>
        private static void SetNFeInvoiceCancelationEventTo(SafeNotaFiscalPropriaVO notaFiscalPropria)
        {
            notaFiscalPropria.NFeInutilizada = false;
        }

        /// <summary>
        /// Finds the cash account that takes the counter-entry of a withdrawal, with its cost
        /// centre: the withdrawal's treasury when it names one, else the register's current
        /// closing when the cost centre calls for a cash counter-entry (type "T"). The cost centre
        /// of the counter-entry is the inverse centre when the centre has one, else the centre.
        /// </summary>
        private static bool SangriaComTesouraria(IEntityManager em, EcfLancamentoNaoFiscalVO sangria, double centroCustoId, out double? caixaContaTesouraria, out double? centroCustoTesouraria)
        {
            caixaContaTesouraria = null;
            centroCustoTesouraria = null;

            FinanceiroCentroCustoVO centroCusto = SafeIntegratorBusiness.GetCentroCusto(em, centroCustoId);
            double? centroCustoInverso = centroCusto == null ? (double?)null : centroCusto.CustoInverso > 0.0 ? centroCusto.CustoInverso : centroCustoId;

            if (sangria.Tesouraria?.Id.HasValue ?? false)
            {
                caixaContaTesouraria = sangria.Tesouraria.Id;
                centroCustoTesouraria = centroCustoInverso;
                return true;
            }

            if (SafeIntegratorBusiness.IsLancarContraPartidaCaixa(centroCusto))
            {
                caixaContaTesouraria = SafeIntegratorBusiness.GetCaixaFechamentoId(em, sangria.Registradora.Id);
                centroCustoTesouraria = centroCustoInverso;
                return true;
            }

            return false;
        }
    }
}
