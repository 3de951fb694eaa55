/*
 * Covers checking whether a sale can be resent or cancelled, cancelling it, creating store-credit
 * vouchers, and merging and cancelling pre-sales in the management system's database. Most public
 * overrides first call the base method and take their payload from its result, turning any base
 * error into an InvalidOperationException. Each then opens an entity manager for the company id.
 * Write paths run inside a transaction that is rolled back and rethrown on any exception. Check
 * methods report InvalidOperationException through wsResult.Invalid, other exceptions through
 * ResultComErro, and stock refresh via SpAtualizaEstoquePorVenda runs only after the entity
 * manager is closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.NFe.Model.Enums;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro.Vale;
using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Results;
using Safe.Business.Operacoes.ContasReceber;
using Safe.Data.Utils;
using Safe.Domain.Entities.Cadastro.Atendimento;
using Safe.Domain.Entities.Operacao.ContasReceber;
using Safe.Domain.Entities.Operacao.NFe;
using Safe.Domain.Entities.Operacao.Venda;
using VendaVO = PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO;
using NfeVO = PelnoDex.PDV.Domain.Entities.Operacao.NFe.NfeVO;
using TipoUtils = Veltatec.Base.Utils.TypeUtils;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class SafeImporter : PelnoDex.PDV.Web.Importer.Importer
    {
        /// <summary>
        /// Passes every argument straight to SafeIntegratorBusiness, so the answer comes entirely
        /// from there.
        /// </summary>
        private bool ChecarSePagamentoPixExiste(IEntityManager em, double registradoraId, double centroCustoId, int numCoo, DateTime data, decimal valor, double? aberturaId)
        {
            return SafeIntegratorBusiness.ChecarSePagamentoPixExiste(em, registradoraId, centroCustoId, numCoo, data, valor, aberturaId);
        }

        /// <summary>
        /// Supplies null as the second argument of the business call and forwards the optional
        /// field expressions, which default to null.
        /// </summary>
        private static PdvVendaPagamentoPrazoVO GetPagamentoPrazo(IEntityManager em, string numeroDocumento, double clienteId, DateTime vencimento, decimal valor, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            return SafeIntegratorBusiness.GetPagamentoPrazo(em, null, numeroDocumento, clienteId, vencimento, valor, expressions);
        }

        /// <summary>
        /// Result becomes true if the sale is not found in the management system, or is found
        /// uncancelled with no note, a note without a state, or a note whose state is Cancelada or
        /// ErroAutorizacao. A cancelled sale throws, and any other note state is passed through the
        /// two note checks before true is set.
        /// </summary>
        public override WsResult ChecarSePodeReenviarVenda(int empresaId, Byte[] zippedVenda)
        {
            WsResult wsResult = base.ChecarSePodeReenviarVenda(empresaId, zippedVenda);

            try
            {
                // Rethrowing the base error as InvalidOperationException sends it to the Invalid
                // branch below instead of ResultComErro.
                if (!String.IsNullOrEmpty(wsResult.Erro))
                    throw new InvalidOperationException(wsResult.Erro);

                VendaVO vendaPdv = (VendaVO) wsResult.Result;

                using (IEntityManager em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    // The lambda below captures vendaSafe, and C# requires a captured local to be
                    // definitely assigned, so it gets a placeholder instance before GetVenda
                    // replaces it.
                    PdvVendaVO vendaSafe = new PdvVendaVO();
                    // The expression list names the Cancelada field for GetVenda, because only
                    // that flag and the Id are read afterwards.
                    vendaSafe = GetVenda(em, vendaPdv, ExpressionList.New(new Expression<Func<object>>[] { () => vendaSafe.Cancelada }));
                    if (vendaSafe != null)
                    {
                        double vendaId = vendaSafe.Id.Value;

                        if (vendaSafe.Cancelada)
                            throw new InvalidOperationException($"Venda '{vendaId}' encontra-se cancelada no Sistema Gestor.");

                        SafeNotaFiscalPropriaVO nfp = SafeIntegratorBusiness.GetNotaFiscalPropriaByVendaId(em, vendaId);
                        if (nfp != null && nfp.Estado.HasValue)
                        {
                            NFeEstado? estadoNfe = GetEstadoNFe(nfp.Estado);

                            // Notes that were cancelled or failed authorisation allow a resend,
                            // while every other known state must pass the note checks.
                            if (TipoUtils.IsNotIn(estadoNfe, NFeEstado.Cancelada, NFeEstado.ErroAutorizacao))
                            {
                                ChecarSePodeReenviarNotaFiscalPropria(nfp);

                                ThrowNFeComDuplicidade(nfp.Modelo, nfp.Serie.ToString(), ConvertibleUtils.ToDouble(nfp.NumeroNF));
                            }
                        }
                    }

                    // A sale missing from the management system also reaches this line, so "not
                    // found" counts as resendable.
                    wsResult.Result = true;
                }
            }
            catch (InvalidOperationException ex)
            {
                // Result is left holding whatever it had when the exception was thrown, and the
                // failure is reported as a validation outcome.
                wsResult.Invalid(ex);
            }
            catch (Exception ex)
            {
                return ResultComErro("ChecarSePodeReenviarVenda", ex);
            }

            return wsResult;
        }

        public override WsResult CancelarVenda(int empresaId, Byte[] zippedEntitySerializableObjectCollection)
        {
            WsResult wsResult = base.CancelarVenda(empresaId, zippedEntitySerializableObjectCollection);

            try
            {
                if (!String.IsNullOrEmpty(wsResult.Erro))
                    throw new InvalidOperationException(wsResult.Erro);

                VendaVO vendaPdv = new VendaVO();
                NfeVO nfe = null;

                // The last VendaVO and the last NfeVO in the collection win. If no VendaVO is
                // present, vendaPdv stays the empty instance created above, so vendaPdv.Id further
                // down cannot hit a null reference.
                IList<PdvEntity> entitySerializableCollection = (IList<PdvEntity>) wsResult.Result;
                foreach (PdvEntity pdvEntity in entitySerializableCollection)
                {
                    switch (pdvEntity)
                    {
                        case VendaVO venda:
                            vendaPdv = venda;
                            break;

                        case NfeVO nfeVO:
                            nfe = nfeVO;
                            break;
                    }
                }

                // Declared outside the using block so the stock refresh and the response can read
                // it after the transaction closes.
                PdvVendaVO vendaSafe = null;
                using (IEntityManager em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        em.BeginTransaction();

                        // A sale not found here skips cancellation, but the transaction still
                        // commits and the response is built with VendaGestorId null.
                        vendaSafe = GetVenda(em, vendaPdv);
                        if (vendaSafe != null)
                            CancelarVenda(em, vendaSafe, vendaPdv, nfe);

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // Runs after the commit and after the entity manager is disposed, so it sees the
                // cancelled state.
                SafeIntegratorBusiness.SpAtualizaEstoquePorVenda(empresaId, vendaSafe);

                // Returns both ids compressed. For example, PDV sale 57 matched to gestor sale 903
                // yields VendaPdvId 57 and VendaGestorId 903.
                wsResult.Result = Compress(new VendaEnviadaResult
                {
                    VendaPdvId = vendaPdv.Id
                    , VendaGestorId = vendaSafe?.Id
                });

                wsResult.Count = 1;
            }
            catch (Exception ex)
            {
                return ResultComErro("CancelarVenda", ex);
            }

            return wsResult;
        }

        /// <summary>
        /// Returns true or throws. vendaPdv takes precedence over vendaSafeId when both are given.
        /// Passing neither throws ArgumentNullException, which is not an InvalidOperationException,
        /// so the public callers route it to ResultComErro rather than Invalid.
        /// </summary>
        private bool ChecarSePodeCancelarVenda(IEntityManager em, bool isPreVenda, VendaVO vendaPdv = null, double? vendaSafeId = null)
        {
            string tipoVenda = isPreVenda ? "Pré-venda" : "Venda"; 

            if (vendaPdv == null && !vendaSafeId.HasValue)
                throw new ArgumentNullException(tipoVenda);

            PdvVendaVO vendaSafe = vendaPdv != null
                ? GetVenda(em, vendaPdv)
                : GetVenda(em, vendaSafeId.Value);

            if (vendaSafe == null)
                throw new InvalidOperationException($"{tipoVenda} '{(vendaSafeId ?? vendaPdv.Id)}' inválida no Sistema Gestor.");

            SafeNotaFiscalPropriaVO nfp = SafeIntegratorBusiness.GetNotaFiscalPropriaByVendaId(em, vendaSafe.Id.Value);
            // A note with no state is treated as no note at all, and the cancellation check is
            // skipped.
            if (nfp != null && nfp.Estado.HasValue)
                ChecarSePodeCancelarNotaFiscalPropria(nfp);

            return true;
        }

        public override WsResult ChecarSePodeCancelarVenda(int empresaId, Byte[] zippedVenda)
        {
            WsResult wsResult = base.ChecarSePodeCancelarVenda(empresaId, zippedVenda);

            try
            {
                if (!String.IsNullOrEmpty(wsResult.Erro))
                    throw new InvalidOperationException(wsResult.Erro);

                VendaVO vendaPdv = (VendaVO) wsResult.Result;

                using (IEntityManager em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    // isPreVenda false only changes the wording of the messages to "Venda".
                    wsResult.Result = ChecarSePodeCancelarVenda(em, false, vendaPdv);
                }
            }
            catch (InvalidOperationException ex)
            {
                wsResult.Invalid(ex);
            }
            catch (Exception ex)
            {
                return ResultComErro("ChecarSePodeCancelarVenda", ex);
            }

            return wsResult;
        }

        /// <summary>
        /// Creating a voucher is idempotent per controleId. The first call creates a credit for the
        /// consumer client worth valorVale and reports that amount as the balance. Any later call
        /// with the same controleId creates nothing and reports the stored balance instead.
        /// </summary>
        public override WsResult GerarVale(int empresaId, Byte[] zippedVenda, string controleId, decimal valorVale, decimal valorOrigem)
        {
            WsResult wsResult = base.GerarVale(empresaId, zippedVenda, controleId, valorVale, valorOrigem);

            try
            {
                if (!String.IsNullOrEmpty(wsResult.Erro))
                    throw new InvalidOperationException(wsResult.Erro);

                VendaVO vendaPdv = (VendaVO)wsResult.Result;

                using (IEntityManager em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        em.BeginTransaction();

                        ValeInclusaoResponse response = new ValeInclusaoResponse{ ControleId = controleId };

                        // Looking up by controleId first is what keeps repeated calls from
                        // creating duplicate credits.
                        CRCreditoVO credito = SafeIntegratorBusiness.GetCrCreditoByControle(em, controleId);
                        if (credito == null)
                        {
                            double clienteConsumidorId = SafeIntegratorBusiness.GetClienteConsumidorId(em);

                            string observacoes = $"Saldo Inicial Vale Manual - Venda PDV No.: {vendaPdv.Id} - COO: {vendaPdv.NumCOO}";

                            // controleId is converted to a number for the credit record, and no
                            // gestor sale is linked (null PdvVendaVO). For example, controleId
                            // "8812" with valorVale 50 stores control 8812 and a starting balance
                            // of 50.
                            SafeIntegratorBusiness.IncluirValorCrCredito(em, (double) empresaId, vendaPdv, clienteConsumidorId, (PdvVendaVO)null, valorVale, observacoes, ConvertibleUtils.ToDouble(controleId), valorOrigem, true);

                            response.Saldo = valorVale;
                        }
                        else
                        {
                            // The balance comes from the stored credit and can differ from
                            // valorVale if the voucher has been used since.
                            response.Saldo = ContasReceberBusiness.GetCrCreditoValeSaldo(em, controleId);
                        }                        

                        // The response is compressed before the commit. If the commit throws, the
                        // rollback runs and ResultComErro replaces this result.
                        wsResult.Result = Compress(response);
                        wsResult.Count = 1;

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }               
            }
            catch (Exception ex)
            {
                return ResultComErro("GerarVale", ex);
            }

            return wsResult;
        }

        /// <summary>
        /// Builds one new open pre-sale from several existing pre-sales. It copies all their items
        /// under the new sale, then writes the totals summed from those items. Everything happens
        /// in one transaction, and the new sale's id is returned.
        /// </summary>
        public override WsResult IniciarPreVenda(int empresaId, byte[] zippedPrevendaInclusao)
        {
            WsResult wsResult = base.IniciarPreVenda(empresaId, zippedPrevendaInclusao);

            try
            {
                if (!string.IsNullOrEmpty(wsResult.Erro))
                    throw new InvalidOperationException(wsResult.Erro);

                // Both checks the payload type and binds it. Any other type fails with the generic
                // invalid-export message.
                if (!(wsResult.Result is PreVendaIncluisao prevendaInclusao))
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);

                PdvVendaVO vendaSafe = null;
                using (IEntityManager em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        em.BeginTransaction();

                        IList<PdvVendaVO> vendaCollection = SafeIntegratorBusiness.GetVendaCollectionByPreVendaIds(em, prevendaInclusao.PreVendaIds);
                        // Both emptiness checks run before anything is saved, so nothing is
                        // written when there is nothing to merge.
                        if (vendaCollection.Count == 0)
                            throw new InvalidOperationException("Não contém pré-vendas para mesclagem no Sistema Gestor.");

                        IList<PdvVendaItemVO> vendaItemCollection = SafeIntegratorBusiness.GetVendaItemCollection(em, prevendaInclusao.PreVendaIds);
                        if (vendaItemCollection.Count == 0)
                            throw new InvalidOperationException("Não contém itens de pré-venda para mesclagem no Sistema Gestor.");

                        PdvOperadorVW operador = GetOperador(em, prevendaInclusao.OperadorId);

                        // One timestamp feeds both Data (date only) and Hora ("HH:mm"), so the two
                        // fields always agree.
                        DateTime dataCad = DateTime.Now;

                        // Joins the ids with ", " and adds no separator before the first one. For
                        // example, ids 10, 11 and 12 give "Pré-Vendas Mescladas (PDV): 10, 11,
                        // 12".
                        string observacoes = "Pré-Vendas Mescladas (PDV): " + prevendaInclusao.PreVendaIds.Aggregate("", (current, next) => (!string.IsNullOrEmpty(current) ? current + ", " : "") + next);

                        vendaSafe = new PdvVendaVO();
                        vendaSafe.Cliente = prevendaInclusao.ClienteId;
                        vendaSafe.Comprador = prevendaInclusao.Comprador;
                        vendaSafe.CaixaConta = 0;
                        vendaSafe.Vendedor = prevendaInclusao.VendedorId;
                        vendaSafe.Data = dataCad.Date;
                        vendaSafe.Hora = dataCad.ToString("HH:mm");
                        vendaSafe.Fechada = false;
                        vendaSafe.PreVenda = true;
                        vendaSafe.Cancelada = false;
                        // Proposta stores the PDV sale id as text. PalmPedido stores the origin
                        // key built from that id, the serial number and the movement date.
                        vendaSafe.Proposta = Convert.ToString(prevendaInclusao.VendaId);
                        vendaSafe.Observacoes = observacoes;
                        vendaSafe.Usuario = operador.DefaultText;
                        vendaSafe.PalmPedido = FormatPedidoIdOrigemPdv(prevendaInclusao.VendaId, prevendaInclusao.NumeroSerie, prevendaInclusao.DataMovimento);

                        // The first save writes only the listed header fields. It must give
                        // vendaSafe an Id, because each item below reads Id.Value.
                        em.Save(vendaSafe, new Expression<Func<object>>[]
                        {
                            () => vendaSafe.Cliente,
                            () => vendaSafe.Comprador,
                            () => vendaSafe.CaixaConta,
                            () => vendaSafe.Vendedor,
                            () => vendaSafe.Data,
                            () => vendaSafe.Hora,
                            () => vendaSafe.Fechada,
                            () => vendaSafe.PreVenda,
                            () => vendaSafe.Cancelada,
                            () => vendaSafe.Proposta,
                            () => vendaSafe.Observacoes,
                            () => vendaSafe.Usuario,
                            () => vendaSafe.PalmPedido
                        });

                        decimal valorItemPvGerado = 0;
                        decimal descontoItemGerado = 0;
                        decimal jurosItemGerado = 0;
                        decimal freteItemGerado = 0;

                        foreach (PdvVendaItemVO vendaItemSafe in vendaItemCollection)
                        {
                            // Clearing the id and the loaded state detaches the item from its
                            // original pre-sale row, so the save below writes it under the new
                            // sale.
                            vendaItemSafe.SetEntityId(null);
                            vendaItemSafe.MakeUnloaded();

                            vendaItemSafe.Venda = vendaSafe.Id.Value;

                            // Each item's net value is rounded to 2 places before it is added, so
                            // the total is a sum of rounded lines. For example, price 12.5,
                            // quantity 3, discount 2.25 and interest 0.4 give 35.65. Freight is
                            // kept out of this value and totalled separately.
                            valorItemPvGerado += MathUtils.Round(vendaItemSafe.PrecoVenda * vendaItemSafe.Quantidade - vendaItemSafe.DescontoGeralValor + vendaItemSafe.JurosGeralValor, 2);
                            descontoItemGerado += vendaItemSafe.DescontoGeralValor;
                            jurosItemGerado += vendaItemSafe.JurosGeralValor;
                            freteItemGerado += vendaItemSafe.FreteGeralValor;

                            em.Save(vendaItemSafe, new Expression<Func<object>>[]
                            {
                                () => vendaItemSafe.Venda,
                                () => vendaItemSafe.Produto,
                                () => vendaItemSafe.Numero,
                                () => vendaItemSafe.Descricao,
                                () => vendaItemSafe.Quantidade,
                                () => vendaItemSafe.PrecoTabela,
                                () => vendaItemSafe.PrecoCompra,
                                () => vendaItemSafe.PrecoCusto,
                                () => vendaItemSafe.PrecoVenda,
                                () => vendaItemSafe.DescontoValor,
                                () => vendaItemSafe.DescontoPercentual,
                                () => vendaItemSafe.DescontoGeralValor,
                                () => vendaItemSafe.JurosGeralValor,
                                () => vendaItemSafe.FreteGeralValor,
                                () => vendaItemSafe.FreteGeralItemValor,
                                () => vendaItemSafe.VendedorComissao,
                                () => vendaItemSafe.ComissaoPercentual,
                                () => vendaItemSafe.ComissaoValor
                            });
                        }

                        // A second save writes only the four totals, which are known only after
                        // every item has been processed.
                        vendaSafe.ValorTotal = valorItemPvGerado;
                        vendaSafe.DescontoValor = descontoItemGerado;
                        vendaSafe.AcrescimoValor = jurosItemGerado;
                        vendaSafe.FreteValor = freteItemGerado;

                        em.Save(vendaSafe, new Expression<Func<object>>[]
                        {
                            () => vendaSafe.ValorTotal,
                            () => vendaSafe.DescontoValor,
                            () => vendaSafe.AcrescimoValor,
                            () => vendaSafe.FreteValor
                        });

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                wsResult.Result = vendaSafe?.Id;
                wsResult.Count = 1;
            }
            catch (Exception ex)
            {
                return ResultComErro("IniciarPreVenda", ex);
            }
            return wsResult;
        }

        public override WsResult CancelarPreVenda(int empresaId, double preVendaId, double operadorId, string motivo)
        {
            // Does not call the base method. The pre-sale is looked up directly by id.
            WsResult wsResult = new WsResult();

            try
            {
                PdvVendaVO vendaSafe = null;
                using (IEntityManager em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        em.BeginTransaction();

                        // An id with no matching sale commits nothing and still reports success
                        // with the requested id.
                        vendaSafe = GetVenda(em, preVendaId);
                        if (vendaSafe != null)
                        {
                            string usuario = GetUsuarioNome(em, operadorId);
                            // This overload records the operator's name and the reason for the
                            // cancellation.
                            CancelarVenda(em, vendaSafe, usuario, motivo);
                        }

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // Stock is refreshed only after the transaction is committed and the entity
                // manager is closed.
                SafeIntegratorBusiness.SpAtualizaEstoquePorVenda(empresaId, vendaSafe);

                wsResult.Result = preVendaId;
                wsResult.Count = 1;
            }
            catch (Exception ex)
            {
                return ResultComErro("CancelarPreVenda", ex);
            }

            return wsResult;
        }

        public override WsResult ChecarSePodeCancelarPreVendas(int empresaId, double[] preVendaIds)
        {
            WsResult wsResult = new WsResult();

            try
            {
                using (IEntityManager em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    // Ids are checked in order, and the first failing pre-sale throws and stops
                    // the loop. When every check passes, Result is true. An empty array never
                    // assigns Result at all.
                    foreach (double preVendaId in preVendaIds)
                    {
                        wsResult.Result = ChecarSePodeCancelarVenda(em, true, null, preVendaId);
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                wsResult.Invalid(ex);
            }
            catch (Exception ex)
            {
                return ResultComErro("ChecarSePodeCancelarPreVendas", ex);
            }

            return wsResult;
        }
    }
}
