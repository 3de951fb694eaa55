/*
 * Records credit entries in cash accounts, as PdvVendaPagamentoDinheiroVO rows, for Pix and
 * deposit payments on sales (PdvVendaVO) and service orders (PdvOsVO), and for title receipts and
 * phone recharges drawn from an EcfLancamentoNaoFiscalVO. Each Lancar method builds one entity
 * from its source record and arguments, then passes it to em.Save together with lambdas naming the
 * properties it set. The methods are static and keep no state of their own; persistence goes
 * through the IEntityManager the caller supplies. ChecarSeRecebimentoTituloLancCaixaContaExiste
 * queries on the same fields that LancarRecebimentoTituloLancCaixaConta writes, so it can find a
 * receipt entry already saved with those inputs.
 */
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using System;
using System.Linq.Expressions;
using Safe.Domain.Entities.Cadastro.Financeiro;
using Safe.Domain.Entities.Operacao.OS;
using Safe.Domain.Entities.Operacao.Venda;
namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class SafeIntegratorBusiness
    {
        /// <summary>
        /// Credits a sale's Pix payment to conta. It is the only method here that stores
        /// EndToEndIdPix.
        /// </summary>
        public static void LancarVendaPixContaSafe(IEntityManager em, PdvVendaVO vendaSafe, CaixaContaVO conta, double centroCustoId, decimal valorCredito, string obs, double? aberturaId, double codPix, string idePix, string endToEndIdPix)
        {
            // The COO is converted before anything is built. A value that cannot become an int
            // makes Convert.ToInt32 throw, so nothing is saved.
            var numCooInt = Convert.ToInt32(vendaSafe.NumCoo);
            // CaixaOrigem is the sale's own cash account and CaixaConta is the receiving account.
            // Data keeps only the calendar day of the sale, so 14:35 on a given day is stored as
            // midnight of that day.
            var lancCaixaContaSafe = new PdvVendaPagamentoDinheiroVO
            {
                CaixaConta = (double)conta.Id,
                CaixaOrigem = vendaSafe.CaixaConta,
                CentroCusto = centroCustoId,
                NumeroDocumento = FormatNumCoo(numCooInt),
                Data = vendaSafe.Data.Date,
                ValorCredito = valorCredito,
                Observacoes = obs,
                NumCoo = numCooInt,
                AberturaPdv = aberturaId,
                Venda = vendaSafe.Id,
                CodPix = codPix,
                IdePix = idePix,
                EndToEndIdPix = endToEndIdPix,
                Usuario = vendaSafe.Usuario
            };
            // The lambda list matches the initializer property for property. A property added to
            // the entity above should also be listed here.
            em.Save(lancCaixaContaSafe,
                () => lancCaixaContaSafe.CaixaConta,
                () => lancCaixaContaSafe.CaixaOrigem,
                () => lancCaixaContaSafe.CentroCusto,
                () => lancCaixaContaSafe.NumeroDocumento,
                () => lancCaixaContaSafe.Data,
                () => lancCaixaContaSafe.ValorCredito,
                () => lancCaixaContaSafe.Observacoes,
                () => lancCaixaContaSafe.NumCoo,
                () => lancCaixaContaSafe.AberturaPdv,
                () => lancCaixaContaSafe.Venda,
                () => lancCaixaContaSafe.CodPix,
                () => lancCaixaContaSafe.IdePix,
                () => lancCaixaContaSafe.EndToEndIdPix,
                () => lancCaixaContaSafe.Usuario);
        }

        /// <summary>
        /// Same as the sale Pix entry, but it links the entry through OS instead of Venda. It takes
        /// the date from DataF and sets neither Usuario nor EndToEndIdPix.
        /// </summary>
        public static void LancarOsPixContaSafe(IEntityManager em, PdvOsVO osSafe, CaixaContaVO conta, double centroCustoId, decimal valorCredito, string obs, double? aberturaId, double codPix, string idePix)
        {
            var numCooInt = Convert.ToInt32(osSafe.NumCoo);
            var lancCaixaContaSafe = new PdvVendaPagamentoDinheiroVO
            {
                CaixaConta = (double)conta.Id,
                CaixaOrigem = osSafe.CaixaConta,
                CentroCusto = centroCustoId,
                NumeroDocumento = FormatNumCoo(numCooInt),
                Data = osSafe.DataF.Date,
                ValorCredito = valorCredito,
                Observacoes = obs,
                NumCoo = numCooInt,
                AberturaPdv = aberturaId,
                OS = osSafe.Id,
                CodPix = codPix,
                IdePix = idePix
            };
            // Unlike the sale Pix save, this list has no Usuario or EndToEndIdPix, matching the
            // initializer above.
            em.Save(lancCaixaContaSafe,
                () => lancCaixaContaSafe.CaixaConta,
                () => lancCaixaContaSafe.CaixaOrigem,
                () => lancCaixaContaSafe.CentroCusto,
                () => lancCaixaContaSafe.NumeroDocumento,
                () => lancCaixaContaSafe.Data,
                () => lancCaixaContaSafe.ValorCredito,
                () => lancCaixaContaSafe.Observacoes,
                () => lancCaixaContaSafe.NumCoo,
                () => lancCaixaContaSafe.AberturaPdv,
                () => lancCaixaContaSafe.OS,
                () => lancCaixaContaSafe.CodPix,
                () => lancCaixaContaSafe.IdePix);
        }

        /// <summary>
        /// Deposit counterpart of the sale Pix entry: the same fields, including Usuario, but none
        /// of the Pix identifiers.
        /// </summary>
        public static void LancarVendaDepositoContaSafe(IEntityManager em, PdvVendaVO vendaSafe, CaixaContaVO conta, double centroCustoId, decimal valorCredito, string obs, double? aberturaId)
        {
            var numCooInt = Convert.ToInt32(vendaSafe.NumCoo);
            var lancCaixaContaSafe = new PdvVendaPagamentoDinheiroVO
            {
                CaixaConta = (double)conta.Id,
                CaixaOrigem = vendaSafe.CaixaConta,
                CentroCusto = centroCustoId,
                NumeroDocumento = FormatNumCoo(numCooInt),
                Data = vendaSafe.Data.Date,
                ValorCredito = valorCredito,
                Observacoes = obs,
                NumCoo = numCooInt,
                AberturaPdv = aberturaId,
                Venda = vendaSafe.Id,
                Usuario = vendaSafe.Usuario
            };
            // The listed properties match the deposit initializer, so the saved entry carries no
            // CodPix or IdePix.
            em.Save(lancCaixaContaSafe,
                () => lancCaixaContaSafe.CaixaConta,
                () => lancCaixaContaSafe.CaixaOrigem,
                () => lancCaixaContaSafe.CentroCusto,
                () => lancCaixaContaSafe.NumeroDocumento,
                () => lancCaixaContaSafe.Data,
                () => lancCaixaContaSafe.ValorCredito,
                () => lancCaixaContaSafe.Observacoes,
                () => lancCaixaContaSafe.NumCoo,
                () => lancCaixaContaSafe.AberturaPdv,
                () => lancCaixaContaSafe.Venda,
                () => lancCaixaContaSafe.Usuario);
        }

        /// <summary>
        /// Deposit entry for a service order. It is dated by DataF, linked through OS, and has no
        /// Usuario or Pix fields.
        /// </summary>
        public static void LancarOsDepositoContaSafe(IEntityManager em, PdvOsVO osSafe, CaixaContaVO conta, double centroCustoId, decimal valorCredito, string obs, double? aberturaId)
        {
            var numCooInt = Convert.ToInt32(osSafe.NumCoo);
            var lancCaixaContaSafe = new PdvVendaPagamentoDinheiroVO
            {
                CaixaConta = (double)conta.Id,
                CaixaOrigem = osSafe.CaixaConta,
                CentroCusto = centroCustoId,
                NumeroDocumento = FormatNumCoo(numCooInt),
                Data = osSafe.DataF.Date,
                ValorCredito = valorCredito,
                Observacoes = obs,
                NumCoo = numCooInt,
                AberturaPdv = aberturaId,
                OS = osSafe.Id
            };
            em.Save(lancCaixaContaSafe,
                () => lancCaixaContaSafe.CaixaConta,
                () => lancCaixaContaSafe.CaixaOrigem,
                () => lancCaixaContaSafe.CentroCusto,
                () => lancCaixaContaSafe.NumeroDocumento,
                () => lancCaixaContaSafe.Data,
                () => lancCaixaContaSafe.ValorCredito,
                () => lancCaixaContaSafe.Observacoes,
                () => lancCaixaContaSafe.NumCoo,
                () => lancCaixaContaSafe.AberturaPdv,
                () => lancCaixaContaSafe.OS);
        }

        #region Recebimento de Titulo
        /// <summary>
        /// Credits a title receipt to the register account of the non-fiscal entry, keyed by
        /// baixaId. Unlike the sale and OS methods, it sets no CaixaOrigem, and the caller supplies
        /// the COO already as an int.
        /// </summary>
        public static void LancarRecebimentoTituloLancCaixaConta(IEntityManager em, EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, double baixaId, int numCoo, double centroCustoId, decimal valor, string obs, double? codPix, string idePix)
        {
            // AberturaPdv becomes null when the entry has no Abertura, because of the ?. operator.
            // Venda is set to null explicitly and also listed in the save below, so the link to a
            // sale is written as empty rather than left out.
            var lancCaixaContaSafe = new PdvVendaPagamentoDinheiroVO
            {
                CaixaConta = lancamentoNaoFiscal.Registradora.Id,
                CentroCusto = centroCustoId,
                NumeroDocumento = FormatNumCoo(numCoo),
                Data = lancamentoNaoFiscal.DataHora.Date,
                ValorCredito = valor,
                Observacoes = obs,
                NumCoo = numCoo,
                AberturaPdv = lancamentoNaoFiscal.Abertura?.RegistradoraAberturaGestorId,
                Venda = null,
                BaixaId = baixaId,
                CodPix = codPix,
                IdePix = idePix
            };
            // CodPix and IdePix are listed even when null, since in this method they are nullable
            // and optional.
            em.Save(lancCaixaContaSafe,
                () => lancCaixaContaSafe.CaixaConta,
                () => lancCaixaContaSafe.CentroCusto,
                () => lancCaixaContaSafe.NumeroDocumento,
                () => lancCaixaContaSafe.Data,
                () => lancCaixaContaSafe.ValorCredito,
                () => lancCaixaContaSafe.Observacoes,
                () => lancCaixaContaSafe.NumCoo,
                () => lancCaixaContaSafe.AberturaPdv,
                () => lancCaixaContaSafe.Venda,
                () => lancCaixaContaSafe.BaixaId,
                () => lancCaixaContaSafe.CodPix,
                () => lancCaixaContaSafe.IdePix);
        }

        /// <summary>
        /// Returns true when an entry matching the register account, cost centre, day, baixaId, COO
        /// and credit value already exists. Observacoes, NumeroDocumento and the Pix fields are not
        /// compared.
        /// </summary>
        public static bool ChecarSeRecebimentoTituloLancCaixaContaExiste(IEntityManager em, EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, double baixaId, int numCoo, double centroCustoId, decimal valor)
        {
            // The empty instance only serves as the target for the property expressions in the
            // criteria and the query. Its values are never read.
            var lancCaixaContaSafe = new PdvVendaPagamentoDinheiroVO();
            // Data is compared with DataHora.Date, which matches the midnight value that
            // LancarRecebimentoTituloLancCaixaConta stores.
            var criteria = DetachedCriteria.New(() => lancCaixaContaSafe.CaixaConta == lancamentoNaoFiscal.Registradora.Id,
                                                () => lancCaixaContaSafe.CentroCusto == centroCustoId,
                                                () => lancCaixaContaSafe.Data == lancamentoNaoFiscal.DataHora.Date,
                                                () => lancCaixaContaSafe.BaixaId == baixaId,
                                                () => lancCaixaContaSafe.NumCoo == numCoo,
                                                () => lancCaixaContaSafe.ValorCredito == valor);
            // The opening filter is added only when an opening id is present. When Abertura is
            // missing, entries with any AberturaPdv, null or not, can match.
            if (lancamentoNaoFiscal.Abertura?.RegistradoraAberturaGestorId != null)
            {
                criteria.Add(() => lancCaixaContaSafe.AberturaPdv == lancamentoNaoFiscal.Abertura.RegistradoraAberturaGestorId);
            }
            // Only Id is selected, with bounds 0 and 1, so at most one row is fetched just to test
            // for existence.
            return DataUtils.Any(em, em.Query(lancCaixaContaSafe, ExpressionList.New(() => lancCaixaContaSafe.Id), criteria, 0, 1));
        }
        #endregion

        #region Recarga Celular
        /// <summary>
        /// Credits a phone recharge to the register account. It uses the COO of the non-fiscal
        /// entry itself and builds the observation text here, for example "Recarga Celular Pre No.:
        /// 123" for tipo "Pre" and COO 123.
        /// </summary>
        public static void LancarRecargaLancCaixaContaSafe(IEntityManager em, EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, double centroCustoId, decimal valor, string tipo)
        {
            // NumCOO is used directly, with no conversion step as in the sale and OS methods.
            var numCoo = lancamentoNaoFiscal.NumCOO;
            var lancCaixaContaSafe = new PdvVendaPagamentoDinheiroVO
            {
                CaixaConta = lancamentoNaoFiscal.Registradora.Id,
                CentroCusto = centroCustoId,
                NumeroDocumento = FormatNumCoo(numCoo),
                Data = lancamentoNaoFiscal.DataHora.Date,
                ValorCredito = valor,
                Observacoes = $"Recarga Celular {tipo} No.: {numCoo}",
                NumCoo = numCoo,
                AberturaPdv = lancamentoNaoFiscal.Abertura?.RegistradoraAberturaGestorId
            };
            // Only the basic fields are saved: no Venda, OS, BaixaId or Pix data.
            em.Save(lancCaixaContaSafe,
                () => lancCaixaContaSafe.CaixaConta,
                () => lancCaixaContaSafe.CentroCusto,
                () => lancCaixaContaSafe.NumeroDocumento,
                () => lancCaixaContaSafe.Data,
                () => lancCaixaContaSafe.ValorCredito,
                () => lancCaixaContaSafe.Observacoes,
                () => lancCaixaContaSafe.NumCoo,
                () => lancCaixaContaSafe.AberturaPdv);
        }
        #endregion
    }
}
