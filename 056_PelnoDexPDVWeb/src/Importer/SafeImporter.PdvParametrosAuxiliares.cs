/*
 * Holds the PDV-side operations of the importer that writes into the management database. It
 * stores PDV parameter sets sent as zipped JSON, and it turns down the attendance-password call as
 * unsupported. It also supplies static helpers for the sale import: copying Scanntech promotion
 * data, picking the portador for deferred payments, deleting fiscal-note items, resolving the
 * inverse cost center and the cash counterpart of non-fiscal entries, building rebilled document
 * numbers and reversing receivable write-offs. Only ImportarPdvParametros opens its own entity
 * manager and transaction. The helpers work on the IEntityManager they are given and neither begin
 * nor commit a transaction.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts;
using Veltatec.NFe.Model.Enums;
using Veltatec.Serialization.Serializers;
using PelnoDex.Core.Utils;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Model;
using PelnoDex.PDV.Model.Models.Operacoes;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Web.Results;
using PelnoDex.PDV.Web.Utils;
using Safe.Data;
using Safe.Data.Utils;
using Safe.Domain.Entities.Cadastro;
using Safe.Domain.Entities.Cadastro.Empresa;
using Safe.Domain.Entities.Cadastro.Financeiro;
using Safe.Domain.Entities.Operacao.Abastecimento;
using Safe.Domain.Entities.Operacao.Atendimento;
using Safe.Domain.Entities.Operacao.ContasReceber;
using Safe.Domain.Entities.Operacao.NFe;
using Safe.Domain.Entities.Operacao.Venda;
using System;
using System.Collections.Generic;
using System.Transactions;
using PelnoDex.Business.Utils;
using Veltatec.NFe.Util;
using System.Web;
using Newtonsoft.Json;
using FinanceiroCentroCustoVO = Safe.Domain.Entities.Cadastro.Financeiro.FinanceiroCentroCustoVO;
using System.Web.Http.Results;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.Core;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class SafeImporter : Importer
    {
        public override WsResult GerarChamadaSenhaAtendimento(int empresaId, byte[] zippedVenda)
        {
            // This override has no working path: every call throws, naming the method through
            // FormatMetodoNaoSuportado.
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado("GerarChamadaSenhaAtendimento"));
        }

        /// <summary>
        /// The base class unpacks the zipped JSON first. Any failure below, whether from the base,
        /// validation, the series check or the save, comes back as a ResultComErro result rather
        /// than an exception. On success Result carries the saved record's id and Count is 1.
        /// </summary>
        public override WsResult ImportarPdvParametros(int empresaId, int? configId, string descricao, string ip, byte[] zippedParametrosJson)
        {
            WsResult wsResult = base.ImportarPdvParametros(empresaId, configId, descricao, ip, zippedParametrosJson);

            try
            {
                // Turning the base error into an exception sends it through the single outer
                // catch, so every failure gets the same error shape.
                if (!string.IsNullOrEmpty(wsResult.Erro))
                {
                    throw new InvalidOperationException(wsResult.Erro);
                }

                string parametroPdvJsonAsString = wsResult.Result as string;
                if (string.IsNullOrEmpty(parametroPdvJsonAsString))
                {
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
                }

                // Deserializing only validates the payload and supplies NfceSerie for the series
                // check. The record stores the original JSON string, not a re-serialized object.
                var parametroPdv = parametroPdvJsonAsString.ToObject<SistemaGlobalOperPreferencesVO>();
                if (parametroPdv == null)
                {
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
                }

                double pdvParametrosId;

                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        em.BeginTransaction();

                        var pdv = new PdvParametrosVO();

                        if (configId.HasValue)
                        {
                            pdv = EntityUtils.GetEntityByCriteria(
                                em,
                                pdv,
                                DetachedCriteria.New(() => pdv.Id == configId));
                        }

                        // The NFC-e series check runs inside the transaction before the save, so
                        // if it throws, nothing is written and the rollback below applies.
                        SafeIntegratorBusiness.ChecarSeSerieNfceEstaEmUso(em, parametroPdv.NfceSerie, pdv);

                        pdv = pdv ?? new PdvParametrosVO();
                        pdv.Descricao = descricao;
                        pdv.Ip = ip;
                        pdv.ParametrosJson = parametroPdvJsonAsString;

                        em.Save(pdv);
                        // Save assigns the Id, so it is read here, before the commit and before
                        // the entity manager is disposed.
                        pdvParametrosId = pdv.Id.Value;
                        em.CommitTransaction();
                    }
                    catch
                    {
                        // The rollback comes before the rethrow so the transaction is closed while
                        // em is still alive; the outer catch then builds the error result.
                        em.RollbackTransaction();
                        throw;
                    }
                }

                wsResult.Result = pdvParametrosId;
                wsResult.Count = 1;
            }
            catch (Exception ex)
            {
                return Importer.ResultComErro("ImportarPdvParametros", ex);
            }

            return wsResult;
        }

        /// <summary>
        /// Acts only on items priced as a Scanntech promotion that carry a promotion id; any other
        /// item is left untouched. With isGravar false the four fields are only copied in memory
        /// for the caller to save. With true, just those four columns are written.
        /// </summary>
        private static void AtualizarPromocaoScanntech(PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaItemGeralVW pVendaItemPdv, Safe.Domain.Entities.Operacao.Venda.PdvVendaItemVO pVendaItemSafe, bool isGravar, IEntityManager em)
        {
            if (pVendaItemPdv.TipoPreco != PelnoDex.PDV.Domain.Enums.TipoPrecoEnum.ScanntechPromocao)
                return;
            if (!pVendaItemPdv.ScanntechPromocaoId.HasValue)
                return;
            pVendaItemSafe.ScanntechPromocaoId = pVendaItemPdv.ScanntechPromocaoId;
            pVendaItemSafe.ScanntechPromocaoItem = pVendaItemPdv.ScanntechPromocaoItem;
            pVendaItemSafe.ScanntechPromocaoTipo = pVendaItemPdv.ScanntechPromocaoTipo;
            pVendaItemSafe.ScanntechPromocaoQuantidade = pVendaItemPdv.ScanntechPromocaoQuantidade;
            if (!isGravar)
                return;
            em.Save((IManagedEntity)pVendaItemSafe, () => pVendaItemSafe.ScanntechPromocaoId, () => pVendaItemSafe.ScanntechPromocaoItem, () => pVendaItemSafe.ScanntechPromocaoTipo, () => pVendaItemSafe.ScanntechPromocaoQuantidade);
        }

        private double GetPortadorIdPrazo(Safe.Domain.Entities.Operacao.Venda.PdvVendaPagamentoPrazoVO pVendaPagamentoPrazoSafe, IEntityManager em, PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro.FinanceiroFormaPagamentoVO formaPagamentoPdv, VendaPagamentoParcelaVO vendaPagamentoParcela)
        {
            // The Portador already stored on the management-side record wins. When that record is
            // null or has no Portador, the id is worked out from the PDV payment form and parcel
            // by GetPortadorId.
            return pVendaPagamentoPrazoSafe?.Portador.HasValue != true ? this.GetPortadorId(em, formaPagamentoPdv, vendaPagamentoParcela) : pVendaPagamentoPrazoSafe.Portador.Value;
        }

        private static void ExcluirItensNotaFiscalPropria(SafeNotaFiscalPropriaVO notaFiscalPropria, IEntityManager em)
        {
            SafeNotaFiscalPropriaItemVO notaFiscalPropriaItemSafeVO = new SafeNotaFiscalPropriaItemVO();
            // Deletes every item row that matches the note's four-part key: Modelo, Serie,
            // NumeroNF and EntradaSaida. The note header itself is not deleted.
            em.Delete((IManagedEntity)notaFiscalPropriaItemSafeVO, DetachedCriteria.New(() => notaFiscalPropriaItemSafeVO.Modelo == notaFiscalPropria.Modelo, () => notaFiscalPropriaItemSafeVO.Serie == notaFiscalPropria.Serie, () => notaFiscalPropriaItemSafeVO.NumeroNF == notaFiscalPropria.NumeroNF, () => notaFiscalPropriaItemSafeVO.EntradaSaida == notaFiscalPropria.EntradaSaida));
        }

        private static FinanceiroCentroCustoVO ObterCentroCusto(double pCentroCustoId, IEntityManager em)
        {
            return SafeIntegratorBusiness.GetCentroCusto(em, pCentroCustoId);
        }

        /// <summary>
        /// A null cost center gives null. A positive CustoInverso is returned, for example 12 gives
        /// 12. Otherwise the center's own Id is used, so CustoInverso 0 on center 5 gives 5.
        /// </summary>
        internal static double? GetCentroCustoInversoId(FinanceiroCentroCustoVO pCentroCusto)
        {
            if (pCentroCusto == null)
                return new double?();
            double? nullable;
            if (pCentroCusto.CustoInverso > 0.0)
            {
                nullable = pCentroCusto.CustoInverso;
            }
            else
            {
                nullable = pCentroCusto.Id;
                return new double?(nullable.Value);
            }
            return nullable;
        }

        /// <summary>
        /// A treasury with an Id takes priority: that treasury becomes the cash closing, and the
        /// inverse cost center is resolved without checking IsLancarContraPartidaCaixa. Otherwise a
        /// counterpart exists only when the cost center is flagged for it, and the register's
        /// current cash closing is used. On false, both outputs stay null.
        /// </summary>
        private static bool TryGetContraPartidaCaixa(EcfLancamentoNaoFiscalVO pLancamentoNaoFiscal, double pCentroCustoId, out double? caixaFechamentoIdOut, out double? centroCustoInversoIdOut, IEntityManager em)
        {
            caixaFechamentoIdOut = new double?();
            centroCustoInversoIdOut = new double?();

            if (pLancamentoNaoFiscal.Tesouraria?.Id.HasValue ?? false)
            {
                caixaFechamentoIdOut = pLancamentoNaoFiscal.Tesouraria.Id;
                centroCustoInversoIdOut = GetCentroCustoInversoId(ObterCentroCusto(pCentroCustoId, em));
                return true;
            }

            FinanceiroCentroCustoVO centroCusto = ObterCentroCusto(pCentroCustoId, em);

            if (SafeIntegratorBusiness.IsLancarContraPartidaCaixa(centroCusto))
            {
                caixaFechamentoIdOut = SafeIntegratorBusiness.GetCaixaFechamentoId(em, pLancamentoNaoFiscal.Registradora.Id);
                centroCustoInversoIdOut = GetCentroCustoInversoId(centroCusto);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a rebilled document number. Text from the first "R" onward is cut when that "R"
        /// is not the first character. An empty or whitespace-only number falls back to the baixa
        /// id formatted with PadLeftZero(8). A suffix of "R", a random value from 0 to 98 padded to
        /// two digits, and "R" is then added. Example: "123R45R" becomes "123", then something like
        /// "123R07R".
        /// </summary>
        internal static string GerarNumeroDocumentoRefaturado(string pNumeroDocumento, double pBaixaId)
        {
            string str = pNumeroDocumento?.Trim();
            if (!string.IsNullOrEmpty(pNumeroDocumento))
            {
                // Substring works on the untrimmed input, so trimming only takes effect when no
                // "R" is cut.
                int startIndex = pNumeroDocumento.IndexOf("R");
                if (startIndex > 0)
                {
                    try
                    {
                        str = pNumeroDocumento.Substring(0, startIndex);
                    }
                    catch
                    {
                        str = pNumeroDocumento;
                    }
                }
            }
            if (string.IsNullOrEmpty(str))
                str = pBaixaId.PadLeftZero(8);
            return string.Format("{0}R{1}R", (object)str, (object)(new Random()).Next(0, 99).PadLeftZero(2));
        }

        /// <summary>
        /// Reopens, one by one, the deferred payments that match the given PDV write-offs by Id. It
        /// uses the caller's entity manager and opens no transaction of its own.
        /// </summary>
        internal static void EstornarBaixasContasReceber(IEntityManager pEm, IEnumerable<FinanceiroContasReceberBaixaVO> pContasReceberCollection, string pUsuario)
        {
            foreach (FinanceiroContasReceberBaixaVO contaReceberPdv in pContasReceberCollection)
            {
                var contasReceberSafeVO = new PdvVendaPagamentoPrazoVO();

                // Only Situacao, DataPagamento and BaixaId are loaded, which is enough for the
                // settled check below.
                PdvVendaPagamentoPrazoVO contaReceberSafe = EntityUtils.GetEntityByCriteria(pEm, (PdvVendaPagamentoPrazoVO)contasReceberSafeVO, ExpressionList.New(() => contasReceberSafeVO.Situacao, () => contasReceberSafeVO.DataPagamento, () => contasReceberSafeVO.BaixaId), DetachedCriteria.New(() => contasReceberSafeVO.Id == contaReceberPdv.Id));

                // A missing or unsettled document is logged as a warning and skipped, so one bad
                // entry does not stop the rest of the collection.
                if (contaReceberSafe == null)
                {
                    LoggerUtils.LogWarn(GetLogger(), $"Documento '{contaReceberPdv.NumeroDocumento}' ({FormaterUtils.FormatCurrency(contaReceberPdv.Valor, 2)}) não encontrado no Sistema Gestor.");
                    continue;
                }

                if (!SafeIntegratorBusiness.IsContaReceberBaixada(contaReceberSafe))
                {
                    LoggerUtils.LogWarn(GetLogger(), $"Documento '{contaReceberPdv.NumeroDocumento}' ({FormaterUtils.FormatCurrency(contaReceberPdv.Valor, 2)}) não está baixado no Sistema Gestor.");
                    continue;
                }

                // Clears the payment data so the installment reads as open again, with the
                // reversing user stamped on it.
                contaReceberSafe.Conta = 0;
                contaReceberSafe.DataPagamento = null;
                contaReceberSafe.HoraBaixa = null;
                contaReceberSafe.ValorPago = 0;
                contaReceberSafe.Juros = 0;
                contaReceberSafe.Multa = 0;
                contaReceberSafe.Situacao = null;
                contaReceberSafe.BaixaId = 0;
                contaReceberSafe.ValorRefaturado = 0;
                contaReceberSafe.Usuario = pUsuario;

                // The entity was loaded with only three columns, so the save names exactly the ten
                // fields being reset and leaves every other column untouched.
                pEm.Save(contaReceberSafe, () => contaReceberSafe.Conta,
                                           () => contaReceberSafe.DataPagamento,
                                           () => contaReceberSafe.HoraBaixa,
                                           () => contaReceberSafe.ValorPago,
                                           () => contaReceberSafe.Juros,
                                           () => contaReceberSafe.Multa,
                                           () => contaReceberSafe.Situacao,
                                           () => contaReceberSafe.BaixaId,
                                           () => contaReceberSafe.ValorRefaturado,
                                           () => contaReceberSafe.Usuario);
            }
        }
    }
}
