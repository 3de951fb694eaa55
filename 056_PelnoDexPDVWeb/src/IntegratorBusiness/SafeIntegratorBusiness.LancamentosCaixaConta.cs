/*
 * Builds and saves cash-account ledger entries as PdvVendaPagamentoDinheiroVO records, drawing on
 * a service order, a sale, a non-fiscal ECF entry or a bare Pix receipt. Each method copies
 * account, cost center, document number, date and amount from its source into a new record, then
 * calls em.Save with lambdas naming the properties to write. The shorter overloads forward to
 * fuller ones with 0 for the Pix code and null for Pix identifiers. Debit methods fill only
 * ValorDebito and credit methods only ValorCredito. The only state involved is the caller's entity
 * manager.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Web.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using Safe.Business.Operacoes.Venda;
using Safe.Domain.Entities.Operacao.OS;
using Safe.Domain.Entities.Operacao.Venda;
using System;
using System.Linq.Expressions;

namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class SafeIntegratorBusiness
    {
        /// <summary>
        /// Posts a debit for a service order; both Data and Hora come from osSafe.DataF, so an
        /// order finalized at 14:30 on a given day yields that day's date plus the time formatted
        /// from 14:30.
        /// </summary>
        public static void LancarOsDebitoLancCaixaContaSafe(IEntityManager em, PdvOsVO osSafe, double centroCustoId, decimal valorDebito, string obs, double? aberturaId)
        {
            // The one converted integer feeds both NumeroDocumento (through FormatNumCoo) and
            // NumCoo, which keeps the two columns in step; Convert.ToInt32 throws if the value
            // cannot be read as an int.
            var numCoo = Convert.ToInt32(osSafe.NumCoo);

            var lancCaixaContaSafe = new PdvVendaPagamentoDinheiroVO
            {
                CaixaConta = osSafe.CaixaConta,
                CentroCusto = centroCustoId,
                NumeroDocumento = FormatNumCoo(numCoo),
                Data = osSafe.DataF.Date,
                Hora = FormaterUtils.FormatTime(osSafe.DataF),
                ValorDebito = valorDebito,
                Observacoes = obs,
                NumCoo = numCoo,
                AberturaPdv = aberturaId,
                OS = osSafe.Id
            };

            // Only the properties named by these selectors are passed to Save, so a new field must
            // be added both to the initializer above and to this list. ValorCredito is left out
            // here, as it is never set.
            em.Save(lancCaixaContaSafe, () => lancCaixaContaSafe.CaixaConta,
            () => lancCaixaContaSafe.CentroCusto,
            () => lancCaixaContaSafe.NumeroDocumento,
            () => lancCaixaContaSafe.Data,
            () => lancCaixaContaSafe.Hora,
            () => lancCaixaContaSafe.ValorDebito,
            () => lancCaixaContaSafe.Observacoes,
            () => lancCaixaContaSafe.NumCoo,
            () => lancCaixaContaSafe.AberturaPdv,
            () => lancCaixaContaSafe.OS);
        }

        public static void LancarOsCreditoLancCaixaContaSafe(IEntityManager em, PdvOsVO osSafe, double centroCustoId, decimal valorCredito, string obs, double? aberturaId)
        {
            // Plain credits go through the Pix overload with codPix 0 and idePix null, so a
            // non-Pix credit still has CodPix saved as 0 rather than left empty.
            LancarOsCreditoLancCaixaContaSafe(em, osSafe, centroCustoId, valorCredito, obs, aberturaId, 0, null);
        }

        /// <summary>
        /// Same as the debit method except that the amount goes to ValorCredito and the Pix code
        /// and identifier are set and included in the saved columns.
        /// </summary>
        public static void LancarOsCreditoLancCaixaContaSafe(IEntityManager em, PdvOsVO osSafe, double centroCustoId, decimal valorCredito, string obs, double? aberturaId, double? codPix, string idePix)
        {
            var numCoo = Convert.ToInt32(osSafe.NumCoo);

            var lancCaixaContaSafe = new PdvVendaPagamentoDinheiroVO
            {
                CaixaConta = osSafe.CaixaConta,
                CentroCusto = centroCustoId,
                NumeroDocumento = FormatNumCoo(numCoo),
                Data = osSafe.DataF.Date,
                Hora = FormaterUtils.FormatTime(osSafe.DataF),
                ValorCredito = valorCredito,
                Observacoes = obs,
                NumCoo = numCoo,
                AberturaPdv = aberturaId,
                OS = osSafe.Id,
                CodPix = codPix,
                IdePix = idePix
            };

            em.Save(lancCaixaContaSafe, () => lancCaixaContaSafe.CaixaConta,
            () => lancCaixaContaSafe.CentroCusto,
            () => lancCaixaContaSafe.NumeroDocumento,
            () => lancCaixaContaSafe.Data,
            () => lancCaixaContaSafe.Hora,
            () => lancCaixaContaSafe.ValorCredito,
            () => lancCaixaContaSafe.Observacoes,
            () => lancCaixaContaSafe.NumCoo,
            () => lancCaixaContaSafe.AberturaPdv,
            () => lancCaixaContaSafe.OS,
            () => lancCaixaContaSafe.CodPix,
            () => lancCaixaContaSafe.IdePix);
        }

        /// <summary>
        /// Sale debit: besides the sale id, it records the sale's Usuario; Data and Hora both come
        /// from vendaSafe.Data.
        /// </summary>
        public static void LancarVendaDebitoLancCaixaContaSafe(IEntityManager em, PdvVendaVO vendaSafe, double centroCustoId, decimal valorDebito, string obs, double? aberturaId)
        {

            var numCoo = Convert.ToInt32(vendaSafe.NumCoo);

            var lancCaixaContaSafe = new PdvVendaPagamentoDinheiroVO
            {
                CaixaConta = vendaSafe.CaixaConta,
                CentroCusto = centroCustoId,
                NumeroDocumento = FormatNumCoo(numCoo),
                Data = vendaSafe.Data.Date,
                Hora = FormaterUtils.FormatTime(vendaSafe.Data),
                ValorDebito = valorDebito,
                Observacoes = obs,
                NumCoo = numCoo,
                AberturaPdv = aberturaId,
                Venda = vendaSafe.Id,
                Usuario = vendaSafe.Usuario
            };

            em.Save(lancCaixaContaSafe, () => lancCaixaContaSafe.CaixaConta,
            () => lancCaixaContaSafe.CentroCusto,
            () => lancCaixaContaSafe.NumeroDocumento,
            () => lancCaixaContaSafe.Data,
            () => lancCaixaContaSafe.Hora,
            () => lancCaixaContaSafe.ValorDebito,
            () => lancCaixaContaSafe.Observacoes,
            () => lancCaixaContaSafe.NumCoo,
            () => lancCaixaContaSafe.AberturaPdv,
            () => lancCaixaContaSafe.Venda,
            () => lancCaixaContaSafe.Usuario);
        }

        public static void LancarVendaCreditoLancCaixaContaSafe(IEntityManager em, PdvVendaVO vendaSafe, double centroCustoId, decimal valorCredito, string obs, double? aberturaId)
        {
            // Forwards with codPix 0 and both Pix strings null, so callers without Pix data get
            // the same column set as a Pix credit.
            LancarVendaCreditoLancCaixaContaSafe(em, vendaSafe, centroCustoId, valorCredito, obs, aberturaId, 0, null, null);
        }

        public static void LancarVendaCreditoLancCaixaContaSafe(IEntityManager em, PdvVendaVO vendaSafe, double centroCustoId, decimal valorCredito, string obs, double? aberturaId, double? codPix, string idePix, string endToEndIdPix)
        {
            var numCoo = Convert.ToInt32(vendaSafe.NumCoo);
            // Hora is taken from VendaBusiness.GetDataHora while Data below still comes from
            // vendaSafe.Data.Date, so the entry's date and time can come from different values,
            // unlike the sale debit, which uses vendaSafe.Data for both.
            DateTime dataHora = VendaBusiness.GetDataHora(vendaSafe);

            var lancCaixaContaSafe = new PdvVendaPagamentoDinheiroVO
            {
                CaixaConta = vendaSafe.CaixaConta,
                CentroCusto = centroCustoId,
                NumeroDocumento = FormatNumCoo(numCoo),
                Data = vendaSafe.Data.Date,
                Hora = FormaterUtils.FormatTime(dataHora),
                ValorCredito = valorCredito,
                Observacoes = obs,
                NumCoo = numCoo,
                AberturaPdv = aberturaId,
                Venda = vendaSafe.Id,
                CodPix = codPix,
                IdePix = idePix,
                EndToEndIdPix = endToEndIdPix,
                Usuario = vendaSafe.Usuario
            };

            em.Save(lancCaixaContaSafe, () => lancCaixaContaSafe.CaixaConta,
            () => lancCaixaContaSafe.CentroCusto,
            () => lancCaixaContaSafe.NumeroDocumento,
            () => lancCaixaContaSafe.Data,
            () => lancCaixaContaSafe.Hora,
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
        /// Forwards with codPix 0 for non-fiscal credits that carry no Pix code.
        /// </summary>
        public static void LancarVendaCreditoLancCaixaContaSafe(IEntityManager em, PdvVendaVO vendaSafe, EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, double centroCustoId, decimal valor, string obs, string idOrigemPdv)
        {
            LancarVendaCreditoLancCaixaContaSafe(em, vendaSafe, lancamentoNaoFiscal, centroCustoId, valor, obs, idOrigemPdv, 0);
        }

        public static void LancarVendaCreditoLancCaixaContaSafe(IEntityManager em, PdvVendaVO vendaSafe, EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, double centroCustoId, decimal valor, string obs, string idOrigemPdv, double? codPix)
        {
            // The number comes from the non-fiscal entry itself rather than from the sale, and is
            // used without conversion.
            var numCoo = lancamentoNaoFiscal.NumCOO;

            // Account, date, time and opening all come from lancamentoNaoFiscal, while the sale
            // only supplies Venda and Usuario; if Abertura is null the null-conditional leaves
            // AberturaPdv null instead of throwing.
            var lancCaixaContaSafe = new PdvVendaPagamentoDinheiroVO
            {
                CaixaConta = lancamentoNaoFiscal.Registradora.Id,
                CentroCusto = centroCustoId,
                NumeroDocumento = FormatNumCoo(numCoo),
                Data = lancamentoNaoFiscal.DataHora.Date,
                Hora = FormaterUtils.FormatTime(lancamentoNaoFiscal.DataHora),
                ValorCredito = valor,
                Observacoes = obs,
                NumCoo = numCoo,
                AberturaPdv = lancamentoNaoFiscal.Abertura?.RegistradoraAberturaGestorId,
                Venda = vendaSafe.Id,
                IdOrigemPdv = idOrigemPdv,
                CodPix = codPix,
                Usuario = vendaSafe.Usuario
            };
            // Unlike the other sale credit, this list saves IdOrigemPdv and omits IdePix and
            // EndToEndIdPix.
            em.Save(lancCaixaContaSafe, () => lancCaixaContaSafe.CaixaConta,
                        () => lancCaixaContaSafe.CentroCusto,
                        () => lancCaixaContaSafe.NumeroDocumento,
                        () => lancCaixaContaSafe.Data,
                        () => lancCaixaContaSafe.Hora,
                        () => lancCaixaContaSafe.ValorCredito,
                        () => lancCaixaContaSafe.Observacoes,
                        () => lancCaixaContaSafe.NumCoo,
                        () => lancCaixaContaSafe.AberturaPdv,
                        () => lancCaixaContaSafe.Venda,
                        () => lancCaixaContaSafe.IdOrigemPdv,
                        () => lancCaixaContaSafe.CodPix,
                        () => lancCaixaContaSafe.Usuario);
        }

        /// <summary>
        /// Forwards with baixaId 0, so a Pix receipt with no settlement link still writes BaixaId
        /// as 0.
        /// </summary>
        public static void LancarRecebimentoPixContaSafe(IEntityManager em, Safe.Domain.Entities.Cadastro.Financeiro.CaixaContaVO conta, int numCoo, DateTime data, double centroCustoId, decimal valorCredito, string obs, double? aberturaId, double codPix, string idePix, double caixaContaOrigem)
        {
            LancarRecebimentoPixContaSafe(em, conta, numCoo, data, centroCustoId, valorCredito, obs, aberturaId, codPix, idePix, caixaContaOrigem, 0);
        }

        /// <summary>
        /// Records a Pix receipt directly in an account, tied to neither a sale nor an order;
        /// conta.Id must have a value, since .Value on an empty nullable throws
        /// InvalidOperationException. CaixaOrigem holds the account the money came from.
        /// </summary>
        public static void LancarRecebimentoPixContaSafe(IEntityManager em, Safe.Domain.Entities.Cadastro.Financeiro.CaixaContaVO conta, int numCoo, DateTime data, double centroCustoId, decimal valorCredito, string obs, double? aberturaId, double codPix, string idePix, double caixaContaOrigem, double? baixaId)
        {
            var lancCaixaContaSafe = new PdvVendaPagamentoDinheiroVO
            {
                CaixaConta = conta.Id.Value,
                CaixaOrigem = caixaContaOrigem,
                CentroCusto = centroCustoId,
                NumeroDocumento = FormatNumCoo(numCoo),
                Data = data.Date,
                ValorCredito = valorCredito,
                Observacoes = obs,
                NumCoo = numCoo,
                AberturaPdv = aberturaId,
                CodPix = codPix,
                IdePix = idePix,
                BaixaId = baixaId
            };

            // Hora is neither set nor saved here, so only the date part of data is kept, and
            // Venda, OS and Usuario are also absent from the column list.
            em.Save(lancCaixaContaSafe, () => lancCaixaContaSafe.CaixaConta,
                        () => lancCaixaContaSafe.CaixaOrigem,
                        () => lancCaixaContaSafe.CentroCusto,
                        () => lancCaixaContaSafe.NumeroDocumento,
                        () => lancCaixaContaSafe.Data,
                        () => lancCaixaContaSafe.ValorCredito,
                        () => lancCaixaContaSafe.Observacoes,
                        () => lancCaixaContaSafe.NumCoo,
                        () => lancCaixaContaSafe.AberturaPdv,
                        () => lancCaixaContaSafe.CodPix,
                        () => lancCaixaContaSafe.IdePix,
                        () => lancCaixaContaSafe.BaixaId);
        }
    }
}
