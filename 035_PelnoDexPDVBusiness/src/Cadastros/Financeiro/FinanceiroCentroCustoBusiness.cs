/*
 * Holds the fixed cost-center ids that point-of-sale movements are booked against, grouped by
 * operation: sale payment by tender, cash supply, withdrawal by tender, receipt by tender and
 * phone recharge by tender. Each getter passes one of these ids to GetCentroCusto, which hands it
 * to EntityUtils.NewLoaded, so changing a constant changes which stored record every caller of
 * that getter receives. FillCentroCusto loads only the description of a cost center that so far
 * carries just its key. ContemCentroCustoDebitoGestor is a separate existence check on the manager
 * cost-center table. Every member is static, and the class keeps no state between calls.
 */
using System.Linq;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.PDV.Business.Cadastros.Financeiro
{
    public static class FinanceiroCentroCustoBusiness
    {
        /// <summary>
        /// Sale-payment ids, one per tender. The numbering is not contiguous (1 to 7, then 25, 26,
        /// 31, 35, 38), so a new value cannot be inferred from its neighbours and must match the
        /// key stored for that cost center.
        /// </summary>
        public const int CENTRO_CUSTO_VENDA_PAGAMENTO_DINHEIRO = 1;
        public const int CENTRO_CUSTO_VENDA_PAGAMENTO_CARTAO_DEBITO = 2;
        public const int CENTRO_CUSTO_VENDA_PAGAMENTO_CARTAO_CREDITO = 3;
        public const int CENTRO_CUSTO_VENDA_PAGAMENTO_CREDIARIO = 4;
        public const int CENTRO_CUSTO_VENDA_PAGAMENTO_CHEQUE_VISTA = 5;
        public const int CENTRO_CUSTO_VENDA_PAGAMENTO_CHEQUE_PRAZO = 6;
        public const int CENTRO_CUSTO_VENDA_PAGAMENTO_VALE = 7;
        public const int CENTRO_CUSTO_VENDA_PAGAMENTO_BOLETO = 25;
        public const int CENTRO_CUSTO_VENDA_PAGAMENTO_CREDITO = 26;
        public const int CENTRO_CUSTO_VENDA_PAGAMENTO_PIX = 31;
        public const int CENTRO_CUSTO_VENDA_PAGAMENTO_DEPOSITO = 35;
        public const int CENTRO_CUSTO_VENDA_PAGAMENTO_TROCA = 38;

        /// <summary>
        /// A single cash-supply id, not split by tender.
        /// </summary>
        public const int CENTRO_CUSTO_SUPRIMENTO = 13;

        /// <summary>
        /// Withdrawal ids by tender. Unlike the payment blocks, card is one id here rather than
        /// separate debit and credit ids, and cheque is one id rather than separate on-sight and
        /// term ids.
        /// </summary>
        public const int CENTRO_CUSTO_SANGRIA_DINHEIRO = 14;
        public const int CENTRO_CUSTO_SANGRIA_CARTAO = 15;
        public const int CENTRO_CUSTO_SANGRIA_CREDIARIO = 16;
        public const int CENTRO_CUSTO_SANGRIA_CHEQUE = 17;
        public const int CENTRO_CUSTO_SANGRIA_VALE = 18;
        public const int CENTRO_CUSTO_SANGRIA_BOLETO = 29;
        public const int CENTRO_CUSTO_SANGRIA_CREDITO = 30;
        public const int CENTRO_CUSTO_SANGRIA_PIX = 32;
        public const int CENTRO_CUSTO_SANGRIA_DEPOSITO = 37;
        public const int CENTRO_CUSTO_SANGRIA_TROCA = 39;

        /// <summary>
        /// Receipt ids by tender. Besides the usual tenders, this block has a refatura entry (24)
        /// and no vale or crediario entry.
        /// </summary>
        public const int CENTRO_CUSTO_RECEBIMENTO_DINHEIRO = 8;
        public const int CENTRO_CUSTO_RECEBIMENTO_CARTAO_DEBITO = 9;
        public const int CENTRO_CUSTO_RECEBIMENTO_CARTAO_CREDITO = 10;
        public const int CENTRO_CUSTO_RECEBIMENTO_CHEQUE_VISTA = 11;
        public const int CENTRO_CUSTO_RECEBIMENTO_CHEQUE_PRAZO = 12;
        public const int CENTRO_CUSTO_RECEBIMENTO_REFATURA = 24;
        public const int CENTRO_CUSTO_RECEBIMENTO_CREDITO = 28;
        public const int CENTRO_CUSTO_RECEBIMENTO_PIX = 34;
        public const int CENTRO_CUSTO_RECEBIMENTO_DEPOSITO = 36;
        public const int CENTRO_CUSTO_RECEBIMENTO_TROCA = 40;

        /// <summary>
        /// Phone-recharge ids, covering only cash, the two card kinds, the two cheque kinds and
        /// Pix.
        /// </summary>
        public const int CENTRO_CUSTO_RECARGA_CELULAR_DINHEIRO = 19;
        public const int CENTRO_CUSTO_RECARGA_CELULAR_CARTAO_DEBITO = 20;
        public const int CENTRO_CUSTO_RECARGA_CELULAR_CARTAO_CREDITO = 21;
        public const int CENTRO_CUSTO_RECARGA_CELULAR_CHEQUE_VISTA = 22;
        public const int CENTRO_CUSTO_RECARGA_CELULAR_CHEQUE_PRAZO = 23;
        public const int CENTRO_CUSTO_RECARGA_CELULAR_PIX = 33;

        /// <summary>
        /// Reports whether at least one manager cost center has IsDebito set. It opens its own
        /// PdvEntity manager, builds a query that selects only Id where IsDebito == true, and lets
        /// DataUtils.Any report whether that query yields a row. The manager is disposed on return.
        /// </summary>
        public static bool ContemCentroCustoDebitoGestor()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                // This instance only serves as the query template that the lambdas below use to
                // name columns.
                FinanceiroCentroCustoGestorVO centroCustoGestor = new FinanceiroCentroCustoGestorVO();

                QueryCommand qCommand = em.Query(centroCustoGestor, 1)
                .Select(() => centroCustoGestor.Id)
                .Where(DetachedCriteria.New(() => centroCustoGestor.IsDebito == true));

                return DataUtils.Any(em, qCommand);
            }
        }

        /// <summary>
        /// Convenience overload that opens and disposes a PdvEntity manager around the overload
        /// below. The description check is repeated first, so an object that is already filled
        /// never opens a manager.
        /// </summary>
        public static FinanceiroCentroCustoVO FillCentroCusto(this FinanceiroCentroCustoVO centroCusto)
        {
            if (!string.IsNullOrEmpty(centroCusto.Descricao))
                return centroCusto;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return FillCentroCusto(centroCusto, em);
            }
        }

        /// <summary>
        /// Loads only Descricao into a cost center that carries just its key, using the caller's
        /// manager, which stays open afterwards. A non-empty description means the object is
        /// already loaded, and it is returned unchanged; an empty string is treated the same as
        /// null.
        /// </summary>
        public static FinanceiroCentroCustoVO FillCentroCusto(this FinanceiroCentroCustoVO centroCusto, IEntityManager em)
        {
            if (!string.IsNullOrEmpty(centroCusto.Descricao))
                return centroCusto;

            // This separate empty instance exists only so the lambda can name the Descricao
            // property for the field list. The object filled is centroCusto, and whatever
            // FillEntity returns is what this method returns.
            var centroCustoVO = new FinanceiroCentroCustoVO();
            return EntityUtils.FillEntity(centroCusto, em, ExpressionList.New(() => centroCustoVO.Descricao));
        }


        /// <summary>
        /// Resolves a cost center by key through EntityUtils.NewLoaded. The parameter is a double,
        /// so the int constants widen implicitly; for example, CENTRO_CUSTO_VENDA_PAGAMENTO_PIX
        /// arrives as 31.0.
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCusto(double id)
        {
            return EntityUtils.NewLoaded<FinanceiroCentroCustoVO>(id);
        }

        /// <summary>
        /// Each getter from here on binds one constant to GetCentroCusto, so
        /// GetCentroCustoVendaPagamentoDinheiro() is the same as GetCentroCusto(1).
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCustoVendaPagamentoDinheiro()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_VENDA_PAGAMENTO_DINHEIRO);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoVendaPagamentoCartaoDebito()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_VENDA_PAGAMENTO_CARTAO_DEBITO);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoVendaPagamentoCartaoCredito()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_VENDA_PAGAMENTO_CARTAO_CREDITO);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoVendaPagamentoCrediario()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_VENDA_PAGAMENTO_CREDIARIO);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoVendaPagamentoChequeVista()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_VENDA_PAGAMENTO_CHEQUE_VISTA);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoVendaPagamentoChequePrazo()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_VENDA_PAGAMENTO_CHEQUE_PRAZO);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoVendaPagamentoVale()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_VENDA_PAGAMENTO_VALE);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoVendaPagamentoBoleto()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_VENDA_PAGAMENTO_BOLETO);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoVendaPagamentoCredito()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_VENDA_PAGAMENTO_CREDITO);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoVendaPagamentoPix()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_VENDA_PAGAMENTO_PIX);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoVendaPagamentoDeposito()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_VENDA_PAGAMENTO_DEPOSITO);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoVendaPagamentoTroca()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_VENDA_PAGAMENTO_TROCA);
        }


        /// <summary>
        /// Receipt getters follow the same pattern, keyed by the CENTRO_CUSTO_RECEBIMENTO_
        /// constants.
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoDinheiro()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_RECEBIMENTO_DINHEIRO);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoCartaoDebito()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_RECEBIMENTO_CARTAO_DEBITO);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoCartaoCredito()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_RECEBIMENTO_CARTAO_CREDITO);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoChequeVista()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_RECEBIMENTO_CHEQUE_VISTA);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoChequePrazo()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_RECEBIMENTO_CHEQUE_PRAZO);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoCredito()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_RECEBIMENTO_CREDITO);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoRefatura()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_RECEBIMENTO_REFATURA);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoPix()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_RECEBIMENTO_PIX);
        }

        /// <summary>
        /// Cash supply uses the single id 13.
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCustoSuprimento()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_SUPRIMENTO);
        }

        /// <summary>
        /// Phone-recharge getters, keyed by the CENTRO_CUSTO_RECARGA_CELULAR_ constants.
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCustoRecargaCelularDinheiro()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_RECARGA_CELULAR_DINHEIRO);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoRecargaCelularCartaoDebito()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_RECARGA_CELULAR_CARTAO_DEBITO);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoRecargaCelularCartaoCredito()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_RECARGA_CELULAR_CARTAO_CREDITO);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoRecargaCelularChequeVista()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_RECARGA_CELULAR_CHEQUE_VISTA);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoRecargaCelularChequePrazo()
        {
            return FinanceiroCentroCustoBusiness.GetCentroCusto(CENTRO_CUSTO_RECARGA_CELULAR_CHEQUE_PRAZO);
        }
    }
}
