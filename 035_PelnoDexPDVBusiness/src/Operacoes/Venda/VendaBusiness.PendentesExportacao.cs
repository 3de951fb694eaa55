using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
    public static partial class VendaBusiness
    {
        /// <summary>
        /// States of a sale closed here whose data still has to reach the back office.
        /// </summary>
        private static readonly VendaEstadoEnum[] EstadosParaExportacao =
        {
            VendaEstadoEnum.Fechada,
            VendaEstadoEnum.NFCeAutorizada,
            VendaEstadoEnum.NFeAutorizada,
            VendaEstadoEnum.NFCeErroAuditoria,
            VendaEstadoEnum.NFeErroAuditoria,
            VendaEstadoEnum.ErroEnvioSistemaGestor,
            VendaEstadoEnum.ReEnviar
        };

        /// <summary>
        /// The newest open sale of the serial number, or null.
        /// </summary>
        public static VendaVO GetUltmaVendaAbertaPorNumeroSerie(IEntityManager em, string numSerie)
        {
            var venda = new VendaVO();
            var dvQuery = QueryCommand.Of(em, venda)
                .Select(GetVendaDefaultExpressionsList())
                .Where(DetachedCriteria.New(() => venda.NumeroSerie == numSerie, () => venda.Estado == VendaEstadoEnum.Aberta))
                .OrderBy(OrderByDesc.New(() => venda.Id))
                .Max(1);

            return dvQuery.ToArray<VendaVO>().FirstOrDefault();
        }

        /// <summary>
        /// The next sale, after ultimaVendaId and in id order, that was closed here and is not yet
        /// in the back office (no IdGestor); limited to one register opening when one is given.
        /// </summary>
        private static VendaVO GetProximaVendaParaExportacao(IEntityManager em, double? aberturaId, double? ultimaVendaId)
        {
            var venda = new VendaVO();
            var estados = new Disjunction();
            foreach (var e in EstadosParaExportacao)
            {
                var estado = e;
                estados.Add(() => venda.Estado == estado);
            }

            var criteria = DetachedCriteria.New(() => venda.IdGestor == null).Add(estados);
            return GetProximaVenda(em, venda, criteria, aberturaId, ultimaVendaId);
        }

        /// <summary>
        /// The next cancelled sale, after ultimaVendaId, whose cancellation is still pending for
        /// the back office.
        /// </summary>
        private static VendaVO GetProximaVendaCanceladaParaExportacao(IEntityManager em, double? aberturaId, double? ultimaVendaId)
        {
            var venda = new VendaVO();
            var pendente = (int)VendaEstadoCancelamento.PENDENTE;
            var criteria = DetachedCriteria.New(() => venda.Estado == VendaEstadoEnum.CANCELADA, () => venda.EstadoCancelamento == pendente);
            return GetProximaVenda(em, venda, criteria, aberturaId, ultimaVendaId);
        }

        private static VendaVO GetProximaVenda(IEntityManager em, VendaVO venda, DetachedCriteria criteria, double? aberturaId, double? ultimaVendaId)
        {
            if (aberturaId.HasValue)
            {
                criteria.Add(() => venda.RegistradoraAbertura.Id == aberturaId.Value);
            }

            if (ultimaVendaId.HasValue)
            {
                criteria.Add(() => venda.Id > ultimaVendaId.Value);
            }

            var query = QueryCommand.Of(em, venda)
                .Select(GetVendaDefaultExpressionsList(venda))
                .Where(criteria)
                .OrderBy(OrderBy.New(() => venda.Id))
                .Max(1);

            return query.ToArray<VendaVO>().FirstOrDefault();
        }

        /// <summary>
        /// The sale type from the service record it comes from, the reverse of
        /// AtendimentoBusiness.GetAtendimentoTipoByVenda; a sale without one is a plain sale.
        /// </summary>
        private static VendaTipoEnum MapVendaTipoFromAtendimento(AtendimentoTempVW atendimento)
        {
            if (atendimento == null)
            {
                return VendaTipoEnum.Venda;
            }

            switch (atendimento.Tipo)
            {
                case PreVendaTipoEnum.PreVenda:
                    return VendaTipoEnum.PedidoVenda;
                case PreVendaTipoEnum.Orcamento:
                    return VendaTipoEnum.OrcamentoVenda;
                case PreVendaTipoEnum.Delivery:
                    return VendaTipoEnum.Delivery;
                case PreVendaTipoEnum.AtendimentoEmAberto:
                case PreVendaTipoEnum.Comanda:
                case PreVendaTipoEnum.MesaComanda:
                    return VendaTipoEnum.AtendimentoGourmet;
                default:
                    return VendaTipoEnum.Venda;
            }
        }

        private static string FormatVendaItemValoresAdicionaisCodigo(VendaVO venda)
        {
            return venda.PreVendaId.HasValue ? $" - Código: {venda.PreVendaId}" : string.Empty;
        }

        private static string FormatVendaItemValoresAdicionaisCpfCnpj(VendaVO venda)
        {
            var identifica = new VendaIdentificaConsumidorVO();
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                identifica = em.GetEntityByCriteria(identifica, ExpressionList.New(() => identifica.CpfCnpj), DetachedCriteria.New(() => identifica.VendaId == venda.Id));
            }

            return string.IsNullOrEmpty(identifica?.CpfCnpj) ? string.Empty : $" - CPF/CNPJ: {identifica.CpfCnpj}";
        }

        private static string FormatVendaItemValoresAdicionaisPlaca(VendaVO venda)
        {
            var identifica = new VendaIdentificaVeiculoVO();
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                identifica = em.GetEntityByCriteria(identifica, ExpressionList.New(() => identifica.Placa), DetachedCriteria.New(() => identifica.VendaId == venda.Id));
            }

            return string.IsNullOrEmpty(identifica?.Placa) ? string.Empty : $" - Placa: {identifica.Placa}";
        }

        /// <summary>
        /// A sale not cancelled nor abandoned that already holds the delivery order.
        /// </summary>
        public static VendaVO GetVendaComEstadoValidoPorDeliveryPedidoId(IEntityManager em, string deliveryPedidoId, string deliveryIdePedido, DateTime? deliveryData, int? deliveryProvider)
        {
            var venda = new VendaVO();
            var criteria = DetachedCriteria.New(() => venda.DeliveryPedidoId == deliveryPedidoId,
                                                () => venda.Estado != VendaEstadoEnum.CANCELADA,
                                                () => venda.Estado != VendaEstadoEnum.AGUARDANDO_FINALIZACAO_COM_CONFIRMACAO);
            if (deliveryProvider.HasValue)
            {
                criteria.Add(() => venda.DeliveryProvider == deliveryProvider);
            }

            return QueryCommand.Of(em, venda)
                .Select(GetVendaDefaultExpressionsList(venda))
                .Where(criteria)
                .OrderBy(OrderByDesc.New(() => venda.Id))
                .Max(1)
                .ToArray<VendaVO>()
                .FirstOrDefault();
        }

        /// <summary>
        /// Refuses a table service whose tab still has a sale closed here and not yet in the back
        /// office, so the table is not billed twice.
        /// </summary>
        public static void ChecarSeComandaContemVendaPendendeDeSincronizacao(IEntityManager em, AtendimentoTempVW atendimento)
        {
            var comandaId = atendimento?.Comanda?.Id;
            if (!comandaId.HasValue)
            {
                return;
            }

            var venda = new VendaVO();
            var estados = new Disjunction();
            foreach (var e in EstadosParaExportacao)
            {
                var estado = e;
                estados.Add(() => venda.Estado == estado);
            }

            var query = em.Query(venda, ExpressionList.New(() => venda.Id), DetachedCriteria.New(() => venda.ComandaId == comandaId, () => venda.IdGestor == null).Add(estados), 0, 1);
            var pendente = query.ToArray<VendaVO>().FirstOrDefault();
            if (pendente != null)
            {
                throw new InvalidOperationException($"Comanda '{comandaId}' contém a venda '{pendente.Id}' pendente de sincronização com o Sistema Gestor.");
            }
        }

        /// <summary>
        /// The sale's items, not cancelled and at the normal price, of the products that reach
        /// their wholesale quantity; the out value is the discount the wholesale price gives.
        /// </summary>
        public static IList<VendaItemVO> GetVendaItemComPrecoAtacadoCollection(IEntityManager em, VendaVO venda, out decimal descontoMaximoValor)
        {
            var resultados = GetVendaItemComPrecoAtacadoResultList(em, venda);
            descontoMaximoValor = resultados.Sum(r => r.PrecoVendaTotal - r.PrecoAtacadoTotal);
            if (resultados.Count == 0)
            {
                return new VendaItemVO[0];
            }

            var produtos = new Disjunction();
            var vendaItem = new VendaItemVO();
            foreach (var r in resultados)
            {
                var produtoId = r.ProdutoId;
                produtos.Add(() => vendaItem.Produto.Id == produtoId);
            }

            return em.GetAllArray<VendaItemVO>(vendaItem, GetVendaItemImpostoExpressionList(vendaItem),
                DetachedCriteria.New(() => vendaItem.Venda.Id == venda.Id, () => vendaItem.Cancelado == false, () => vendaItem.TipoPreco == TipoPrecoEnum.Normal).Add(produtos));
        }

        /// <summary>
        /// The sale's items, not cancelled, sold at an active promotional price, of the given
        /// products.
        /// </summary>
        private static IList<VendaItemVO> GetVendaItemComPrecoProcionalCollection(IEntityManager em, VendaVO venda, IList<double> produtoIds, IEnumerable<Expression<Func<object>>> expressionsUsed)
        {
            if (produtoIds == null || produtoIds.Count == 0)
            {
                return new VendaItemVO[0];
            }

            var vendaItem = new VendaItemVO();
            var produtos = new Disjunction();
            foreach (var id in produtoIds)
            {
                var produtoId = id;
                produtos.Add(() => vendaItem.Produto.Id == produtoId);
            }

            return em.GetAllArray<VendaItemVO>(vendaItem, expressionsUsed,
                DetachedCriteria.New(() => vendaItem.Venda.Id == venda.Id, () => vendaItem.Cancelado == false, () => vendaItem.IsPromocaoAtiva == true).Add(produtos));
        }

        /// <summary>
        /// Takes the wholesale discount off every item that carries it: the item goes back to the
        /// normal price and its taxes are recalculated.
        /// </summary>
        public static void ZerarDescontoPrecoAtacado(IEntityManager em, VendaVO venda)
        {
            var vendaItem = new VendaItemVO();
            var itens = em.GetAllArray<VendaItemVO>(vendaItem, GetVendaItemImpostoExpressionList(vendaItem),
                DetachedCriteria.New(() => vendaItem.Venda.Id == venda.Id, () => vendaItem.TipoPreco == TipoPrecoEnum.PrecoAtacado));

            foreach (var item in itens)
            {
                item.DescontoValor = 0;
                item.DescontoPercentual = 0;
                item.TipoPreco = TipoPrecoEnum.Normal;
                CalcularGravarImpostosVendaItem(em, item, item.PrecoTotal, 0, 0, venda.Modelo);
                em.Save(item, () => item.DescontoValor, () => item.DescontoPercentual, () => item.TipoPreco);
            }
        }

        /// <summary>
        /// Store credit the customer used in sales not yet in the back office: the back office's
        /// balance does not know them yet.
        /// </summary>
        public static decimal GetVendaPagamentoCreditoUsadoPendenteValor(IEntityManager em, double clienteId)
        {
            var vendaPagamento = new VendaPagamentoVO();
            var pagamentos = em.GetAllArray<VendaPagamentoVO>(vendaPagamento,
                ExpressionList.New(() => vendaPagamento.Valor, () => vendaPagamento.FormaPagamento.MeioPagamento.Credito, () => vendaPagamento.Venda.Estado),
                DetachedCriteria.New(() => vendaPagamento.Venda.Cliente.Id == clienteId, () => vendaPagamento.Venda.IdGestor == null));

            return pagamentos.Where(p => p.FormaPagamento?.MeioPagamento?.Credito == true && p.Venda?.Estado != VendaEstadoEnum.CANCELADA).Sum(p => p.Valor);
        }

        /// <summary>
        /// Ids of the sales still open, and of those closed here and not yet in the back office.
        /// </summary>
        public static IList<double> GetVendasAbertasOuNaoEnviadasIds(IEntityManager em)
        {
            var venda = new VendaVO();
            var estados = new Disjunction().Add(() => venda.Estado == VendaEstadoEnum.Aberta);
            foreach (var e in EstadosParaExportacao)
            {
                var estado = e;
                estados.Add(() => venda.Estado == estado);
            }

            return em.GetAllArray<VendaVO>(venda, ExpressionList.New(() => venda.Id), DetachedCriteria.New(() => venda.IdGestor == null).Add(estados))
                     .Select(v => (double)v.Id.Value).ToList();
        }

        /// <summary>
        /// The sale's items whose price in the given table differs from the price they were sold
        /// at, carrying the table price. onValidaItensVendidos sees the table and the tables the
        /// items were sold with; onConfirmaAplicacaoPrecosItensVendidos, given the count, may turn
        /// the application down.
        /// </summary>
        public static IList<VendaItemVO> GetVendaItensComValoresDeTabelaPreco(IEntityManager em, VendaVO venda, TabelaPrecoVO tabelaPreco,
            Action<TabelaPrecoVO, IList<double>> onValidaItensVendidos, Func<int, bool> onConfirmaAplicacaoPrecosItensVendidos)
        {
            var vendaItem = new VendaItemVO();
            var itens = em.GetAllArray<VendaItemVO>(vendaItem, GetVendaItemImpostoExpressionList(vendaItem),
                DetachedCriteria.New(() => vendaItem.Venda.Id == venda.Id, () => vendaItem.Cancelado == false));

            IList<double> tabelasVendidas = itens.Where(i => i.TabelaPreco?.Id != null).Select(i => (double)i.TabelaPreco.Id).Distinct().ToList();
            onValidaItensVendidos?.Invoke(tabelaPreco, tabelasVendidas);

            var resultado = new List<VendaItemVO>();
            var produtoTabelaPreco = new ProdutoTabelaPrecoVO();
            foreach (var item in itens.Where(i => i.Produto?.Id != null))
            {
                var produtoId = item.Produto.Id;
                var preco = em.GetEntityByCriteria(produtoTabelaPreco, ExpressionList.New(() => produtoTabelaPreco.PrecoVenda),
                    DetachedCriteria.New(() => produtoTabelaPreco.ProdutoId == produtoId, () => produtoTabelaPreco.TabelaPrecoId == tabelaPreco.Id));
                var precoTabela = preco?.PrecoVenda ?? 0;
                if (precoTabela == item.PrecoVenda)
                {
                    continue;
                }

                item.PrecoVenda = precoTabela;
                item.Preco = precoTabela;
                item.PrecoTotal = Math.Round(precoTabela * item.Quantidade, 2);
                item.DescontoValor = 0;
                item.DescontoPercentual = 0;
                resultado.Add(item);
            }

            if (resultado.Count > 0 && onConfirmaAplicacaoPrecosItensVendidos != null && !onConfirmaAplicacaoPrecosItensVendidos(resultado.Count))
            {
                return new VendaItemVO[0];
            }

            return resultado;
        }

        /// <summary>
        /// Whether some item of the sale was sold with a price table tied to a payment form; the
        /// out values are that table and its payment form.
        /// </summary>
        public static bool ContemAlgumaVendaItemComTabelaPrecoFormaPagamento(VendaVO venda, FinanceiroFormaPagamentoVO formaPagamento, out TabelaPrecoVO tabelaPreco, out FinanceiroFormaPagamentoVO formaPagamentoTabela)
        {
            tabelaPreco = null;
            formaPagamentoTabela = null;
            if (venda?.Id == null)
            {
                return false;
            }

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var vendaItem = new VendaItemVO();
                var itens = em.GetAllArray<VendaItemVO>(vendaItem,
                    ExpressionList.New(() => vendaItem.TabelaPreco.Id, () => vendaItem.TabelaPreco.Descricao, () => vendaItem.TabelaPreco.PlanoId),
                    DetachedCriteria.New(() => vendaItem.Venda.Id == venda.Id, () => vendaItem.Cancelado == false, () => vendaItem.TabelaPreco.PlanoId != null));

                tabelaPreco = itens.Select(i => i.TabelaPreco).FirstOrDefault(t => t != null);
                if (tabelaPreco == null)
                {
                    return false;
                }

                var planoId = tabelaPreco.PlanoId;
                var forma = new FinanceiroFormaPagamentoVO();
                formaPagamentoTabela = em.GetEntityByCriteria(forma, ExpressionList.New(() => forma.Descricao), DetachedCriteria.New(() => forma.Id == planoId));
                return true;
            }
        }

        /// <summary>
        /// Whether the pump reading is already in an item of a sale that is not cancelled; the out
        /// value describes that item.
        /// </summary>
        public static bool ContemAbastecimentoEmVendaValida(IEntityManager em, AbastecimentoTempVO abastecimentoTemp, out VendaItemAbastecimentoVW vendaItemAbastecimento)
        {
            var vw = new VendaItemAbastecimentoVW();
            var origemId = abastecimentoTemp.OrigemId;
            vendaItemAbastecimento = em.GetAllArray<VendaItemAbastecimentoVW>(vw, ExpressionList.New<object>(() => vw),
                DetachedCriteria.New(() => vw.AbastecimentoOrigemId == origemId, () => vw.VendaEstado != VendaEstadoEnum.CANCELADA, () => vw.Cancelado == false))
                .FirstOrDefault();

            return vendaItemAbastecimento != null;
        }
    }
}
