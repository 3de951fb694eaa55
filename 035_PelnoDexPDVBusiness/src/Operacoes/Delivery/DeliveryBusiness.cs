/*
 * Stores accepted delivery orders and their items in the local point-of-sale database, links them
 * to sales and sale items (and clears those links when a sale is cancelled), and builds the
 * display text and messages for each provider code. Overloads without an IEntityManager open their
 * own manager for the call, and the ones that write also run their own transaction that is rolled
 * back and rethrown on failure. Overloads that take an IEntityManager leave the transaction to the
 * caller. Lookups by IdePedido treat more than one row as a duplicate: GetPedidoByIdePedido and
 * IncluirPedidoAceito delete every row for that id and return null, whereas GetPedidoAceitoByVenda
 * throws instead.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.ZeDelivery;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Business.Operacoes.Delivery
{
    public static class DeliveryBusiness
    {
        /// <summary>
        /// Provider codes compared with VendaVO.DeliveryProvider and PedidoAceitoVO.Provider. Any
        /// other value, null included, gets the generic "Delivery" names and an unformatted order
        /// code.
        /// </summary>
        public const int ZeDeliveryProvider = 1;
        public const int VipCommerceProvider = 2;

        // Representa o tamanho do código do pedido Zé Delivery.
        public const int PedidoZeDeliveryCodigoLength = 9;

        #region Delivery Pedido

        /// <summary>
        /// Opens a manager scoped to this call. The overload it calls materializes the rows with
        /// ToArray before the manager is disposed.
        /// </summary>
        private static IList<PedidoAceitoVO> GetPedidosByIdePedido(string idePedido, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetPedidosByIdePedido(em, idePedido, expressions);
            }
        }

        private static IList<PedidoAceitoVO> GetPedidosByIdePedido(IEntityManager em, string idePedido, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            // A null or empty id returns an empty array without querying, so callers see Count 0
            // rather than null.
            if (string.IsNullOrEmpty(idePedido))
                return new PedidoAceitoVO[0];

            var pedidoAceito = new PedidoAceitoVO();

            // The trailing 0 and 2 are passed to Query, and callers only check whether more than
            // one row came back.
            var result = em.Query(pedidoAceito,
                expressions,
                DetachedCriteria.New(() => pedidoAceito.IdePedido == idePedido),
                0,
                2).ToArray<PedidoAceitoVO>();
            return result;
        }

        /// <summary>
        /// Returns null both for an empty id and for a duplicated one. In the duplicate case it
        /// also deletes data as a side effect, so a read can change the database.
        /// </summary>
        public static PedidoAceitoVO GetPedidoByIdePedido(string idePedido, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            if (string.IsNullOrEmpty(idePedido))
                return null;

            var result = GetPedidosByIdePedido(idePedido, expressions);
            // Two or more rows with the same IdePedido: all of them and their items are deleted in
            // a separate transaction, and null is returned, so the caller sees the order as not
            // accepted and a later IncluirPedidoAceito can store it again cleanly.
            if (result.Count > 1)
            {
                ExcluirPedidoAceito(idePedido);

                return null;
            }

            // FirstOrDefault yields null when no row matched.
            return Enumerable.FirstOrDefault(result);
        }

        public static PedidoAceitoVO GetPedidoAceitoByVenda(VendaVO venda, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            if (venda == null || string.IsNullOrEmpty(venda.DeliveryPedidoId))
                return null;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetPedidoAceitoByVenda(em, venda, expressions);
            }
        }

        /// <summary>
        /// Matches on all four delivery fields copied onto the sale (PedidoId, IdePedido, DataHora
        /// and Provider), so a row whose date or provider differs from the sale is not found. More
        /// than one match throws InvalidOperationException with the duplicate-sale message instead
        /// of deleting anything.
        /// </summary>
        public static PedidoAceitoVO GetPedidoAceitoByVenda(IEntityManager em, VendaVO venda, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            if (venda == null || string.IsNullOrEmpty(venda.DeliveryPedidoId))
                return null;

            var pedidoAceito = new PedidoAceitoVO();

            PedidoAceitoVO[] result = em.Query(pedidoAceito,
                expressions,
                DetachedCriteria.New(() => pedidoAceito.PedidoId == venda.DeliveryPedidoId,
                                         () => pedidoAceito.IdePedido == venda.DeliveryIdePedido,
                                         () => pedidoAceito.DataHora == venda.DeliveryData,
                                         () => pedidoAceito.Provider == venda.DeliveryProvider),
                0,
                2).ToArray<PedidoAceitoVO>();
            if (result.Length > 1)
            {
                throw new InvalidOperationException(GetPedidoDeliveryEstaComDuplicidadeVendaMsg(venda));
            }

            return Enumerable.FirstOrDefault(result);
        }

        /// <summary>
        /// Wraps the deletion in its own transaction, so a failure part-way through rolls back
        /// every delete for this id before rethrowing.
        /// </summary>
        private static void ExcluirPedidoAceito(string idePedido)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    ExcluirPedidoAceito(em, idePedido);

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
        /// Deletes the items of the order rows first and then the order rows. The caller owns the transaction.
        /// </summary>
        private static void ExcluirPedidoAceito(IEntityManager em, string idePedido)
        {
            // Runs inside the caller's transaction and does not commit.
            var pedidoAceito = new PedidoAceitoVO();

            // Loads only the Id of each row for this IdePedido, which is all that is needed to
            // find their items.
            var pedidos = em.GetAllArray(pedidoAceito, ExpressionList.New<object>(() => pedidoAceito.Id), DetachedCriteria.New(() => pedidoAceito.IdePedido == idePedido));

            var pedidoAceitoItem = new PedidoAceitoItemVO();

            // Items are removed per order row before the order rows themselves, so no item row is
            // left referring to a deleted order.
            foreach (var pedido in pedidos)
                em.Delete(pedidoAceitoItem, DetachedCriteria.New(() => pedidoAceitoItem.PedidoAceito.Id == pedido.Id));

            // Deletes every order row carrying this IdePedido in one statement, however many
            // duplicates there were.
            em.Delete(pedidoAceito, DetachedCriteria.New(() => pedidoAceito.IdePedido == idePedido));
        }

        /// <summary>
        /// Inserts or updates the accepted order identified by args.IdePedido inside the caller's
        /// transaction. Only Id, DataHoraAceitacao, IsImpresso and IsConcluido are loaded from an
        /// existing row, because only those values survive the update.
        /// </summary>
        public static PedidoAceitoVO IncluirPedidoAceito(IEntityManager em, IncluiDeliveryPedidoAceitoBusinessArgs args)
        {
            var aceitoVO = new PedidoAceitoVO();

            var result = GetPedidosByIdePedido(em, args.IdePedido, ExpressionList.New<object>(() => aceitoVO.Id,
                                                                                              () => aceitoVO.DataHoraAceitacao,
                                                                                              () => aceitoVO.IsImpresso,
                                                                                              () => aceitoVO.IsConcluido));

            // With duplicates, every existing row is purged and null is returned without saving
            // the new data. Callers must handle null here.
            if (result.Count > 1)
            {
                ExcluirPedidoAceito(em, args.IdePedido);

                return null;
            }

            aceitoVO = Enumerable.FirstOrDefault(result);
            // No existing row means a fresh object, which the same Save below stores as a new row.
            if (aceitoVO == null)
                aceitoVO = new PedidoAceitoVO();

            // Keeps the first acceptance time. For example, an order accepted earlier and imported
            // again keeps its stored time, and args.DataHoraAceitacao is used only for a new row
            // or one whose time is still null.
            DateTime? dataHoraAceitacao = aceitoVO.DataHoraAceitacao ?? args.DataHoraAceitacao;
            // The printed and concluded flags are carried over from the stored row so that
            // re-importing an order does not reset them. Null becomes false, so a new row starts
            // as not printed and not concluded.
            bool isImpresso = aceitoVO.IsImpresso.GetValueOrDefault();
            bool isConcluido = aceitoVO.IsConcluido.GetValueOrDefault();

            // All remaining fields are overwritten from args on every call, so the latest data
            // from the provider replaces what was stored.
            aceitoVO.PedidoId = args.PedidoId;
            aceitoVO.IdePedido = args.IdePedido;
            aceitoVO.CodigoColeta = args.CodigoColeta;
            aceitoVO.DataHora = args.DataHora;
            aceitoVO.FormaPagamento = args.FormaPagamento;
            aceitoVO.SubTotal = args.SubTotal;
            aceitoVO.Desconto = args.Desconto;
            aceitoVO.Frete = args.Frete;
            aceitoVO.Taxa = args.Taxa;
            aceitoVO.ValorTotal = args.ValorTotal;
            aceitoVO.Troco = args.Troco;
            aceitoVO.CpfCnpj = args.CpfCnpj;
            aceitoVO.NomeRazao = args.NomeRazao;
            aceitoVO.Endereco = args.Endereco;
            aceitoVO.Complemento = args.Complemento;
            aceitoVO.Bairro = args.Bairro;
            aceitoVO.Municipio = args.Municipio;
            aceitoVO.Uf = args.Uf;
            aceitoVO.Cep = args.Cep;
            aceitoVO.DataHoraAceitacao = dataHoraAceitacao;
            aceitoVO.IsImpresso = isImpresso;
            aceitoVO.IsConcluido = isConcluido;
            aceitoVO.Provider = args.Provider;

            em.Save(aceitoVO);

            return aceitoVO;
        }

        /// <summary>
        /// Saves one item under an already built order inside the caller's transaction. When
        /// produto is null, ProdutoId and Unidade are null and PrecoVenda is 0, while the remaining
        /// values are stored exactly as given. codigoDelivery is stored in CodigoZeDelivery
        /// whatever the order's provider.
        /// </summary>
        public static void IncluirPedidoAceitoItem(IEntityManager em, PedidoAceitoVO pedidoAceito, ProdutoVW produto, string codigoDelivery, string descricao, string ean, decimal quantidade, decimal preco, decimal precoTotal, decimal descontoValor, decimal freteValor, decimal taxaValor, decimal precoTotalLiquido)
        {
            var itemVO = new PedidoAceitoItemVO();

            itemVO.PedidoAceito = pedidoAceito;
            itemVO.ProdutoId = produto?.Id;
            itemVO.CodigoZeDelivery = codigoDelivery;
            itemVO.Ean = ean;
            itemVO.Descricao = descricao;
            itemVO.Unidade = produto?.Unidade;
            itemVO.PrecoVenda = produto?.PrecoTabela ?? 0;
            itemVO.Quantidade = quantidade;
            itemVO.Preco = preco;
            itemVO.PrecoTotal = precoTotal;
            itemVO.DescontoValor = descontoValor;
            itemVO.FreteValor = freteValor;
            itemVO.TaxaValor = taxaValor;
            itemVO.PrecoTotalLiquido = precoTotalLiquido;

            em.Save(itemVO);
        }

        public static IList<PedidoAceitoItemVO> GetPedidoAceitoItens(string idePedido)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetPedidoAceitoItens(em, idePedido);
            }
        }

        /// <summary>
        /// Filters through the item's parent row by IdePedido, so items of every row sharing that
        /// id are returned together.
        /// </summary>
        public static IList<PedidoAceitoItemVO> GetPedidoAceitoItens(IEntityManager em, string idePedido)
        {
            var pedidoAceitoItem = new PedidoAceitoItemVO();

            return em.GetAllArray(pedidoAceitoItem, ExpressionList.New<object>(() => pedidoAceitoItem), DetachedCriteria.New(() => pedidoAceitoItem.PedidoAceito.IdePedido == idePedido));
        }

        public static IList<PedidoAceitoItemVO> GetPedidoAceitoItens(PedidoAceitoVO pedidoAceito)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetPedidoAceitoItens(em, pedidoAceito);
            }
        }

        /// <summary>
        /// Filters by the parent's Id, so only the items of this specific row are returned.
        /// </summary>
        public static IList<PedidoAceitoItemVO> GetPedidoAceitoItens(IEntityManager em, PedidoAceitoVO pedidoAceito)
        {
            var pedidoAceitoItem = new PedidoAceitoItemVO();

            return em.GetAllArray(pedidoAceitoItem, ExpressionList.New<object>(() => pedidoAceitoItem), DetachedCriteria.New(() => pedidoAceitoItem.PedidoAceito.Id == pedidoAceito.Id));
        }

        /// <summary>
        /// Sets the flag and timestamp on the object passed in before saving, so the caller's
        /// instance shows them even if the save then fails and is rolled back. Only those two
        /// columns are written.
        /// </summary>
        public static void AtribuirPedidoAceitoImpressao(PedidoAceitoVO pedidoAceito)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    pedidoAceito.IsImpresso = true;
                    pedidoAceito.DataHoraImpressao = DateTime.Now;

                    em.Save(pedidoAceito, () => pedidoAceito.IsImpresso, () => pedidoAceito.DataHoraImpressao);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();

                    throw;
                }
            }
        }

        public static void AtribuirPedidoAceitoVenda(VendaVO venda, PedidoAceitoVO pedidoAceito)
        {
            // Does nothing when either side is null.
            if (venda == null || pedidoAceito == null)
                return;

            // Skips the database when the order is already linked to this sale's Id, which avoids
            // a redundant transaction.
            if (pedidoAceito.VendaId == venda.Id)
                return;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    AtribuirPedidoAceitoVenda(em, pedidoAceito, venda);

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
        /// Writes only the VendaId column, leaving the rest of the stored row untouched.
        /// </summary>
        private static void AtribuirPedidoAceitoVenda(IEntityManager em, PedidoAceitoVO pedidoAceito, VendaVO venda)
        {
            pedidoAceito.VendaId = venda.Id;

            em.Save(pedidoAceito, () => pedidoAceito.VendaId);
        }

        /// <summary>
        /// Clears the sale link of the accepted order that matches the sale's delivery fields,
        /// inside the caller's transaction. Only Id is loaded, which is enough for a single-column
        /// save. No match leaves everything unchanged, and a duplicate match throws from
        /// GetPedidoAceitoByVenda.
        /// </summary>
        public static void CancelarPedidoAceitoVenda(IEntityManager em, VendaVO venda)
        {
            var pedidoAceito = new PedidoAceitoVO();
            pedidoAceito = GetPedidoAceitoByVenda(em, venda, ExpressionList.New<object>(() => pedidoAceito.Id));
            if (pedidoAceito != null)
                CancelarPedidoAceitoVenda(em, pedidoAceito);
        }

        private static void CancelarPedidoAceitoVenda(IEntityManager em, PedidoAceitoVO pedidoAceito)
        {
            // Null makes the order free to be linked to another sale.
            pedidoAceito.VendaId = null;

            em.Save(pedidoAceito, () => pedidoAceito.VendaId);
        }

        /// <summary>
        /// Records both the sale Id, taken through vendaItem.Venda, and the sale item Id on the
        /// order item, and saves only those two columns. Caller owns the transaction.
        /// </summary>
        public static void AtribuirPedidoAceitoItemVendaItem(IEntityManager em, PedidoAceitoItemVO pedidoAceitoItem, VendaItemVO vendaItem)
        {
            pedidoAceitoItem.VendaId = vendaItem.Venda.Id;
            pedidoAceitoItem.VendaItemId = vendaItem.Id;

            em.Save(pedidoAceitoItem, () => pedidoAceitoItem.VendaId, () => pedidoAceitoItem.VendaItemId);
        }

        /// <summary>
        /// Finds every order item linked to this sale, loading only the columns that are written
        /// back, and clears both links on each item with one save per item. Caller owns the
        /// transaction.
        /// </summary>
        public static void CancelarPedidoAceitoItemVendaItens(IEntityManager em, VendaVO venda)
        {
            var pedidoAceitoItem = new PedidoAceitoItemVO();

            PedidoAceitoItemVO[] result = em.GetAllArray(pedidoAceitoItem, ExpressionList.New<object>(() => pedidoAceitoItem.Id,
                                                                                                       () => pedidoAceitoItem.PedidoAceito.Id,
                                                                                                       () => pedidoAceitoItem.VendaId,
                                                                                                       () => pedidoAceitoItem.VendaItemId),
                                                                                           DetachedCriteria.New(() => pedidoAceitoItem.VendaId == venda.Id));
            foreach (var item in result)
            {
                item.VendaId = null;
                item.VendaItemId = null;

                em.Save(item, () => item.VendaId, () => item.VendaItemId);
            }
        }

        public static void AtribuirPedidoAceitoConcluido(PedidoAceitoVO pedidoAceito, bool isConcluido)
        {
            // IsConcluido is nullable, so a stored null compared with false counts as a change,
            // and false is then saved explicitly. Null or unchanged input returns without opening
            // a manager.
            if (pedidoAceito == null || pedidoAceito.IsConcluido == isConcluido)
                return;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // Set before saving, so the caller's object keeps the new value even if the
                    // save fails.
                    pedidoAceito.IsConcluido = isConcluido;

                    em.Save(pedidoAceito, () => pedidoAceito.IsConcluido);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();

                    throw;
                }
            }
        }

        public static string FormatPedidoDeliveryDescricao(VendaVO venda)
        {
            return FormatPedidoDeliveryDescricao(venda?.DeliveryProvider);
        }


        public static string FormatPedidoDeliveryDescricao(PedidoAceitoVO pedidoAceito)
        {
            return FormatPedidoDeliveryDescricao(pedidoAceito?.Provider);
        }

        /// <summary>
        /// Prefixes the short provider name with "Pedido ". A null or unknown provider gives
        /// "Pedido Delivery".
        /// </summary>
        public static string FormatPedidoDeliveryDescricao(int? provider)
        {
            string providerDisplayShortName = GetProviderDisplayShortName(provider);

            return "Pedido " + providerDisplayShortName;
        }

        public static string FormatPedidoDeliveryCodigo(VendaVO venda)
        {
            return FormatPedidoDeliveryCodigo(venda?.DeliveryPedidoId, venda?.DeliveryProvider);

        }

        public static string FormatPedidoDeliveryCodigo(PedidoAceitoVO pedidoAceito)
        {
            return FormatPedidoDeliveryCodigo(pedidoAceito?.PedidoId, pedidoAceito?.Provider);
        }

        public static string FormatPedidoDeliveryCodigo(string pedidoId, int? provider)
        {
            // A null id becomes "0", and surrounding spaces are removed before parsing or
            // returning.
            pedidoId = (pedidoId ?? "0").Trim();

            switch (provider)
            {
                case ZeDeliveryProvider:
                    int pedidoIdNumber;

                    // Only a provider-1 id that parses as an int is reformatted. Any other
                    // provider, or text that does not parse, is returned trimmed as it is.
                    if (int.TryParse(pedidoId, out pedidoIdNumber))
                    {
                        // The custom format pads the number to nine digits in groups of three. For
                        // example, "12345" gives 12345, which is shown as "000 012 345".
                        return string.Format("{0:000 000 000}", pedidoIdNumber);
                    }
                    break;
            }

            return pedidoId;
        }

        /// <summary>
        /// Builds the invalid-code message for provider 1, using that provider's short name.
        /// </summary>
        public static string GetPedidoZeDeliveryComCodigoInvalidoMsg(string pedidoId)
        {
            return GetPedidoDeliveryComCodigoInvalidoMsg(ZeDeliveryProvider, pedidoId);
        }

        private static string GetPedidoDeliveryComCodigoInvalidoMsg(int provider, string pedidoId)
        {
            string providerDisplayShortName = GetProviderDisplayShortName(provider);

            return "Pedido " + providerDisplayShortName + " '" + pedidoId + "' é inválido.";
        }

        public static string GetPedidoZeDeliveryComTamanhoCodigoInvalidoMsg(string pedidoId)
        {
            return GetPedidoDeliveryComTamanhoCodigoInvalidoMsg(ZeDeliveryProvider, pedidoId);
        }

        /// <summary>
        /// Reports the length of the id as it was given, untrimmed, next to the id itself.
        /// </summary>
        private static string GetPedidoDeliveryComTamanhoCodigoInvalidoMsg(int provider, string pedidoId)
        {
            string providerDisplayShortName = GetProviderDisplayShortName(provider);

            return string.Format("Pedido {0} '{1}' com tamanho ({2}) inválido.", providerDisplayShortName, pedidoId, pedidoId.Length);
        }

        /// <summary>
        /// Used as the exception text when a sale matches more than one accepted order.
        /// </summary>
        private static string GetPedidoDeliveryEstaComDuplicidadeVendaMsg(VendaVO venda)
        {
            return FormatPedidoDeliveryDescricao(venda) + " está com duplicidade de venda.";
        }

        /// <summary>
        /// Builds a multi-line message: the first sentence is followed by two line breaks, then one
        /// break separates each of the sale's Id, date/time, total (currency with two decimals) and
        /// state description.
        /// </summary>
        public static string GetPedidoDeliveryEstaAssociadoVendaMsg(VendaVO venda)
        {
            return string.Format("{0} já está associado a uma venda.{1}Venda: {2}{3}Data/Hora: {4}{5}Valor: {6}{7}Estado: {8}.",
                                 FormatPedidoDeliveryDescricao(venda),
                                 NewLine(2),
                                 venda.Id,
                                 NewLine(),
                                 FormaterUtils.FormatDateTime(venda.DataHora),
                                 NewLine(),
                                 FormaterUtils.FormatCurrency(venda.ValorTotal, 2),
                                 NewLine(),
                                 EnumUtils.Description(venda.Estado));
        }

        public static string GetProviderDisplayName(VendaVO venda)
        {
            return GetProviderDisplayName(venda?.DeliveryProvider);
        }

        /// <summary>
        /// Long name for providers 1 and 2. Every other value, null included, maps to "Delivery".
        /// </summary>
        public static string GetProviderDisplayName(int? provider)
        {
            switch (provider)
            {
                case ZeDeliveryProvider:
                    return "Zé Delivery";
                case VipCommerceProvider:
                    return "Vip Commerce";
                default:
                    return "Delivery";
            }
        }

        public static string GetProviderDisplayShortName(VendaVO venda)
        {
            return GetProviderDisplayShortName(venda?.DeliveryProvider);
        }

        /// <summary>
        /// Short name used in the descriptions and messages above. Unknown or null providers fall
        /// back to "Delivery", the same as the long name.
        /// </summary>
        public static string GetProviderDisplayShortName(int? provider)
        {
            switch (provider)
            {
                case ZeDeliveryProvider:
                    return "Zé";
                case VipCommerceProvider:
                    return "Vip";
                default:
                    return "Delivery";
            }
        }

        /// <summary>
        /// Repeats the line break total times through StringUtils. The default is a single break.
        /// </summary>
        private static string NewLine(int total = 1)
        {
            return StringUtils.NewLine(total);
        }

        #endregion Delivery Pedido
    }
}
