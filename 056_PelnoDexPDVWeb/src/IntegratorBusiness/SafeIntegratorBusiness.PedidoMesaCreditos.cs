/*
 * Confirms or cancels one table order inside a sale, then recalculates and saves the sale's
 * totals. It also finds or creates a salesperson's open table order, writes customer credit ledger
 * entries as debits (negative value) or credits (positive value), and picks a cash account that
 * has a Pix key. The public-facing order flow opens its own entity manager and transaction, loads
 * the sale and the order, and hands both to the overload that takes an entity manager, which does
 * the work without committing. The credit overloads each load or resolve the ids they need and
 * then pass them to the overload with nullable sale and OS ids, which builds and saves the entry.
 * Every other method runs inside whatever transaction the caller's entity manager already holds.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Web.Utils;
using Safe.Business.Operacoes.ContasReceber;
using Safe.Data.Utils;
using Safe.Domain.Entities.Cadastro.Financeiro;
using Safe.Domain.Entities.Operacao.Atendimento;
using Safe.Domain.Entities.Operacao.ContasReceber;
using Safe.Domain.Entities.Operacao.OS;
using Safe.Domain.Entities.Operacao.Venda;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using VendaPdvVO = PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO;

namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class SafeIntegratorBusiness
    {
        /// <summary>
        /// Each call gets a new entity manager for the company, and all steps share one
        /// transaction. Marking the order, changing its items and saving the totals either all
        /// commit or all roll back.
        /// </summary>
        private static void ConfirmarOuCancelarAtendimentoGourmetPedido(int empresaId, double atendimentoId, double atendimentoMesaPedidoId, bool isGerarImpressoes, bool isCancelamento) {
            using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                try
                {
                    em.BeginTransaction();
                    var vendaSafe = new PdvVendaVO();
                    // Only the Id is loaded, yet the inner overload later saves three total fields
                    // on this partly loaded object; the column list in that save keeps the other
                    // fields from being written.
                    vendaSafe = GetVenda(em, atendimentoId, ExpressionList.New(() => vendaSafe.Id));
                    if (vendaSafe == null)
                        throw new System.InvalidOperationException(string.Format("Atendimento '{0}' inválido no Sistema Gestor.", atendimentoId));
                    
                    // The lookup matches both the sale id and the order id, so an order that
                    // belongs to another sale comes back null and throws.
                    var atendimentoMesaPedido = GetAtendimentoMesaPedido(em, atendimentoId, atendimentoMesaPedidoId);
                    if (atendimentoMesaPedido == null)
                        throw new System.InvalidOperationException(string.Format("Pedido '{0}' (Atendimento: {1}) inválido no Sistema Gestor.", atendimentoMesaPedidoId, atendimentoId));
    
                    ConfirmarOuCancelarAtendimentoGourmetPedido(em, vendaSafe, atendimentoMesaPedido, isGerarImpressoes, isCancelamento);
                    
                    em.CommitTransaction();
                }
                catch(System.Exception)
                {
                    em.RollbackTransaction();
                    // A bare rethrow keeps the original exception and stack trace after the
                    // rollback.
                    throw;
                }
        }

        /// <summary>
        /// Never begins or commits a transaction; the caller owns it. Both branches change the
        /// order and its items first and recompute the totals last, because the totals are summed
        /// from the items.
        /// </summary>
        private static void ConfirmarOuCancelarAtendimentoGourmetPedido(IEntityManager em, VendaVO venda, PdvAtendimentoMesaPedidoVO atendimentoMesaPedido, bool isGerarImpressoes, bool isCancelamento) {
            if(atendimentoMesaPedido == null)
                throw new System.InvalidOperationException("Pedido inválido no Sistema Gestor.");
            if (isCancelamento)
            {
                // On cancel, the order is flagged as cancelled and its items are removed, so the
                // recomputed totals no longer include them.
                MarcarAtendimentoMesaPedidoCancelado(em, atendimentoMesaPedido);
                ExcluirVendaItensPedido(em, venda, atendimentoMesaPedido);

                // Printing is not supported, and this throws after the changes above. When called
                // through the transactional overload, the rollback undoes them.
                if (isGerarImpressoes) {
                    throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado("CancelarAtendimentoGourmetPedido"));
                }
            }
            else
            {
                // On confirm, the order is flagged as sent and its pending items become valid.
                MarcarAtendimentoMesaPedidoEnviado(em, atendimentoMesaPedido);

                // One bulk update sets the valid flag on every item of this sale and order that
                // still has it false; items already valid are left alone. The instance only
                // carries the new value and the shape of the criteria.
                var atendimentoItem_upd = new PdvVendaItemVO() { AtendimentoMesaPedidoPDVValido = true };
                var updCommand = UpdateCommand.Update(em, atendimentoItem_upd, true)
                    .Set(() => atendimentoItem_upd.AtendimentoMesaPedidoPDVValido)
                    .Where(DetachedCriteria.New(
                        () => atendimentoItem_upd.Venda == venda.Id,
                        () => atendimentoItem_upd.AtendimentoMesaPedidoPDV == atendimentoMesaPedido.Id,
                        () => atendimentoItem_upd.AtendimentoMesaPedidoPDVValido == false
                    ));
                updCommand.Execute();
                
                if (isGerarImpressoes) {
                    throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado("ConfirmarAtendimentoGourmetPedido"));
                }
            }

            // The three totals come from helper sums over the sale's items. They must run after
            // the item changes above, or they would reflect the old item set.
            venda.ValorTotal = GetVendaItemValorTotalLiquido(em, venda, true);
            venda.DescontoValor = GetVendaItemValorTotalDescontoGeral(em, venda, true);
            venda.AcrescimoValor = GetVendaItemValorTotalJurosGeral(em, venda, true);
            
            // Only these three columns are written.
            em.Save(venda, 
                () => venda.ValorTotal,
                () => venda.DescontoValor,
                () => venda.AcrescimoValor
            );
        }

        /// <summary>
        /// Reads at most two item ids for the sale and order. The answer needs only to know whether
        /// there are more than one: one matching item gives 1, so false; five give 2 because of the
        /// limit, so true; none gives false.
        /// </summary>
        public static bool HasMultiplosAtendimentoItemValidoOuPendenteByPedidoMesa(IEntityManager em, double vendaId, double atendimentoMesaPedidoId) {
            var atendimentoItemVO = new PdvVendaItemVO();
            var query = QueryCommand.Of(em, atendimentoItemVO)
                .Select(ExpressionList.New(() => atendimentoItemVO.Id))
                .Where(DetachedCriteria.New(
                    () => atendimentoItemVO.Venda == vendaId,
                    () => atendimentoItemVO.AtendimentoMesaPedidoPDV == atendimentoMesaPedidoId
                ))
                .Max(2);

            return query.ToArray<PdvVendaItemVO>().Length > 1;
        }

        /// <summary>
        /// Looks for the salesperson's open order on the sale, meaning one neither sent nor
        /// cancelled. If none exists and isGerarSeNaoExistir is true, a new one is saved. If
        /// isFinalizarAtendimentoMesaPedido is true, the order found or created is flagged as sent
        /// before it is returned. The result is null only when no open order exists and creation is
        /// off.
        /// </summary>
        public static PdvAtendimentoMesaPedidoVO GetAtendimentoMesaPedido(IEntityManager em, string usuario, double vendedorId, double vendaId, double? pontoVendaId, bool isFinalizarAtendimentoMesaPedido, bool isGerarSeNaoExistir = true) {
            var atendimentoMesaPedido = new PdvAtendimentoMesaPedidoVO();
            atendimentoMesaPedido = EntityUtils.GetEntityByCriteria(em, atendimentoMesaPedido, ExpressionList.New(() => atendimentoMesaPedido.Id), 
                DetachedCriteria.New(
                    () => atendimentoMesaPedido.VendaId == vendaId,
                    () => atendimentoMesaPedido.Vendedor.Id == vendedorId,
                    () => atendimentoMesaPedido.Enviado == false,
                    () => atendimentoMesaPedido.Cancelado == false
                ));
            
            if (atendimentoMesaPedido == null && (isGerarSeNaoExistir))
                atendimentoMesaPedido = GravarNovoAtendimentoMesaPedido(em, usuario, vendedorId, vendaId, pontoVendaId);
            
            if (atendimentoMesaPedido != null && isFinalizarAtendimentoMesaPedido)
                MarcarAtendimentoMesaPedidoEnviado(em, atendimentoMesaPedido);
            
            return atendimentoMesaPedido;
            
        }
        
        public static PdvAtendimentoMesaPedidoVO GetAtendimentoMesaPedido(IEntityManager em, double vendaId, double atendimentoMesaPedidoId, ICollection<Expression<Func<object>>> expressions = null) {
            var atendimentoMesaPedido = new PdvAtendimentoMesaPedidoVO();
            // By default only Id and VendaId are loaded, so callers that need other fields must
            // pass their own expressions.
            if (expressions == null)
                expressions = ExpressionList.New(() => atendimentoMesaPedido.Id, () => atendimentoMesaPedido.VendaId);
            
            atendimentoMesaPedido = EntityUtils.GetEntityByCriteria(em, atendimentoMesaPedido, expressions, 
                DetachedCriteria.New(
                    () => atendimentoMesaPedido.VendaId == vendaId,
                    () => atendimentoMesaPedido.Id == atendimentoMesaPedidoId
                ));
            
            return atendimentoMesaPedido;
        }

        /// <summary>
        /// controleId is converted to a double and matched against ControleOrigem. Offset 0 and
        /// count 1, ordered by Id, return the lowest-Id match, or null when there is none. By
        /// default only ControleOrigem is loaded.
        /// </summary>
        public static CRCreditoVO GetCrCreditoByControle(IEntityManager em, string controleId, IEnumerable<Expression<Func<object>>> expressions = null) {
            var crCredito = new CRCreditoVO();
            expressions = expressions ?? ExpressionList.New(() => crCredito.ControleOrigem);
            
            var query = em.Query(crCredito,
                expressions,
                DetachedCriteria.New(() => crCredito.ControleOrigem == ConvertibleUtils.ToDouble(controleId)),
                OrderBy.New(() => crCredito.Id), 0, 1);
            return query.ToArray<CRCreditoVO>().FirstOrDefault();
        }
        
        /// <summary>
        /// Same lookup pattern as the credit ledger search, but over the vale credit view,
        /// returning the lowest-Id row whose origin control matches.
        /// </summary>
        public static CrValeCreditoVW GetCrValeCreditoByControle(IEntityManager em, string controleId, IEnumerable<Expression<Func<object>>> expressions = null) {
            var crCredito = new CrValeCreditoVW();
            expressions = expressions ?? ExpressionList.New(() => crCredito.ControleOrigem);
            
            var query = em.Query(crCredito,
                expressions,
                DetachedCriteria.New(() => crCredito.ControleOrigem == ConvertibleUtils.ToDouble(controleId)),
                OrderBy.New(() => crCredito.Id), 0, 1);
            return query.ToArray<CrValeCreditoVW>().FirstOrDefault();
        }
        
        public static decimal GetCrCreditoSaldo(IEntityManager em, double clienteId) {
            // Delegates directly to the receivables business layer.
            return ContasReceberBusiness.GetCrCreditoSaldo(em, clienteId);
        }
        
        /// <summary>
        /// Abate valor de crédito debitando o valor.
        /// </summary>
        public static void AbaterValorCrCredito(IEntityManager em, double empresaId, DateTime dataHora, double registradoraId, double codBaixa, double clienteId, decimal valor) {
            // Writes a standalone debit for a settlement. For valor 30 this gives Debito 30,
            // Credito 0 and Valor -30. Emission and due dates are cut to the day. The entry has no
            // sale, OS, document number or origin control.
            var crCredito = new CRCreditoVO();
            crCredito.Cliente = clienteId;
            crCredito.Debito = valor;
            crCredito.Credito = decimal.Zero;
            crCredito.Valor = crCredito.Debito * decimal.MinusOne;
            crCredito.Emissao = dataHora.Date;
            crCredito.Vencimento = dataHora.Date;
            crCredito.Empresa = empresaId;
            crCredito.CaixaOrigem = registradoraId;
            crCredito.Observacoes = "Baixa DPL";
            crCredito.CodBaixa = codBaixa;
            em.Save(crCredito);
        }
        
        /// <summary>
        /// Abate valor de crédito debitando o valor.
        /// </summary>
        public static void AbaterValorCrCredito(IEntityManager em, double empresaId, VendaPdvVO vendaPdv, string controleId, PdvVendaVO vendaSafe, decimal valor, string obs) {
            var crCredito = new CRCreditoVO();
            // Only Venda and Cliente are loaded, and only Cliente is used. The debit is linked to
            // the current sale, not to the original credit's sale, and controleId goes into
            // ControleOrigem, so it points back to the original credit.
            crCredito = GetCrCreditoByControle(em, controleId, ExpressionList.New(() => crCredito.Venda, () => crCredito.Cliente));
            if(crCredito == null)
                throw new System.InvalidOperationException("Vale ID Origem '" + controleId + "' inválido no Sistema Gestor.");

            AbaterValorCrCredito(em, empresaId, vendaPdv, crCredito.Cliente, vendaSafe.Id, null, valor, obs, ConvertibleUtils.ToDouble(controleId));
        }

        /// <summary>
        /// Abate valor de crédito debitando o valor.
        /// </summary>
        public static void AbaterValorCrCredito(IEntityManager em, double empresaId, VendaPdvVO vendaPdv, string controleId, PdvOsVO osSafe, decimal valor, string obs) {
            // Same flow as the sale variant, but the debit is linked to the OS instead of a sale.
            var crCredito = new CRCreditoVO();
            crCredito = GetCrCreditoByControle(em, controleId, ExpressionList.New(() => crCredito.Venda, () => crCredito.Cliente));
            if (crCredito == null)
                throw new System.InvalidOperationException("Vale ID Origem '" + controleId + "' inválido no Sistema Gestor.");

            AbaterValorCrCredito(em, empresaId, vendaPdv, crCredito.Cliente, null, osSafe.Id, valor, obs, ConvertibleUtils.ToDouble(controleId));
        }

        /// <summary>
        /// Abate valor de crédito debitando o valor.
        /// </summary>
        public static void AbaterValorCrCredito(IEntityManager em, double empresaId, VendaPdvVO vendaPdv, double clienteId, PdvVendaVO vendaSafe, decimal valor, string obs, double? controleId = null) {
            // vendaSafe is dereferenced directly, so it must not be null; the credit-inclusion
            // overloads use ?. instead.
            AbaterValorCrCredito(em, empresaId, vendaPdv, clienteId, vendaSafe.Id, null, valor, obs, controleId);
        }

        /// <summary>
        /// Abate valor de crédito debitando o valor.
        /// </summary>
        public static void AbaterValorCrCredito(IEntityManager em, double empresaId, VendaPdvVO vendaPdv, double clienteId, PdvOsVO osSafe, decimal valor, string obs, double? controleId = null) {
            AbaterValorCrCredito(em, empresaId, vendaPdv, clienteId, null, osSafe.Id, valor, obs, controleId);
        }
        
        /// <summary>
        /// Abate valor de crédito debitando o valor.
        /// </summary>
        public static void AbaterValorCrCredito(IEntityManager em, double empresaId, VendaPdvVO vendaPdv, double clienteId, double? vendaSafeId, double? osSafeId, decimal valor, string obs, double? controleId = null) {
            // The entry point for every abatimento overload except the settlement one. The callers
            // shown set exactly one of vendaSafeId and osSafeId. Valor is the negated debit, so 30
            // gives Valor -30. The observation text is prefixed with "Abatimento de".
            var crCredito = new CRCreditoVO();
            crCredito.Cliente = clienteId;
            crCredito.Venda = vendaSafeId;
            crCredito.OS = osSafeId;
            crCredito.Debito = valor;
            crCredito.Credito = decimal.Zero;
            crCredito.Valor = crCredito.Debito * decimal.MinusOne;
            crCredito.Emissao = vendaPdv.DataHora.Date;
            crCredito.Vencimento = vendaPdv.DataHora.Date;
            crCredito.Empresa = empresaId;
            // The cash origin comes from the PDV sale's register, so vendaPdv and its Registradora
            // must be loaded.
            crCredito.CaixaOrigem = vendaPdv.Registradora.Id;
            crCredito.Observacoes = "Abatimento de " + obs;
            // The document number is derived from the PDV sale, the same way as in the credit
            // entries.
            crCredito.NumeroDocumento = FormatNumeroDocumentoIdOrigemPdv(vendaPdv);
            crCredito.ControleOrigem = controleId;
            em.Save(crCredito);
        }

        /// <summary>
        /// Inclui valor de crédito creditando o valor.
        /// </summary>
        public static CRCreditoVO IncluirValorCrCredito(IEntityManager em, double empresaId, VendaPdvVO vendaPdv, double clienteId, PdvVendaVO vendaSafe, decimal valor, string obs, double? controleId = null, decimal valorOrigem = 0, bool isVale = false) {
            // The null-conditional lets a null sale produce a credit with no sale link instead of
            // throwing.
            return IncluirValorCrCredito(em, empresaId, vendaPdv, clienteId, vendaSafe?.Id, null, valor, obs, controleId, valorOrigem, isVale);
        }

        /// <summary>
        /// Inclui valor de crédito creditando o valor.
        /// </summary>
        public static CRCreditoVO IncluirValorCrCredito(IEntityManager em, double empresaId, VendaPdvVO vendaPdv, double clienteId, PdvOsVO osSafe, decimal valor, string obs, double? controleId = null, decimal valorOrigem = 0, bool isVale = false) {
            // Same as the sale variant, but a null OS yields a credit with no OS link.
            return IncluirValorCrCredito(em, empresaId, vendaPdv, clienteId, null, osSafe?.Id, valor, obs, controleId, valorOrigem, isVale);
        }
        
        /// <summary>
        /// Inclui valor de crédito creditando o valor.
        /// </summary>
        public static CRCreditoVO IncluirValorCrCredito(IEntityManager em, double empresaId, VendaPdvVO vendaPdv, double clienteId, double? vendaSafeId, double? osSafeId, decimal valor, string obs, double? controleId = null, decimal valorOrigem = 0, bool isVale = false) {
            // Mirror of the debit builder. For valor 50 it gives Credito 50, Debito 0 and Valor
            // 50. valorOrigem and isVale default to 0 and false. The saved entity is returned so
            // the caller can use it afterwards.
            var crCredito = new CRCreditoVO();
            crCredito.Cliente = clienteId;
            crCredito.Venda = vendaSafeId;
            crCredito.OS = osSafeId;
            crCredito.Debito = decimal.Zero;
            crCredito.Credito = valor;
            crCredito.Valor = crCredito.Credito;
            crCredito.Emissao = vendaPdv.DataHora.Date;
            crCredito.Vencimento = vendaPdv.DataHora.Date;
            crCredito.Empresa = empresaId;
            crCredito.CaixaOrigem = vendaPdv.Registradora.Id;
            crCredito.Observacoes = obs;
            crCredito.NumeroDocumento = FormatNumeroDocumentoIdOrigemPdv(vendaPdv);
            crCredito.ControleOrigem = controleId;
            crCredito.ValorOrigem = valorOrigem;
            crCredito.IsVale = isVale;
            em.Save(crCredito);
            return crCredito;
        }
        
        
        /// <summary>
        /// With an id, it loads that account with only ChavePix, and returns it even if the key is
        /// empty. With no id, or when the lookup finds nothing, it falls back to any account with a
        /// non-empty Pix key. Ordering by ChavePixPadrao descending puts default-key accounts
        /// first. The result is null when no account has a key.
        /// </summary>
        public static CaixaContaVO GetCaixaContaPix(IEntityManager em, double? id) {
            CaixaContaVO caixaConta = null;
            var caixaContaVO = new CaixaContaVO();
            
            if (id.HasValue) {
                caixaConta = GetCaixaContaById(em, id.Value, ExpressionList.New(() => caixaContaVO.ChavePix));
            }
            
            if (caixaConta == null) {
                caixaContaVO = new CaixaContaVO();
                // This fallback query loads ChavePix and ChavePixPadrao, unlike the id lookup,
                // which loads only the key.
                var query = QueryCommand.Of(em, caixaContaVO)
                    .Select(ExpressionList.New(() => caixaContaVO.ChavePix, () => caixaContaVO.ChavePixPadrao))
                    .Where(DetachedCriteria.New(
                        () => caixaContaVO.ChavePix != null,
                        () => caixaContaVO.ChavePix != string.Empty
                    )).OrderBy(OrderByDesc.New(() => caixaContaVO.ChavePixPadrao))
                    .Max(1);
    
                return query.ToArray<CaixaContaVO>().FirstOrDefault();
            }

            return caixaConta;
        }
        
    
    
        /// <summary>
        /// Matches on Id only. The expressions argument is passed through unchanged to choose the
        /// loaded columns.
        /// </summary>
        public static CaixaContaVO GetCaixaContaById(IEntityManager em, double id, IEnumerable<Expression<Func<object>>> expressions = null) {
            var caixaConta = new CaixaContaVO();
            return EntityUtils.GetEntityByCriteria(em, caixaConta, expressions, DetachedCriteria.New(() => caixaConta.Id == id));
        
        }

        /// <summary>
        /// Produces a label such as "COO No.: 1234" for numCoo 1234.
        /// </summary>
        private static string FormatNumCoo(int numCoo) {
            return string.Format("COO No.: {0}", numCoo);
        }

        
    }
}
