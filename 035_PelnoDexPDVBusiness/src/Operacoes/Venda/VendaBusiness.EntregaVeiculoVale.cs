/*
 * Stores and reads data attached to a single sale: note numbers, complementary text, sales
 * channel, delivery control, vehicle identification, and the payment data used when issuing
 * vouchers. Public methods that take only a VendaVO open their own entity manager. The writers
 * among them run their changes in a transaction that is rolled back and rethrown on any failure,
 * so a partial write is not kept and the caller still sees the error. Overloads that take an
 * IEntityManager open no transaction and run inside the caller's. Most methods return an empty
 * result when the sale is null or has no Id yet, since every lookup is filtered by that Id.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
namespace PelnoDex.PDV.Business.Operacoes.Venda
{
    public static partial class VendaBusiness
    {
        /// <summary>
        /// Sets the number on the in-memory sale first so that the Save call, which names only
        /// NumeroNfModelo2SerieD as the field to write, persists the new value; the object keeps
        /// the new number even if the commit then fails.
        /// </summary>
        public static void AtribuirNumeroNfModelo2SerieD(VendaVO venda, string nfNumero)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    venda.NumeroNfModelo2SerieD = nfNumero;

                    em.Save(venda,
                        () => venda.NumeroNfModelo2SerieD);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static void AtribuirInformacoesComplementares(VendaVO venda, string informacoesComplementares)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    // The text is cut to 200 characters before saving, so longer input is stored
                    // shortened.
                    venda.InformacoesComplementares = informacoesComplementares.StrMax(200);

                    em.Save(venda,
                        () => venda.InformacoesComplementares);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Wraps the IEntityManager overload in its own transaction, for callers that are not
        /// already inside one.
        /// </summary>
        public static void AtribuirCanalVenda(VendaVO venda, CanalVendaVO canalVenda)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    AtribuirCanalVenda(em, venda, canalVenda);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// A null canalVenda stores a null CanalVendaId and so clears the sale's channel; this
        /// overload neither begins nor commits, so it belongs to the caller's transaction.
        /// </summary>
        public static void AtribuirCanalVenda(IEntityManager em, VendaVO venda, CanalVendaVO canalVenda)
        {
            venda.CanalVendaId = canalVenda?.Id;

            em.Save(venda,
                () => venda.CanalVendaId);
        }

        /// <summary>
        /// Replaces the sale's delivery control row and writes the freight value and percentage in
        /// one transaction, so either both changes are kept or neither is; a null sale or one
        /// without an Id is ignored silently.
        /// </summary>
        public static void GerarControleEntrega(VendaVO venda, 
            int? quantidadeCaixas,
            string numerosCaixas,
            string obs,
            decimal freteValor,
            decimal fretePercentual)
        {
            if (venda == null)
                return;
            
            if (!venda.Id.HasValue)
                return;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    var controleEntrega = new VendaControleEntregaVO();

                    // Deletes every existing control row for the sale before inserting, so after
                    // the commit the row saved here is the only one for this sale from this path.
                    em.Delete(controleEntrega,
                        DetachedCriteria.New(() => controleEntrega.VendaId == venda.Id));

                    // Trimming before the empty check means an observation of only spaces is
                    // stored as null instead of blanks.
                    obs = obs?.Trim();

                    controleEntrega.VendaId = (double)venda.Id.Value;
                    controleEntrega.QuantidadeCaixas = quantidadeCaixas;
                    controleEntrega.NumerosCaixas = numerosCaixas;
                    controleEntrega.Obs = string.IsNullOrEmpty(obs) ? null : obs;

                    EntityUtils.FormatValues(controleEntrega, e => e.Obs);

                    em.Save(controleEntrega);

                    venda.FreteValor = freteValor;
                    venda.FretePercentual = fretePercentual;

                    em.Save(venda, () => venda.FreteValor, () => venda.FretePercentual);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
            
        }

        /// <summary>
        /// Answers whether any item of the sale carries a discount above zero. It asks only for the
        /// Id column and passes the 0, 1 window, since existence is all that is needed.
        /// </summary>
        public static bool ContemDescontosEmGeral(IEntityManager em, VendaVO venda)
        {
            if (venda == null)
                return false;

            if (!venda.Id.HasValue)
                return false;

            var vendaItemVW = new VendaItemVW();

            var query = em.Query(vendaItemVW,
                ExpressionList.New(() => vendaItemVW.Id),
                DetachedCriteria.New(() => vendaItemVW.Venda.Id == venda.Id, () => vendaItemVW.DescontoValorTotal > 0),
                0, 1);

            return DataUtils.Any(em, query);
        }

        /// <summary>
        /// Opens a manager only after the null and Id checks pass, so an unsaved sale costs no
        /// connection.
        /// </summary>
        public static bool ContemControleEntrega(VendaVO venda)
        {

            if (venda == null || !venda.Id.HasValue)
                return false;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return ContemControleEntrega(em, venda);
            }

        }

        /// <summary>
        /// Looks for a delivery control row by VendaId; it only tells whether one exists and reads
        /// none of its values.
        /// </summary>
        public static bool ContemControleEntrega(IEntityManager em, VendaVO venda)
        {

            if (venda == null || !venda.Id.HasValue)
                return false;

            var controleEntregaVO = new VendaControleEntregaVO();

            var query = em.Query(controleEntregaVO,
                ExpressionList.New(() => controleEntregaVO.VendaId),
                DetachedCriteria.New(() => controleEntregaVO.VendaId == venda.Id),
                0, 1);

            return DataUtils.Any(em, query);
        }

        /// <summary>
        /// Replaces the sale's vehicle record with cleaned values. There is no null check on venda
        /// here, unlike the readers below.
        /// </summary>
        public static void IdentificarVeiculo(VendaVO venda, string veiculo, string placa, int km, string condutor, string informacoesComplementares)
        {
            using(var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    var identificaVeiculo = new VendaIdentificaVeiculoVO();

                    em.Delete(identificaVeiculo,
                        DetachedCriteria.New(() => identificaVeiculo.VendaId == venda.Id));

                    // Each text is trimmed, upper-cased and cut to its stored width: 15 for the
                    // vehicle, 8 for the plate, 30 for the driver; for example " abc-1234 "
                    // becomes "ABC-1234".
                    veiculo = veiculo.Trim().ToUpper().StrMax(15);
                    placa = placa.Trim().ToUpper().StrMax(8);
                    condutor = condutor.Trim().ToUpper().StrMax(30);

                    identificaVeiculo.VendaId = (double)venda.Id.Value;
                    // Values that end up empty are stored as null, so blank input never leaves
                    // empty strings in the record.
                    identificaVeiculo.Veiculo = string.IsNullOrEmpty(veiculo) ? null : veiculo;
                    identificaVeiculo.Placa = string.IsNullOrEmpty(placa) ? null : placa;
                    identificaVeiculo.Km = km;
                    identificaVeiculo.Condutor = string.IsNullOrEmpty(condutor) ? null : condutor;

                    em.Save(identificaVeiculo);

                    // Complementary information is written only when it has content, so passing
                    // null or "" keeps whatever text the sale already had instead of clearing it.
                    if (!string.IsNullOrEmpty(informacoesComplementares))
                    {
                        venda.InformacoesComplementares = informacoesComplementares.StrMax(200);

                        em.Save(venda, 
                            () => venda.InformacoesComplementares);
                    }

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
                
            }
        }

        /// <summary>
        /// Returns null for a missing sale or Id; otherwise it opens a manager and delegates to the
        /// overload below.
        /// </summary>
        public static VendaIdentificaVeiculoVO GetIdentificacaoVeiculo(VendaVO venda, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            if (venda == null || !venda.Id.HasValue)
                return null;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetIdentificacaoVeiculo(em, venda, expressionsUsed);
            }
        }

        public static VendaIdentificaVeiculoVO GetIdentificacaoVeiculo(IEntityManager em, VendaVO venda, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            if (venda == null || !venda.Id.HasValue)
                return null;

            var identificacaoVeiculo = new VendaIdentificaVeiculoVO();

            // When the caller names no fields, the whole entity is loaded; passing a narrower
            // expression list limits which columns are read.
            expressionsUsed = expressionsUsed ?? ExpressionList.New(() => identificacaoVeiculo);

            return EntityUtils.GetEntityByCriteria<VendaIdentificaVeiculoVO>(em, identificacaoVeiculo,
                expressionsUsed,
                DetachedCriteria.New(() => identificacaoVeiculo.VendaId == venda.Id));
        }

        /// <summary>
        /// Returns null when the sale is missing or unsaved but string.Empty when the sale has no
        /// vehicle record, so callers can tell the two cases apart.
        /// </summary>
        public static string GetIdentificacaoVeiculoObs(IEntityManager em, VendaVO venda, bool isNfce = false)
        {
            if (venda == null || !venda.Id.HasValue)
                return null;

            var identificacaoVeiculo = GetIdentificacaoVeiculo(em, venda);

            return identificacaoVeiculo == null ? string.Empty : GetIdentificacaoVeiculoObs(identificacaoVeiculo, isNfce);
        }
        /// <summary>
        /// Builds one text from the filled fields. Vehicle, plate and KM are joined with "/", and
        /// the driver part starts with NewLine(1) only when something comes before it. For example,
        /// vehicle GOL, plate ABC1234 and km 15000 give "Veiculo: GOL/Placa: ABC1234/KM: " plus the
        /// formatted 15000. A Condutor then follows after the NewLine(1) text.
        /// </summary>
        private static string GetIdentificacaoVeiculoObs(VendaIdentificaVeiculoVO identificacaoVeiculo, bool isNfce = false)
        {
            string obs = string.Empty;

            if (!string.IsNullOrWhiteSpace(identificacaoVeiculo.Veiculo))
            {
                obs = $"Veiculo: {identificacaoVeiculo.Veiculo}";
            }

            if (!string.IsNullOrWhiteSpace(identificacaoVeiculo.Placa))
            {
                obs = $"{obs}{(obs.Length > 0 ? "/" : "")}Placa: {identificacaoVeiculo.Placa}";
            }

            // Zero or negative km is left out, so a record with km 0 shows no KM part at all.
            if (identificacaoVeiculo.Km > 0)
            {
                obs = $"{obs}{(obs.Length > 0 ? "/" : "")}KM: {FormaterUtils.FormatInteger(identificacaoVeiculo.Km)}";
            }

            if (!string.IsNullOrWhiteSpace(identificacaoVeiculo.Condutor))
            {
                string strCondutor = $"{(obs.Length > 0 ? NewLine(1) : "")}Condutor: {identificacaoVeiculo.Condutor}";
                obs += strCondutor;
            }

            obs = obs.Trim();
            // For NFC-e every "/" and "\n", including any inside the stored values, becomes a
            // space, which puts the whole text on one line; the final Trim removes spaces this
            // leaves at the ends.
            if (isNfce)
            {
                obs = obs.Replace('/', ' ').Replace('\n', ' ');
            }

            return obs.Trim();
        }

        /// <summary>
        /// Gives the same four parts as separate strings, one per filled field, instead of one
        /// joined text; unlike the joined version, KM here uses the plain integer ToString with no
        /// formatting helper.
        /// </summary>
        public static IList<string> GetIdentificacaoPlacaVeiculo(IEntityManager em, VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
                return new string[0];

            var identificacaoVeiculo = new VendaIdentificaVeiculoVO();
            // Only the four fields shown in the output are loaded. A missing row yields an empty
            // array, not null.
            identificacaoVeiculo = EntityUtils.GetEntityByCriteria<VendaIdentificaVeiculoVO>(em, identificacaoVeiculo,
                ExpressionList.New(() => identificacaoVeiculo.Veiculo,
                    () => identificacaoVeiculo.Placa,
                    () => identificacaoVeiculo.Km,
                    () => identificacaoVeiculo.Condutor),
                DetachedCriteria.New(() => identificacaoVeiculo.VendaId == venda.Id));

            if (identificacaoVeiculo == null)
                return new string[0];

            var result = new List<string>();

            if (!string.IsNullOrWhiteSpace(identificacaoVeiculo.Veiculo))
            {
                result.Add($"Veiculo: {identificacaoVeiculo.Veiculo}");
            }

            if (!string.IsNullOrWhiteSpace(identificacaoVeiculo.Placa))
            {
                result.Add($"Placa: {identificacaoVeiculo.Placa}");
            }

            if (identificacaoVeiculo.Km > 0)
            {
                result.Add($"KM: {identificacaoVeiculo.Km}");
            }

            if (!string.IsNullOrWhiteSpace(identificacaoVeiculo.Condutor))
            {
                result.Add($"Condutor: {identificacaoVeiculo.Condutor}");
            }

            return result;

        }

        /// <summary>
        /// Opens a manager for callers without one; like the overload, it returns 0 for a missing
        /// sale or Id.
        /// </summary>
        public static int IncrementarVendaPagamentoSequencia(VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
                return 0;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return IncrementarVendaPagamentoSequencia(em, venda);
            }

        }

        /// <summary>
        /// Returns one more than the highest Sequencia among the sale's payments. It only computes
        /// the number and reserves nothing, so two calls made before a payment is saved return the
        /// same value.
        /// </summary>
        public static int IncrementarVendaPagamentoSequencia(IEntityManager em, VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
                return 0;

            var vendaPagamento = new VendaPagamentoVO();
            var criteria = DetachedCriteria.New(() => vendaPagamento.Venda.Id == venda.Id);

            // The maximum is read as decimal and cast to int before adding one.
            var maxSequencia = (int)EntityUtils.GetMaxValue<decimal>(em, vendaPagamento, () => vendaPagamento.Sequencia, criteria);

            return maxSequencia + 1;
        }

        /// <summary>
        /// Builds a voucher origin id by concatenating tipoOrigemId, the 3-digit point of sale id,
        /// the 2-digit next payment sequence and the 7-digit sale id. For example, type 1, point of
        /// sale 5, next sequence 3 and sale 1234 give "1" "005" "03" "0001234", that is
        /// "1005030001234".
        /// </summary>
        public static string FormatVendaValeIdOrigem(VendaVO venda, double pontoVendaId, int tipoOrigemId)
        {
            string vendaIdFormatted = StringUtils.PadLeftZero(venda.Id.ToString(), 7);
            // Each part is checked after padding because a value already longer than its width
            // stays longer, which would break the fixed layout of the id; such values raise
            // InvalidOperationException.
            if (vendaIdFormatted.Length > 7)
            {
                throw new InvalidOperationException($"Venda ID '{vendaIdFormatted}' com tamanho acima do permitido (Máximo: 7) para emissão de vale.");
            }

            string pontoVendaIdFormatted = StringUtils.PadLeftZero(pontoVendaId.ToString(), 3);
            if (pontoVendaIdFormatted.Length > 3)
            {
                throw new InvalidOperationException($"Ponto de Venda ID '{pontoVendaIdFormatted}' com tamanho acima do permitido (Máximo: 3) para emissão de vale.");
            }

            // The sequence comes from the overload that opens its own entity manager, so it is
            // read outside any transaction the caller holds.
            string vendaPagamentoSequenciaFormatted = StringUtils.PadLeftZero(IncrementarVendaPagamentoSequencia(venda).ToString(), 2);
            if (vendaPagamentoSequenciaFormatted.Length > 2)
            {
                throw new InvalidOperationException($"Sequência de pagamento '{vendaPagamentoSequenciaFormatted}' acima do permitido (Máxima: 10) para emissão de vale.");
            }

            return $"{tipoOrigemId}{pontoVendaIdFormatted}{vendaPagamentoSequenciaFormatted}{vendaIdFormatted}";
        }
        /// <summary>
        /// Balance is the origin balance minus what this sale's payments already used with the same
        /// control id. For example, a balance of 100 with 30 used returns 70; the result goes
        /// negative if more than the balance was used.
        /// </summary>
        public static decimal GetValeSaldoAtual(VendaVO venda, string idOrigemControle, decimal saldoOrigem)
        {
            if (venda == null || !venda.Id.HasValue)
                return 0;

            decimal utilizado = GetValeValorUtilizado(venda, idOrigemControle);

            return saldoOrigem - utilizado;
        }

        public static decimal GetValeValorUtilizado(VendaVO venda, string idOrigemControle)
        {
            if (venda == null || !venda.Id.HasValue)
                return 0;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var vendaPagamento = new VendaPagamentoVO();

                // Sums Valor only over payments of this sale whose IdOrigemControle equals the
                // given id, so use of the same voucher on other sales is not counted.
                decimal utilizado = EntityUtils.GetSumValue<decimal>(em, vendaPagamento, () => vendaPagamento.Valor,
                    DetachedCriteria.New(() => vendaPagamento.Venda.Id == venda.Id, () => vendaPagamento.IdOrigemControle == idOrigemControle));

                return utilizado;
            }
        }

        /// <summary>
        /// Finds the sale's payment linked to the given billing origin id and loads it together
        /// with its client, payment form and that form's payment means, control id and change
        /// means. A null or empty origin id returns null without querying.
        /// </summary>
        private static VendaPagamentoVO GetVendaPagamentoPorIdOrigemAtendimentoFaturamento(IEntityManager em, VendaVO venda, string idOrigemAtendimentoFaturamento)
        {

            if (venda == null || !venda.Id.HasValue || string.IsNullOrEmpty(idOrigemAtendimentoFaturamento))
                return null;

            var vendaPagamento = new VendaPagamentoVO();
            vendaPagamento = EntityUtils.GetEntityByCriteria<VendaPagamentoVO>(em, vendaPagamento,
                ExpressionList.New(() => vendaPagamento,
                () => vendaPagamento.Cliente,
                () => vendaPagamento.FormaPagamento,
                () => vendaPagamento.FormaPagamento.MeioPagamento,
                () => vendaPagamento.IdOrigemControle,
                () => vendaPagamento.MeioPagamentoTroco),
                DetachedCriteria.New(() => vendaPagamento.Venda.Id == venda.Id, () => vendaPagamento.IdOrigemAtendimentoFaturamento == idOrigemAtendimentoFaturamento));

            return vendaPagamento;
        }
    }
}
