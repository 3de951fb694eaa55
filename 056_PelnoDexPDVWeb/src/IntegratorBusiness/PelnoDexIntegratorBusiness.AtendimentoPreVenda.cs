/*
 * Reads and writes PDV attendances, their items, pre-sales, register closings and credit vouchers
 * through an IEntityManager. Each query method builds a fresh value object as a template. Lambdas
 * over that template name the columns to load, with a default list when the caller passes none,
 * and build the filter that EntityUtils, the entity manager or QueryCommand then runs. Overloads
 * with fewer parameters only forward to a general private or public overload. Most methods use the
 * caller's entity manager; GetAllPreVendasNaoPendentes creates its own and disposes it before
 * returning. Many filters also include the company id, so callers must supply it.
 */
#region "imports..."

using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using PelnoDex.Domain.Entities.PDV;
using PelnoDex.Domain.Enums.Atendimento;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
#endregion

namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class PelnoDexIntegratorBusiness
    {
        #region Métodos públicos


        /// <summary>
        /// Finds the closing record of one register opening by the opening id, loading the opening
        /// and operation ids and every ValorConferencia amount.
        /// </summary>
        public static RegistradoraEncerramentoVO GetRegistradoraEncerramentoByRegistradoraAberturaId(IEntityManager em, double registradoraAberturaId)
        {
            // This instance serves only as the template the lambdas below point at; the variable
            // is then replaced by whatever the lookup returns.
            RegistradoraEncerramentoVO registradoraEncerramentoElretec = new RegistradoraEncerramentoVO();

            registradoraEncerramentoElretec = EntityUtils.GetEntityByCriteria<RegistradoraEncerramentoVO>(em, registradoraEncerramentoElretec, ExpressionList.New(
                () => registradoraEncerramentoElretec.Abertura.Id,
                () => registradoraEncerramentoElretec.Operacao.Id,
                () => registradoraEncerramentoElretec.ValorConferenciaDinheiro,
                () => registradoraEncerramentoElretec.ValorConferenciaCartao,
                () => registradoraEncerramentoElretec.ValorConferenciaDuplicata,
                () => registradoraEncerramentoElretec.ValorConferenciaCheque,
                () => registradoraEncerramentoElretec.ValorConferenciaVale,
                () => registradoraEncerramentoElretec.ValorConferenciaBoleto,
                () => registradoraEncerramentoElretec.ValorConferenciaCredito,
                () => registradoraEncerramentoElretec.ValorConferenciaPix),
                DetachedCriteria.New(
                () => registradoraEncerramentoElretec.Abertura.Id == registradoraAberturaId));

            // The filter has no company condition, so the opening id alone selects the closing.
            return registradoraEncerramentoElretec;
        }

        /// <summary>
        /// Creates and saves an operation, then a new open attendance linked to it, and returns
        /// that attendance.
        /// </summary>
        public static AtendimentoVO GravarNovoAtendimento(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, ClienteVO cliente, VendedorVO vendedor, string operacaoDescricao = null)
        {
            // A null or empty description falls back to "Atendimento", so the saved operation
            // always has a description.
            if (string.IsNullOrEmpty(operacaoDescricao))
            {
                operacaoDescricao = "Atendimento";
            }

            // gravar operação
            var operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
            operacao.Descricao = operacaoDescricao;
            // The operation is saved before the attendance, whose Operacao property points to it.
            em.Save(operacao);

            // gravar atendimento
            var atendimento = new AtendimentoVO();
            // A new attendance starts open both as an attendance and as a service order, is
            // flagged as PDV, is stamped with the current date and time, and has every total,
            // discount and surcharge at zero.
            atendimento.Empresa = empresa;
            atendimento.Cliente = cliente;
            atendimento.Vendedor = vendedor;
            atendimento.Estado = AtendimentoEstadoEnum.Aberto;
            atendimento.OrdemServicoEstado = OrdemServicoEstadoEnum.Aberto;
            atendimento.Tipo = AtendimentoTipoEnum.Atendimento;
            atendimento.Operacao = operacao;
            atendimento.DataHora = DateTime.Now;
            atendimento.Hora = DateTime.Now.TimeOfDay;
            atendimento.DataHoraAbertura = DateTime.Now;
            atendimento.IsPdv = true;
            atendimento.ValorTotalBruto = 0;
            atendimento.ValorTotalLiquido = 0;
            atendimento.DescontoPercentual = 0;
            atendimento.DescontoValor = 0;
            atendimento.DescontoProdutoPercentual = 0;
            atendimento.DescontoProdutoValor = 0;
            atendimento.AcrescimoPercentual = 0;
            atendimento.AcrescimoValor = 0;
            atendimento.AcrescimoProdutoPercentual = 0;
            atendimento.AcrescimoProdutoValor = 0;

            // Save is passed one expression for each property set above; when a new property is
            // set, add it to this list as well so the two stay in step.
            em.Save(atendimento,
                () => atendimento.Empresa,
                () => atendimento.Cliente,
                () => atendimento.Vendedor,
                () => atendimento.Estado,
                () => atendimento.OrdemServicoEstado,
                () => atendimento.Tipo,
                () => atendimento.Operacao,
                () => atendimento.DataHora,
                () => atendimento.Hora,
                () => atendimento.DataHoraAbertura,
                () => atendimento.IsPdv,
                () => atendimento.ValorTotalBruto,
                () => atendimento.ValorTotalLiquido,
                () => atendimento.DescontoPercentual,
                () => atendimento.DescontoValor,
                () => atendimento.DescontoProdutoPercentual,
                () => atendimento.DescontoProdutoValor,
                () => atendimento.AcrescimoPercentual,
                () => atendimento.AcrescimoValor,
                () => atendimento.AcrescimoProdutoPercentual,
                () => atendimento.AcrescimoProdutoValor);
            // The caller gets back the same instance that was passed to Save.
            return atendimento;
        }

        /// <summary>
        /// Looks up by origin id: passing a null id makes the general overload filter on
        /// IdOrigemPdv.
        /// </summary>
        public static AtendimentoVO GetAtendimento(IEntityManager em, double empresaId, string atendimentoIdOrigemPdv, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            return GetAtendimento(em, empresaId, atendimentoIdOrigemPdv, null, expressions);
        }

        /// <summary>
        /// Looks up by id: the origin id passed on is null and plays no part, because a non-null id
        /// takes precedence.
        /// </summary>
        public static AtendimentoVO GetAtendimento(IEntityManager em, double empresaId, double id, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            return GetAtendimento(em, empresaId, null, id, expressions);
        }

        /// <summary>
        /// Finds one attendance of a company, either by id or by origin id. When id is non-null it
        /// is used and atendimentoIdOrigemPdv is ignored. When id is null, IdOrigemPdv is compared
        /// with the string as given, even if that string is null.
        /// </summary>
        public static AtendimentoVO GetAtendimento(IEntityManager em, double empresaId, string atendimentoIdOrigemPdv, double? id, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            AtendimentoVO atendimento = new AtendimentoVO();

            if (expressions == null)
            {
                // When no columns are given, the default loads the whole Operacao reference and,
                // through the comanda, its IsEntrega flag, along with the totals and observations.
                expressions = ExpressionList.New(
                    () => atendimento.Id,
                    () => atendimento.Empresa.Id,
                    () => atendimento.Operacao,
                    () => atendimento.Vendedor.Id,
                    () => atendimento.Cliente.Id,
                    () => atendimento.Cliente.Pessoa.Id,
                    () => atendimento.Estado,
                    () => atendimento.DataHora,
                    () => atendimento.Hora,
                    () => atendimento.ValorTotalBruto,
                    () => atendimento.ValorTotalLiquido,
                    () => atendimento.Observacoes,
                    () => atendimento.Comanda.Id,
                    () => atendimento.Comanda.IsEntrega);
            }

            // The company condition is always present; either the id or the origin id condition is
            // added after it.
            DetachedCriteria criteria = DetachedCriteria.New(() => atendimento.Empresa.Id == empresaId);

            if (id != null)
            {
                criteria.Add(() => atendimento.Id == id);
            }
            else
            {
                criteria.Add(() => atendimento.IdOrigemPdv == atendimentoIdOrigemPdv);
            }

            // The query is ordered by Id and capped with Max(1); FirstOrDefault yields null when
            // no row matches.
            var qc = QueryCommand.Of(em, atendimento)
                .Select(expressions)
                .Where(criteria)
                .OrderBy(OrderBy.New(() => atendimento.Id))
                .Max(1);

            return qc.ToArray<AtendimentoVO>().FirstOrDefault();
        }

        /// <summary>
        /// Returns the items of one table order that have not yet been sent.
        /// </summary>
        public static IList<AtendimentoItemVO> GetAtendimentoItensPendentesByAtendimentoMesa(IEntityManager em, AtendimentoMesaPedidoVO atendimentoMesa, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();

            if (expressions == null)
            {
                // The default columns are the item's id, packaging id, quantity, price-table id,
                // and the ids of its attendance and that attendance's company.
                expressions = ExpressionList.New(
                    () => atendimentoItem.Id,
                    () => atendimentoItem.ProdutoEmbalagem.Id,
                    () => atendimentoItem.Quantidade,
                    () => atendimentoItem.IdTabelaPreco,
                    () => atendimentoItem.Atendimento.Id,
                    () => atendimentoItem.Atendimento.Empresa.Id);
            }

            // Besides the order id, the item must belong to the same session and company as the
            // order. Because of that, atendimentoMesa.Atendimento and its Empresa must be set.
            // Only items still pending (not sent: Invalido until the order is sent) are returned.
            var result = em.GetAllArray<AtendimentoItemVO>(atendimentoItem, expressions, DetachedCriteria.New(
                 () => atendimentoItem.AtendimentoMesaPedido.Id == atendimentoMesa.Id,
                () => atendimentoItem.AtendimentoMesaPedido.Atendimento.Id == atendimentoMesa.Atendimento.Id,
                () => atendimentoItem.AtendimentoMesaPedido.Atendimento.Empresa.Id == atendimentoMesa.Atendimento.Empresa.Id,
                () => atendimentoItem.Estado == AtendimentoItemEstadoEnum.Invalido));

            return result;
        }

        /// <summary>
        /// Builds the user from usuarioId with NewUsuarioLoaded, then passes it with the attendance
        /// to PreVendaBusiness.GerarPreVenda, which produces the result.
        /// </summary>
        public static PreVendaVO GerarPreVenda(IEntityManager em, AtendimentoVO atendimento, double usuarioId)
        {
            var usuario = NewUsuarioLoaded(usuarioId);
            return PreVendaBusiness.GerarPreVenda(em, usuario, atendimento);
        }

        /// <summary>
        /// Finds the pre-sale of an attendance. The match is on the attendance id and on the
        /// attendance's company id, so atendimento.Empresa must be set.
        /// </summary>
        public static PreVendaVO GetPreVenda(IEntityManager em, AtendimentoVO atendimento, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            PreVendaVO preVenda = new PreVendaVO();

            if (expressions == null)
            {
                // The default columns include the attendance's IdOrigemPdv, which links the
                // pre-sale back to the PDV-side attendance.
                expressions = ExpressionList.New(
                    () => preVenda.Id,
                    () => preVenda.Empresa.Id,
                    () => preVenda.Atendimento.Id,
                    () => preVenda.Atendimento.Empresa.Id,
                    () => preVenda.Atendimento.IdOrigemPdv);
            }

            preVenda = EntityUtils.GetEntityByCriteria<PreVendaVO>(em, preVenda, expressions, DetachedCriteria.New(
                () => preVenda.Atendimento.Id == atendimento.Id,
                () => preVenda.Empresa.Id == atendimento.Empresa.Id));

            return preVenda;
        }



        /// <summary>
        /// Finds a pre-sale by its own id. The company id must also match, so an id belonging to
        /// another company returns no match.
        /// </summary>
        public static PreVendaVO GetPreVenda(IEntityManager em, double preVendaId, double empresaId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            PreVendaVO preVenda = new PreVendaVO();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                    () => preVenda.Id,
                    () => preVenda.Empresa.Id,
                    () => preVenda.Atendimento.Id,
                    () => preVenda.Atendimento.Empresa.Id,
                    () => preVenda.Atendimento.IdOrigemPdv);
            }

            preVenda = EntityUtils.GetEntityByCriteria<PreVendaVO>(em, preVenda, expressions, DetachedCriteria.New(
                 () => preVenda.Id == preVendaId,
                 () => preVenda.Empresa.Id == empresaId));

            return preVenda;
        }

        /// <summary>
        /// Opens an entity manager for PelnoDexEntity, which is disposed when the method returns,
        /// and delegates to GetAllPreVendasNaoAbertas. Pre-sales counted here as not pending are
        /// those whose state is anything other than Pendente.
        /// </summary>
        public static IList<PreVendaVO> GetAllPreVendasNaoPendentes(IList<double> preVendaIds, double empresaId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetAllPreVendasNaoAbertas(em, preVendaIds, empresaId, expressions);
            }
        }

        /// <summary>
        /// The company's open attendances on a tab (table or delivery), on the given tabs only when
        /// some are given.
        /// </summary>
        public static IList<AtendimentoVO> GetAtendimentosMesa(IEntityManager em, double empresaId, IList<double> comandaIds, IEnumerable<Expression<Func<object>>> expressions)
        {
            var atendimento = new AtendimentoVO();
            // The Comanda.Id != null condition keeps only attendances tied to a tab. A null
            // comandaIds list leaves that as the only tab condition.
            var criteria = DetachedCriteria.New(
                () => atendimento.Empresa.Id == empresaId,
                () => atendimento.Estado == AtendimentoEstadoEnum.Aberto,
                () => atendimento.Comanda.Id != null);

            if (comandaIds != null)
            {
                // The ids are boxed into an object array because that is the form the In
                // restriction receives here.
                var ids = comandaIds.Cast<object>().ToArray();
                criteria.Add(() => RestrictionExtensions.In(atendimento.Comanda.Id, ids));
            }

            return em.GetAllList(atendimento, expressions, criteria);
        }

        /// <summary>
        /// The company's pre-sales among the given ids that are no longer open (pending): concluded,
        /// cancelled or returned. By default with their id and state.
        /// </summary>
        private static IList<PreVendaVO> GetAllPreVendasNaoAbertas(IEntityManager em, IList<double> preVendaIds, double empresaId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var preVenda = new PreVendaVO();
            // preVendaIds must not be null, because Cast throws ArgumentNullException on a null
            // source.
            var ids = preVendaIds.Cast<object>().ToArray();

            // A null expressions argument falls back to loading only the id and the state.
            return em.GetAllList(preVenda, expressions ?? ExpressionList.New(() => preVenda.Id, () => preVenda.Estado), DetachedCriteria.New(
                () => RestrictionExtensions.In(preVenda.Id, ids),
                () => preVenda.Empresa.Id == empresaId,
                () => preVenda.Estado != PreVendaEstadoEnum.Pendente));
        }

        /// <summary>
        /// Filters by date range only; the preVendaId passed on is null.
        /// </summary>
        public static IList<PreVendaPdvVW> GetPreVendasPdv(IEntityManager em, DateTime? dataInicial, DateTime? dataFinal, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            return GetPreVendasPdv(em, null, dataInicial, dataFinal, expressions);
        }

        /// <summary>
        /// Filters by a single pre-sale id; both dates are passed on as null.
        /// </summary>
        public static IList<PreVendaPdvVW> GetPreVendasPdv(IEntityManager em, double preVendaId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            return GetPreVendasPdv(em, preVendaId, null, null, expressions);
        }


        /// <summary>
        /// Starts from an empty criteria object and adds one condition for each argument that is
        /// non-null. With every argument null, the query returns every row of the view, with the
        /// default columns of id and total value.
        /// </summary>
        private static IList<PreVendaPdvVW> GetPreVendasPdv(IEntityManager em, double? preVendaId, DateTime? dataInicial = null, DateTime? dataFinal = null, IEnumerable<Expression<Func<object>>> expressions = null)
        {

            PreVendaPdvVW preVenda = new PreVendaPdvVW();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                    () => preVenda.Id,
                    () => preVenda.ValorTotal
                    );
            }

            var criteria = DetachedCriteria.New();

            if (preVendaId != null)
            {
                criteria.Add(() => preVenda.Id == preVendaId);
            }
            if (dataInicial != null)
            {
                // The start bound is truncated to midnight, so the whole first day is included.
                // For example, day D at 15:30 becomes day D at 00:00.
                criteria.Add(() => preVenda.DataHora >= dataInicial.Value.Date);
            }
            if (dataFinal != null)
            {
                // The end bound is the midnight after the final day, so the whole final day is
                // included.
                var dataFinalLimite = dataFinal.Value.Date.AddDays(1);
                criteria.Add(() => preVenda.DataHora < dataFinalLimite);
            }
            return em.GetAllArray(preVenda, expressions, criteria);
        }

        /// <summary>
        /// Returns pre-sales from the view dated before the current day's midnight, meaning any
        /// earlier day; it has no company or state condition.
        /// </summary>
        public static IList<PreVendaPdvVW> GetPreVendasPdvComCancelamentoPendente(IEntityManager em, IEnumerable<Expression<Func<object>>> expressions = null)
        {

            PreVendaPdvVW preVenda = new PreVendaPdvVW();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                    () => preVenda.Id,
                    () => preVenda.ValorTotal
                    );
            }

            // The comparison is strict, so anything dated today at 00:00 or later is left out.
            return em.GetAllArray(preVenda, expressions, DetachedCriteria.New(
                () => preVenda.DataHora < DateTime.Now.Date
                ));
        }

        /// <summary>
        /// Finds one item by id within the given attendance. Both the attendance id and the
        /// attendance's company id must match.
        /// </summary>
        public static AtendimentoItemVO GetAtendimentoItem(IEntityManager em, AtendimentoVO atendimento, double itemId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();

            if (expressions == null)
            {
                // The default columns follow the item's table-order path, AtendimentoMesaPedido,
                // up to its attendance and company. The filter below, however, goes through the
                // item's own Atendimento.
                expressions = ExpressionList.New(
                    () => atendimentoItem.Id,
                    () => atendimentoItem.AtendimentoMesaPedido.Id,
                    () => atendimentoItem.AtendimentoMesaPedido.Atendimento.Id,
                    () => atendimentoItem.AtendimentoMesaPedido.Atendimento.Empresa.Id);
            }

            atendimentoItem = EntityUtils.GetEntityByCriteria<AtendimentoItemVO>(em, atendimentoItem, expressions, DetachedCriteria.New(
                () => atendimentoItem.Atendimento.Id == atendimento.Id,
                () => atendimentoItem.Atendimento.Empresa.Id == atendimento.Empresa.Id,
                () => atendimentoItem.Id == itemId));

            return atendimentoItem;
        }

        /// <summary>
        /// Finds a credit voucher of a company by its control id.
        /// </summary>
        public static ValeCreditoVW GetValeCreditoVWByControle(IEntityManager em, double empresaId, string controleId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            ValeCreditoVW valeCredito = new ValeCreditoVW();

            if (expressions == null)
            {
                // By default only IdControle is loaded, so a non-null result shows that a match
                // exists but carries no other data.
                expressions = ExpressionList.New(
                    () => valeCredito.IdControle
                );
            }

            // The control id is left-padded with zeros to 13 characters before comparison, so
            // "123" is matched as "0000000000123". A control id longer than 13 characters is
            // compared unchanged.
            QueryCommand qc = em.Query(valeCredito,
                expressions,
                DetachedCriteria.New(
                    () => valeCredito.Empresa.Id == empresaId,
                    () => valeCredito.IdControle == controleId.PadLeft(13, '0')
                    ),
                OrderBy.New(
                () => valeCredito.Id),
                0,
                1);

            // The query is ordered by Id; FirstOrDefault yields null when no voucher matches.
            valeCredito = qc.ToArray<ValeCreditoVW>().FirstOrDefault();
            return valeCredito;
        }
        #endregion
    }
}
