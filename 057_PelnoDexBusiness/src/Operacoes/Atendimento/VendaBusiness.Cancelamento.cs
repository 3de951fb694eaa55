/*
 * Cancels a sale and reverses what it produced: financial entries, the related atendimento,
 * technical-sheet production operations and stock. It first checks three things and throws on the
 * first that fails: the sale is not already cancelled, its own invoice is not authorized, and no
 * reversal for it is still active. Everything after these checks writes through the same entity
 * manager. Each branch may add stock operation types to a shared list, and the stock recalculation
 * at the end uses that list, so it must run last.
 */
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Business.Operacoes.Estoque;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using System;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Operacoes.RetirarItem;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Enums;
using System.Collections.Generic;
using System.Linq;
namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class VendaBusiness
    {
        /// <summary>
        /// The sale must come with its Atendimento and Empresa loaded, because both are read
        /// directly throughout the method.
        /// </summary>
        public static void CancelarVenda(IEntityManager em, UsuarioVO usuario, VendaVO venda)
        {
            // não pode salvar uma venda cancelada
            if (venda.Estado == VendaEstadoEnum.Cancelada)
            {
                throw new Exception("Esta venda já está cancelada.");
            }
            // não pode cancelar uma venda se a nota fiscal esta autorizada
            if (venda.NotaFiscalPropria != null)
                if (venda.NotaFiscalPropria.Estado == NotaFiscalPropriaEstado.Autorizada)
                {
                    throw new Exception("Não é possível cancelar uma venda que possui uma nota fiscal já autorizada.");
                }
            #region valida existencia de estorno

            VendaEstornoVO vendaEstorno = new VendaEstornoVO();
            // Counts reversals of this sale within the same company whose state is anything other
            // than Cancelado, so a reversal that was itself cancelled does not block cancelling
            // the sale.
            int qtdeEstorno = EntityUtils.Count<VendaEstornoVO>(em, vendaEstorno,
                ExpressionList.New(() => vendaEstorno.Operacao.Id),
                DetachedCriteria.New(
                    () => vendaEstorno.Venda.Id == venda.Id,
                    () => vendaEstorno.Venda.Empresa.Id == venda.Empresa.Id,
                    () => vendaEstorno.Estado != Domain.Enums.Atendimento.EstornoEstadoEnum.Cancelado
                    ));
            // For example, one open or concluded reversal gives a count of 1 and the method throws
            // before anything is saved.
            if (qtdeEstorno > 0)
            {
                throw new Exception("Não é possível cancelar uma venda que tem estornos abertos ou concluídos.");
            }
            #endregion
            // VendaEstorno is always included, and the branches below append more types before the
            // list goes to the stock recalculation.
            IList<TipoOperacaoEstoqueEnum> tipoOperacaoList = new List<TipoOperacaoEstoqueEnum>
                {
                    TipoOperacaoEstoqueEnum.VendaEstorno
                };

            // cancelamento do retirar item
            if (venda.Atendimento.IsRetirarItem)
            {
                RetirarItemBusiness.CancelarVendaRetirarItem(em, venda, usuario);
                // EntregaFuturaRetirada is added only in this branch, so stock for future-delivery
                // pickups is recalculated only for retirar-item atendimentos.
                tipoOperacaoList.Add(TipoOperacaoEstoqueEnum.EntregaFuturaRetirada);
            }

            // cancelar as parcelas e os baixas individuais do tendimento gerado na venda

            CancelarVendaFinanceiro(em, usuario, venda);

            // cancelar a venda
            venda.Estado = VendaEstadoEnum.Cancelada;
            // The sale and the atendimento each read DateTime.Now separately, so their
            // cancellation timestamps can differ slightly.
            venda.DataHoraCancelamento = DateTime.Now;
            venda.UsuarioCancelamento = usuario;
            // Only the three listed properties are saved, leaving the other columns of the sale
            // untouched.
            em.Save(venda,
                    () => venda.Estado,
                    () => venda.DataHoraCancelamento,
                    () => venda.UsuarioCancelamento);

            AtendimentoVO atendimento = venda.Atendimento;
            // cancelar o atendimento
            atendimento.Estado = AtendimentoEstadoEnum.Cancelado;
            atendimento.DataHoraCancelamento = DateTime.Now;
            atendimento.UsuarioCancelamento = usuario;
            em.Save(atendimento,
                    () => atendimento.Estado,
                    () => atendimento.DataHoraCancelamento,
                    () => atendimento.UsuarioCancelamento);

            // cancelar as fichas tecnicas operação
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();
            // Items are loaded with their packaging and production operation ids only, which is
            // all the stock step below reads from them.
            var itemList = em.GetAllList<AtendimentoItemVO>(atendimentoItem,
                ExpressionList.New(
                    () => atendimentoItem.ProdutoEmbalagem.Id,
                    () => atendimentoItem.FichaTecnicaProducaoOperacao.ProducaoOperacao.Id),
                DetachedCriteria.New(
                    () => atendimentoItem.Atendimento.Id == venda.Atendimento.Id,
                    () => atendimentoItem.Atendimento.Empresa.Id == venda.Atendimento.Empresa.Id
                ));

            // Cancels the production operations of the atendimento's technical sheets, using the
            // same user as the rest of the cancellation.
            FichaTecnicaProducaoBusiness.CancelarFichaTecnicaOperacao(em, usuario, venda.Atendimento);

            // Starts the set of packagings for the stock recalculation with each item's own
            // packaging.
            List<ProdutoEmbalagemVO> embalagemFilhaList = itemList.Select(x => x.ProdutoEmbalagem).ToList();

            // verifica se atendimento tem ficha de produção de operação
            if (itemList.Any(x => x.FichaTecnicaProducaoOperacao != null))
            {
                // Only when at least one item has a production operation are both technical-sheet
                // movement types recalculated, together with the packagings used by those
                // operations.
                tipoOperacaoList.Add(TipoOperacaoEstoqueEnum.FichaTecnicaSaida);
                tipoOperacaoList.Add(TipoOperacaoEstoqueEnum.FichaTecnicaEntrada);
                // pega os produtos e embalagens que vai sofrer o movimento de estoque
                embalagemFilhaList.AddRange(
                    FichaTecnicaProducaoBusiness.GetFichaProducaoOperacaoItemList(em, venda.Empresa,
                        itemList.Where(x => x.FichaTecnicaProducaoOperacao != null).Select(x => x.FichaTecnicaProducaoOperacao)
                            .ToList()));
            }

            // movimento de estoque do item
            var idEmbalagemFilhaList = embalagemFilhaList.Select(x => x.Id).Distinct();

            // Ids are made distinct first, so a packaging shared by an item and a production
            // operation is passed only once; the sale date is the reference date for the
            // recalculation.
            EstoqueBusiness.ExecuteProcedureCalcularEstoque(em, venda.Empresa,
                venda.Id, idEmbalagemFilhaList, tipoOperacaoList, null, venda.Data);
        }
    }
}
