/*
 * Copies the lines of an existing atendimento onto a new one and keeps the atendimento's totals
 * current. DuplicarAtendimentoItem and DuplicarServicoItem copy the fields of an origin product or
 * service line onto an item the caller supplies, attach it to the new atendimento and save it
 * through the shared IEntityManager. A product line that has additionals passes through
 * DuplicarAdicionais, and table orders and kits have their own private copy helpers. When
 * isReabrir is true, a second partial save puts back the origin's inclusion date and point of
 * sale, so the copy keeps them. AtualizarTabelaPrecoAtendimento runs a named database statement,
 * and AtualizarTotaisAtendimento recomputes the header values in memory for SalvarTotais to
 * persist.
 */
#region Libs
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
#endregion

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class AtendimentoBusiness
    {

        /// <summary>
        /// Fills the caller-supplied novoAtendimentoItem from atendimentoItemOrigem and returns
        /// that same instance after up to three saves: a full save, a partial save for additionals,
        /// and a partial save for reopening. Properties not assigned here keep whatever value the
        /// caller set before the call. The origin is only read, and none of its values are
        /// recalculated, so the copy's prices, totals and taxes match the origin as stored.
        /// </summary>
        public static AtendimentoItemVO DuplicarAtendimentoItem(IEntityManager em, AtendimentoVO novoAtendimento, AtendimentoItemVO novoAtendimentoItem, AtendimentoItemVO atendimentoItemOrigem, bool isReabrir)
        {
            // The new header is assigned before the first save, so the row is written already
            // pointing at the new atendimento and not the origin's.
            novoAtendimentoItem.Atendimento = novoAtendimento;
            // Unit prices and item totals are copied as they are, with no recalculation. For
            // example, quantity 3 at 10.00 with a stored ValorTotalBruto of 30.00 stays 30.00 on
            // the copy.
            novoAtendimentoItem.ProdutoEmbalagem = atendimentoItemOrigem.ProdutoEmbalagem;
            novoAtendimentoItem.Ean = atendimentoItemOrigem.Ean;
            novoAtendimentoItem.Descricao = atendimentoItemOrigem.Descricao;
            novoAtendimentoItem.PrecoCompra = atendimentoItemOrigem.PrecoCompra;
            novoAtendimentoItem.PrecoCusto = atendimentoItemOrigem.PrecoCusto;
            novoAtendimentoItem.PrecoVenda = atendimentoItemOrigem.PrecoVenda;
            novoAtendimentoItem.QtdeMinimaPrecoAtacado = atendimentoItemOrigem.QtdeMinimaPrecoAtacado;
            novoAtendimentoItem.PrecoAtacado = atendimentoItemOrigem.PrecoAtacado;
            novoAtendimentoItem.TipoPreco = atendimentoItemOrigem.TipoPreco;
            novoAtendimentoItem.ValorUnitarioLiquido = atendimentoItemOrigem.ValorUnitarioLiquido;
            novoAtendimentoItem.ValorUnitarioBruto = atendimentoItemOrigem.ValorUnitarioBruto;
            novoAtendimentoItem.ValorTotalBruto = atendimentoItemOrigem.ValorTotalBruto;
            novoAtendimentoItem.ValorTotalLiquido = atendimentoItemOrigem.ValorTotalLiquido;

            // Both the per-unit and the whole-line discount fields are copied, together with the
            // product-level value and percentage, so the copy carries the same discount breakdown
            // as the origin.
            novoAtendimentoItem.DescontoValorUnitario = atendimentoItemOrigem.DescontoValorUnitario;
            novoAtendimentoItem.DescontoValor = atendimentoItemOrigem.DescontoValor;
            novoAtendimentoItem.DescontoProdutoValor = atendimentoItemOrigem.DescontoProdutoValor;
            novoAtendimentoItem.DescontoProdutoPercentual = atendimentoItemOrigem.DescontoProdutoPercentual;
            novoAtendimentoItem.DescontoPercentual = atendimentoItemOrigem.DescontoPercentual;

            novoAtendimentoItem.AcrescimoValorUnitario = atendimentoItemOrigem.AcrescimoValorUnitario;
            novoAtendimentoItem.AcrescimoValor = atendimentoItemOrigem.AcrescimoValor;
            novoAtendimentoItem.AcrescimoPercentual = atendimentoItemOrigem.AcrescimoPercentual;
            novoAtendimentoItem.AcrescimoProdutoValor = atendimentoItemOrigem.AcrescimoProdutoValor;
            novoAtendimentoItem.AcrescimoProdutoPercentual = atendimentoItemOrigem.AcrescimoProdutoPercentual;

            novoAtendimentoItem.OutrasDespesasValorUnitario = atendimentoItemOrigem.OutrasDespesasValorUnitario;
            novoAtendimentoItem.OutrasDespesasValor = atendimentoItemOrigem.OutrasDespesasValor;
            novoAtendimentoItem.OutrasDespesasPercentual = atendimentoItemOrigem.OutrasDespesasPercentual;
            novoAtendimentoItem.OutrasDespesasProdutoValor = atendimentoItemOrigem.OutrasDespesasProdutoValor;
            novoAtendimentoItem.OutrasDespesasProdutoPercentual = atendimentoItemOrigem.OutrasDespesasProdutoPercentual;

            // The Imbutido group follows the same pattern as the discount, addition and
            // other-expenses groups above: value, percentage and the product-level pair.
            novoAtendimentoItem.ImbutidoValor = atendimentoItemOrigem.ImbutidoValor;
            novoAtendimentoItem.ImbutidoPercentual = atendimentoItemOrigem.ImbutidoPercentual;
            novoAtendimentoItem.ImbutidoProdutoValor = atendimentoItemOrigem.ImbutidoProdutoValor;
            novoAtendimentoItem.ImbutidoProdutoPercentual = atendimentoItemOrigem.ImbutidoProdutoPercentual;

            // Estado is copied too, so the new line starts in whatever state the origin line was
            // in, not a fresh one.
            novoAtendimentoItem.Estado = atendimentoItemOrigem.Estado;
            novoAtendimentoItem.Quantidade = atendimentoItemOrigem.Quantidade;
            novoAtendimentoItem.Comissao = atendimentoItemOrigem.Comissao;
            novoAtendimentoItem.CustoFuncionalPercentual = atendimentoItemOrigem.CustoFuncionalPercentual;
            novoAtendimentoItem.ComissaoPrecoPercentual = atendimentoItemOrigem.ComissaoPrecoPercentual;
            novoAtendimentoItem.LucroPercentual = atendimentoItemOrigem.LucroPercentual;
            novoAtendimentoItem.LucroAtacadoPercentual = atendimentoItemOrigem.LucroAtacadoPercentual;
            novoAtendimentoItem.CustoFuncionalValor = atendimentoItemOrigem.CustoFuncionalValor;
            novoAtendimentoItem.ComissaoPrecoValor = atendimentoItemOrigem.ComissaoPrecoValor;
            novoAtendimentoItem.LucroValor = atendimentoItemOrigem.LucroValor;
            novoAtendimentoItem.LucroAtacadoValor = atendimentoItemOrigem.LucroAtacadoValor;

            // ICMS, ICMS ST, PIS, COFINS and IPI fields are copied verbatim, including CSTs, bases
            // and computed values. Nothing here re-derives them for the new atendimento.
            novoAtendimentoItem.CstIcms = atendimentoItemOrigem.CstIcms;
            novoAtendimentoItem.BaseCalculoIcms = atendimentoItemOrigem.BaseCalculoIcms;
            novoAtendimentoItem.IcmsPercentual = atendimentoItemOrigem.IcmsPercentual;
            novoAtendimentoItem.IcmsValor = atendimentoItemOrigem.IcmsValor;
            novoAtendimentoItem.ReducaoIcmsPercentual = atendimentoItemOrigem.ReducaoIcmsPercentual;
            novoAtendimentoItem.ValorReducaoIcms = atendimentoItemOrigem.ValorReducaoIcms;

            novoAtendimentoItem.BaseCalculoIcmsSt = atendimentoItemOrigem.BaseCalculoIcmsSt;
            novoAtendimentoItem.ReducaoIcmsStPercentual = atendimentoItemOrigem.ReducaoIcmsStPercentual;
            novoAtendimentoItem.IcmsStPercentual = atendimentoItemOrigem.IcmsStPercentual;
            novoAtendimentoItem.IcmsStValor = atendimentoItemOrigem.IcmsStValor;
            novoAtendimentoItem.ModalidadeSt = atendimentoItemOrigem.ModalidadeSt;
            novoAtendimentoItem.MvaPercentual = atendimentoItemOrigem.MvaPercentual;
            novoAtendimentoItem.PautaValor = atendimentoItemOrigem.PautaValor;

            novoAtendimentoItem.CstPis = atendimentoItemOrigem.CstPis;
            novoAtendimentoItem.BaseCalculoPis = atendimentoItemOrigem.BaseCalculoPis;
            novoAtendimentoItem.PisPercentual = atendimentoItemOrigem.PisPercentual;
            novoAtendimentoItem.PisValor = atendimentoItemOrigem.PisValor;

            novoAtendimentoItem.CstCofins = atendimentoItemOrigem.CstCofins;
            novoAtendimentoItem.BaseCalculoCofins = atendimentoItemOrigem.BaseCalculoCofins;
            novoAtendimentoItem.CofinsPercentual = atendimentoItemOrigem.CofinsPercentual;
            novoAtendimentoItem.CofinsValor = atendimentoItemOrigem.CofinsValor;

            novoAtendimentoItem.CstIpi = atendimentoItemOrigem.CstIpi;
            novoAtendimentoItem.BaseCalculoIpi = atendimentoItemOrigem.BaseCalculoIpi;
            novoAtendimentoItem.IpiPercentual = atendimentoItemOrigem.IpiPercentual;
            novoAtendimentoItem.IpiValor = atendimentoItemOrigem.IpiValor;

            novoAtendimentoItem.Vendedor = atendimentoItemOrigem.Vendedor;
            novoAtendimentoItem.IdTabelaPreco = atendimentoItemOrigem.IdTabelaPreco;
            // The origin's Id is stored on the copy, which links each duplicated line back to the
            // line it came from.
            novoAtendimentoItem.IdAtendimentoItemOrigem = atendimentoItemOrigem.Id;
            novoAtendimentoItem.Observacao = atendimentoItemOrigem.Observacao;
            novoAtendimentoItem.FichaTecnicaProducaoOperacao = atendimentoItemOrigem.FichaTecnicaProducaoOperacao;
            novoAtendimentoItem.IsPCP = atendimentoItemOrigem.IsPCP;

            // The current time is used for the first save. In the isReabrir branch this value is
            // replaced by the origin's date and saved again.
            novoAtendimentoItem.DataInclusao = DateTime.Now;
            // The full save comes before the additionals are copied, because DuplicarAdicionais
            // re-points each copied additional to this item.
            em.Save(novoAtendimentoItem);

            // The check reads the origin's flag. When it is false, no additionals are queried and
            // the copy's HasAdicional and adicional values stay as the caller left them.
            if (atendimentoItemOrigem.HasAdicional)
            {
                DuplicarAdicionais(em, novoAtendimentoItem, atendimentoItemOrigem);
                // The flag and the additional addition and discount totals are copied after the
                // additional rows. The save below writes only these three properties, selected by
                // the lambda expressions.
                novoAtendimentoItem.HasAdicional = atendimentoItemOrigem.HasAdicional;
                novoAtendimentoItem.AcrescimoAdicionalValor = atendimentoItemOrigem.AcrescimoAdicionalValor;
                novoAtendimentoItem.DescontoAdicionalValor = atendimentoItemOrigem.DescontoAdicionalValor;
                em.Save(novoAtendimentoItem, () => novoAtendimentoItem.HasAdicional, () => novoAtendimentoItem.AcrescimoAdicionalValor, () => novoAtendimentoItem.DescontoAdicionalValor);
            }

            // Reopening keeps the origin's inclusion date, point of sale and delivery data.
            // Without it the copy keeps DateTime.Now and the caller's PontoVenda, DataEntrega and
            // IsEntrega.
            if (isReabrir)
            {
                novoAtendimentoItem.DataInclusao = atendimentoItemOrigem.DataInclusao;
                novoAtendimentoItem.PontoVenda = atendimentoItemOrigem.PontoVenda;
                novoAtendimentoItem.DataEntrega = atendimentoItemOrigem.DataEntrega;
                novoAtendimentoItem.IsEntrega = atendimentoItemOrigem.IsEntrega;
                // This partial save writes only the four restored properties, so nothing else
                // assigned above is saved a second time.
                em.Save(novoAtendimentoItem, () => novoAtendimentoItem.DataInclusao, () => novoAtendimentoItem.PontoVenda, () => novoAtendimentoItem.DataEntrega, () => novoAtendimentoItem.IsEntrega);
            }
            return novoAtendimentoItem;
        }

        /// <summary>
        /// This is the service-line counterpart of DuplicarAtendimentoItem, with the same copy,
        /// save and return of the caller's instance. It copies Servico and PrecoVendaBase in place
        /// of the packaging, EAN, purchase and wholesale price fields, has no additionals step, and
        /// on reopening restores only DataInclusao and PontoVenda.
        /// </summary>
        public static ServicoItemVO DuplicarServicoItem(IEntityManager em, AtendimentoVO novoAtendimento, ServicoItemVO novoServicoItem, ServicoItemVO servicoItemOrigem, bool isReabrir)
        {
            novoServicoItem.Atendimento = novoAtendimento;
            novoServicoItem.Servico = servicoItemOrigem.Servico;
            novoServicoItem.Descricao = servicoItemOrigem.Descricao;
            // Both the base price and the selling price are copied, so any difference between them
            // on the origin carries over to the copy.
            novoServicoItem.PrecoVendaBase = servicoItemOrigem.PrecoVendaBase;
            novoServicoItem.PrecoVenda = servicoItemOrigem.PrecoVenda;
            novoServicoItem.ValorUnitarioLiquido = servicoItemOrigem.ValorUnitarioLiquido;
            novoServicoItem.ValorUnitarioBruto = servicoItemOrigem.ValorUnitarioBruto;
            novoServicoItem.ValorTotalBruto = servicoItemOrigem.ValorTotalBruto;
            novoServicoItem.ValorTotalLiquido = servicoItemOrigem.ValorTotalLiquido;

            novoServicoItem.DescontoValorUnitario = servicoItemOrigem.DescontoValorUnitario;
            novoServicoItem.DescontoValor = servicoItemOrigem.DescontoValor;
            novoServicoItem.DescontoProdutoValor = servicoItemOrigem.DescontoProdutoValor;
            novoServicoItem.DescontoProdutoPercentual = servicoItemOrigem.DescontoProdutoPercentual;
            novoServicoItem.DescontoPercentual = servicoItemOrigem.DescontoPercentual;

            novoServicoItem.AcrescimoValorUnitario = servicoItemOrigem.AcrescimoValorUnitario;
            novoServicoItem.AcrescimoValor = servicoItemOrigem.AcrescimoValor;
            novoServicoItem.AcrescimoPercentual = servicoItemOrigem.AcrescimoPercentual;
            novoServicoItem.AcrescimoProdutoValor = servicoItemOrigem.AcrescimoProdutoValor;
            novoServicoItem.AcrescimoProdutoPercentual = servicoItemOrigem.AcrescimoProdutoPercentual;

            novoServicoItem.OutrasDespesasValorUnitario = servicoItemOrigem.OutrasDespesasValorUnitario;
            novoServicoItem.OutrasDespesasValor = servicoItemOrigem.OutrasDespesasValor;
            novoServicoItem.OutrasDespesasPercentual = servicoItemOrigem.OutrasDespesasPercentual;
            novoServicoItem.OutrasDespesasProdutoValor = servicoItemOrigem.OutrasDespesasProdutoValor;
            novoServicoItem.OutrasDespesasProdutoPercentual = servicoItemOrigem.OutrasDespesasProdutoPercentual;

            novoServicoItem.ImbutidoValor = servicoItemOrigem.ImbutidoValor;
            novoServicoItem.ImbutidoPercentual = servicoItemOrigem.ImbutidoPercentual;
            novoServicoItem.ImbutidoProdutoValor = servicoItemOrigem.ImbutidoProdutoValor;
            novoServicoItem.ImbutidoProdutoPercentual = servicoItemOrigem.ImbutidoProdutoPercentual;

            novoServicoItem.Estado = servicoItemOrigem.Estado;
            novoServicoItem.Quantidade = servicoItemOrigem.Quantidade;
            novoServicoItem.Comissao = servicoItemOrigem.Comissao;
            novoServicoItem.CustoFuncionalPercentual = servicoItemOrigem.CustoFuncionalPercentual;
            novoServicoItem.ComissaoPrecoPercentual = servicoItemOrigem.ComissaoPrecoPercentual;
            novoServicoItem.LucroPercentual = servicoItemOrigem.LucroPercentual;
            novoServicoItem.LucroAtacadoPercentual = servicoItemOrigem.LucroAtacadoPercentual;
            novoServicoItem.CustoFuncionalValor = servicoItemOrigem.CustoFuncionalValor;
            novoServicoItem.ComissaoPrecoValor = servicoItemOrigem.ComissaoPrecoValor;
            novoServicoItem.LucroValor = servicoItemOrigem.LucroValor;

            novoServicoItem.CstIcms = servicoItemOrigem.CstIcms;
            novoServicoItem.BaseCalculoIcms = servicoItemOrigem.BaseCalculoIcms;
            novoServicoItem.IcmsPercentual = servicoItemOrigem.IcmsPercentual;
            novoServicoItem.IcmsValor = servicoItemOrigem.IcmsValor;
            novoServicoItem.ReducaoIcmsPercentual = servicoItemOrigem.ReducaoIcmsPercentual;
            novoServicoItem.ValorReducaoIcms = servicoItemOrigem.ValorReducaoIcms;

            novoServicoItem.BaseCalculoIcmsSt = servicoItemOrigem.BaseCalculoIcmsSt;
            novoServicoItem.ReducaoIcmsStPercentual = servicoItemOrigem.ReducaoIcmsStPercentual;
            novoServicoItem.IcmsStPercentual = servicoItemOrigem.IcmsStPercentual;
            novoServicoItem.IcmsStValor = servicoItemOrigem.IcmsStValor;
            novoServicoItem.ModalidadeSt = servicoItemOrigem.ModalidadeSt;
            novoServicoItem.MvaPercentual = servicoItemOrigem.MvaPercentual;
            novoServicoItem.PautaValor = servicoItemOrigem.PautaValor;

            novoServicoItem.CstPis = servicoItemOrigem.CstPis;
            novoServicoItem.BaseCalculoPis = servicoItemOrigem.BaseCalculoPis;
            novoServicoItem.PisPercentual = servicoItemOrigem.PisPercentual;
            novoServicoItem.PisValor = servicoItemOrigem.PisValor;

            novoServicoItem.CstCofins = servicoItemOrigem.CstCofins;
            novoServicoItem.BaseCalculoCofins = servicoItemOrigem.BaseCalculoCofins;
            novoServicoItem.CofinsPercentual = servicoItemOrigem.CofinsPercentual;
            novoServicoItem.CofinsValor = servicoItemOrigem.CofinsValor;

            novoServicoItem.CstIpi = servicoItemOrigem.CstIpi;
            novoServicoItem.BaseCalculoIpi = servicoItemOrigem.BaseCalculoIpi;
            novoServicoItem.IpiPercentual = servicoItemOrigem.IpiPercentual;
            novoServicoItem.IpiValor = servicoItemOrigem.IpiValor;

            novoServicoItem.Vendedor = servicoItemOrigem.Vendedor;
            novoServicoItem.IdTabelaPreco = servicoItemOrigem.IdTabelaPreco;
            // As with product lines, the service copy records the origin line's Id in
            // IdAtendimentoItemOrigem.
            novoServicoItem.IdAtendimentoItemOrigem = servicoItemOrigem.Id;
            novoServicoItem.Observacao = servicoItemOrigem.Observacao;
            novoServicoItem.FichaTecnicaProducaoOperacao = servicoItemOrigem.FichaTecnicaProducaoOperacao;
            novoServicoItem.IsPCP = servicoItemOrigem.IsPCP;

            // The same two-step inclusion date is used as for product lines: the current time on
            // the first save, and the origin's date written over it when reopening.
            novoServicoItem.DataInclusao = DateTime.Now;
            em.Save(novoServicoItem);
            if (isReabrir)
            {
                novoServicoItem.DataInclusao = servicoItemOrigem.DataInclusao;
                novoServicoItem.PontoVenda = servicoItemOrigem.PontoVenda;
                // The partial save writes only the two restored fields.
                em.Save(novoServicoItem, () => novoServicoItem.DataInclusao, () => novoServicoItem.PontoVenda);
            }
            return novoServicoItem;
        }

        /// <summary>
        /// The fresh atendimentoMesaPedido only serves as the target of the property expressions.
        /// The object that is saved and returned is the one FillEntity produces from the origin,
        /// after its identity is cleared and it is re-pointed to the new atendimento.
        /// </summary>
        static AtendimentoMesaPedidoVO DuplicarAtendimentoMesaPedido(IEntityManager em, AtendimentoVO atendimento, AtendimentoMesaPedidoVO atendimentoMesaPedidoOrigem)
        {
            AtendimentoMesaPedidoVO atendimentoMesaPedido = new AtendimentoMesaPedidoVO();
            // The listed properties are the ones taken from the origin order. They include send,
            // print and cancellation data, so an order that was sent or cancelled is copied with
            // IsEnviado, IsCancelado and their dates as they were. The loaded Atendimento is
            // replaced below.
            AtendimentoMesaPedidoVO atendimentoMesaPedidoOrigemLoad = EntityUtils.FillEntity(atendimentoMesaPedidoOrigem, ExpressionList.New(() => atendimentoMesaPedido.Atendimento
                                                                                                                                                    , () => atendimentoMesaPedido.DataCriacao
                                                                                                                                                    , () => atendimentoMesaPedido.DataEnvio
                                                                                                                                                    , () => atendimentoMesaPedido.Usuario.Id
                                                                                                                                                    , () => atendimentoMesaPedido.Vendedor.Id
                                                                                                                                                    , () => atendimentoMesaPedido.PontoVenda.Id
                                                                                                                                                    , () => atendimentoMesaPedido.DataImpressao
                                                                                                                                                    , () => atendimentoMesaPedido.UsuarioCancelamento.Id
                                                                                                                                                    , () => atendimentoMesaPedido.DataCancelamento
                                                                                                                                                    , () => atendimentoMesaPedido.IsEnviado
                                                                                                                                                    , () => atendimentoMesaPedido.IsCancelado));
            // MakeUnloaded and the null Id detach the loaded object from the origin's identity, so
            // the save below is made for the copy and not applied to the origin order.
            atendimentoMesaPedidoOrigemLoad.MakeUnloaded();
            atendimentoMesaPedidoOrigemLoad.Id = null;
            // The header is reassigned after loading, because the Atendimento loaded from the
            // origin still points at the old atendimento.
            atendimentoMesaPedidoOrigemLoad.Atendimento = atendimento;
            em.Save(atendimentoMesaPedidoOrigemLoad);
            return atendimentoMesaPedidoOrigemLoad;
        }

        /// <summary>
        /// Only ProdutoEmbalagem is taken from the origin kit. A new kit is built holding that
        /// packaging and the new atendimento, then saved and returned.
        /// </summary>
        static AtendimentoKitVO DuplicarAtendimentoKit(IEntityManager em, AtendimentoVO atendimento, AtendimentoKitVO atendimentoKitOrigem)
        {
            AtendimentoKitVO atendimentoKit = new AtendimentoKitVO();

            // Reassigning the parameter changes only the local reference to the filled entity. The
            // caller's variable still refers to the object it passed.
            atendimentoKitOrigem = EntityUtils.FillEntity(atendimentoKitOrigem, ExpressionList.New(() => atendimentoKit.ProdutoEmbalagem));

            atendimentoKit.Atendimento = atendimento;
            atendimentoKit.ProdutoEmbalagem = atendimentoKitOrigem.ProdutoEmbalagem;

            em.Save(atendimentoKit);
            return atendimentoKit;
        }

        /// <summary>
        /// Loads every additional whose AtendimentoItem.Id equals the origin item's Id and saves
        /// each one again as a copy under novoAtendimentoItem. When the query finds no rows, the
        /// loop does nothing and nothing is saved.
        /// </summary>
        static void DuplicarAdicionais(IEntityManager em, AtendimentoItemVO novoAtendimentoItem, AtendimentoItemVO atendimentoItemOrigem)
        {
            AtendimentoItemAdicionalVO atendimentoItemAdicionalVO = new AtendimentoItemAdicionalVO();
            // atendimentoItemAdicionalVO is a blank instance used as the entity type and as the
            // root of the criteria expression. It is never saved itself.
            IList<AtendimentoItemAdicionalVO> dbAtendimentoItemAdicionalList = em.GetAllList(atendimentoItemAdicionalVO,
                DetachedCriteria.New(() => atendimentoItemAdicionalVO.AtendimentoItem.Id == atendimentoItemOrigem.Id));

            foreach (AtendimentoItemAdicionalVO atendimentoItemAdicional in dbAtendimentoItemAdicionalList)
            {
                // Each loaded additional is reused as the copy. Clearing its loaded state and Id
                // and re-pointing AtendimentoItem makes the save below belong to the new item and
                // not to the origin's row.
                atendimentoItemAdicional.MakeUnloaded();
                atendimentoItemAdicional.Id = null;
                atendimentoItemAdicional.AtendimentoItem = novoAtendimentoItem;
                em.Save(atendimentoItemAdicional);
            }
        }

        /// <summary>
        /// Runs the database statement named AtualizarTabelaPrecoAtendimento with three Int32
        /// parameters: the price table Id, the atendimento Id and the company Id of the
        /// atendimento. tabelaPreco, atendimento and atendimento.Empresa have to be non-null for
        /// the parameters to be built.
        /// </summary>
        public static void AtualizarTabelaPrecoAtendimento(IEntityManager em, AtendimentoVO atendimento, TabelaPrecoVO tabelaPreco)
        {
            try
            {
                List<DbParameter> parameters = new List<DbParameter>();
                parameters.Add(em.CreateParameter("TabelaPreco", DbType.Int32, tabelaPreco.Id));
                parameters.Add(em.CreateParameter("cAtendimento", DbType.Int32, atendimento.Id));
                parameters.Add(em.CreateParameter("cEmpresa", DbType.Int32, atendimento.Empresa.Id));
                // The parameter names passed here, TabelaPreco, cAtendimento and cEmpresa, are the
                // names the statement receives its values under.
                em.ExecuteStatement("AtualizarTabelaPrecoAtendimento", parameters);
            }
            catch
            {
                // A bare throw rethrows the same exception with its original stack, so callers see
                // the failure from ExecuteStatement unchanged.
                throw;
            }
        }

        /// <summary>
        /// The totals are computed in memory first and then persisted by SalvarTotais, so the saved
        /// header reflects the values calculated just before.
        /// </summary>
        public static void AtualizarESalvarTotaisAtendimento(AtendimentoVO atendimento)
        {
            // This call has to come before SalvarTotais. Saving first would persist the previous
            // totals.
            AtualizarTotaisAtendimento(atendimento);
            SalvarTotais(atendimento);
        }

        /// <summary>
        /// Fills the header's gross, net, discount, addition, other-expenses and IPI values from
        /// the Get helpers, then derives six percentages from those values. Nothing is saved here.
        /// </summary>
        public static void AtualizarTotaisAtendimento(AtendimentoVO atendimento)
        {
            // ValorTotalBruto is assigned first, because the percentage block below uses it as the
            // base for every percentage.
            atendimento.ValorTotalBruto = GetValorTotalBruto(atendimento);
            atendimento.ValorTotalBrutoProduto = GetValorTotalBrutoProduto(atendimento);
            atendimento.ValorTotalBrutoServico = GetValorTotalBrutoServico(atendimento);
            atendimento.ValorTotalLiquido = GetValorTotalLiquido(atendimento);
            atendimento.ValorTotalLiquidoProduto = GetValorTotalLiquidoProduto(atendimento);
            atendimento.ValorTotalLiquidoServico = GetValorTotalLiquidoServico(atendimento);

            // Every value the percentage block reads is assigned above it, so that block always
            // works from freshly computed values.
            atendimento.DescontoServicoValor = GetTotalDescontoServicoItem(atendimento);
            atendimento.DescontoServicoValorFinal = GetTotalDescontoServicoFinal(atendimento);
            atendimento.DescontoProdutoValor = GetTotalDescontoProdutoItem(atendimento);
            atendimento.DescontoProdutoValorFinal = GetTotalDescontoProdutoFinal(atendimento);
            atendimento.DescontoValor = GetTotalDescontoFinal(atendimento);
            atendimento.AcrescimoServicoValor = GetTotalAcrescimoServicoItem(atendimento);
            atendimento.AcrescimoServicoValorFinal = GetTotalAcrescimoServicoFinal(atendimento);
            atendimento.AcrescimoProdutoValor = GetTotalAcrescimoProdutoItem(atendimento);
            atendimento.AcrescimoProdutoValorFinal = GetTotalAcrescimoProdutoFinal(atendimento);
            atendimento.AcrescimoValor = GetTotalAcrescimoFinal(atendimento);
            atendimento.OutrasDespesasServicoValor = GetTotalOutrasDespesasServicoItem(atendimento);
            atendimento.OutrasDespesasServicoValorFinal = GetTotalOutrasDespesasServicoFinal(atendimento);
            atendimento.OutrasDespesasProdutoValor = GetTotalOutrasDespesasProdutoItem(atendimento);
            atendimento.OutrasDespesasProdutoValorFinal = GetTotalOutrasDespesasProdutoFinal(atendimento);
            atendimento.OutrasDespesasValor = GetTotalOutrasDespesasFinal(atendimento);
            atendimento.BaseCalculoIpiValor = GetTotalBaseCalculoIpiProdutoItem(atendimento);
            atendimento.IpiValor = GetTotalIpiProdutoItem(atendimento);

            // All six percentages use the atendimento's ValorTotalBruto as the base, including the
            // service and product ones, and each result is passed to MathUtils.Round with 2. The
            // helper is only called with a positive base.
            if (atendimento.ValorTotalBruto > 0)
            {
                atendimento.DescontoServicoPercentual = MathUtils.Round(FinancialsUtils.GetPercentualValue(atendimento.ValorTotalBruto, atendimento.DescontoServicoValor), 2);
                atendimento.DescontoProdutoPercentual = MathUtils.Round(FinancialsUtils.GetPercentualValue(atendimento.ValorTotalBruto, atendimento.DescontoProdutoValor), 2);
                atendimento.AcrescimoServicoPercentual = MathUtils.Round(FinancialsUtils.GetPercentualValue(atendimento.ValorTotalBruto, atendimento.AcrescimoServicoValor), 2);
                atendimento.AcrescimoProdutoPercentual = MathUtils.Round(FinancialsUtils.GetPercentualValue(atendimento.ValorTotalBruto, atendimento.AcrescimoProdutoValor), 2);
                atendimento.OutrasDespesasServicoPercentual = MathUtils.Round(FinancialsUtils.GetPercentualValue(atendimento.ValorTotalBruto, atendimento.OutrasDespesasServicoValor), 2);
                atendimento.OutrasDespesasProdutoPercentual = MathUtils.Round(FinancialsUtils.GetPercentualValue(atendimento.ValorTotalBruto, atendimento.OutrasDespesasProdutoValor), 2);
            }
            else
            {
                // With a gross total of zero or less, the percentages are set to 0 and not left at
                // earlier values. For example, an atendimento whose lines were all removed ends up
                // with all six at 0.
                atendimento.DescontoServicoPercentual = 0;
                atendimento.DescontoProdutoPercentual = 0;
                atendimento.AcrescimoServicoPercentual = 0;
                atendimento.AcrescimoProdutoPercentual = 0;
                atendimento.OutrasDespesasServicoPercentual = 0;
                atendimento.OutrasDespesasProdutoPercentual = 0;
            }
        }
    }
}
