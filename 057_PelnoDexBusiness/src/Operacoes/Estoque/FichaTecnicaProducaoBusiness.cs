/*
 * Turns order items whose product has a production recipe into production records, and handles
 * batch production, recipe copying, line import, cancellation and stock recalculation for those
 * records. For each qualifying item it creates a new Operacao and a FichaTecnicaProducaoOperacaoVO
 * that links it to the order's operation. It then writes one saída line per recipe line, adjusted
 * by the item's removers and modifiers, plus saída lines for add-ons and modifiers, and one
 * entrada line for the ordered packaging itself. Every method works through the IEntityManager it
 * is given. The overloads without one open their own transaction, commit on success, and roll back
 * and rethrow on any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Domain.Enums.Produto;

namespace PelnoDex.Business.Operacoes.Estoque
{
    /// <summary>
    /// Stateless static class. Everything it reads or writes goes through the entity manager passed
    /// in or created per call.
    /// </summary>
    public static class FichaTecnicaProducaoBusiness
    {
        /// <summary>
        /// Runs the whole order inside one transaction, so an exception from any item (including
        /// the modifier/remover checks) discards every record already saved for every item of the
        /// order.
        /// </summary>
        public static void GravarFichaTecnicaProducaoAtendimento(UsuarioVO usuario, AtendimentoVO atendimento)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    GravarFichaTecnicaProducaoAtendimento(em, usuario, atendimento);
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
        /// Does the work inside the caller's transaction and never commits. The query picks this
        /// order's items in the same company with Estado cast to int equal to 0, whose product has
        /// a recipe that is not batch-only. An order with no such items writes nothing.
        /// </summary>
        public static void GravarFichaTecnicaProducaoAtendimento(IEntityManager em, UsuarioVO usuario, AtendimentoVO atendimento)
        {
            var atendimentoItemVO = new AtendimentoItemVO();
            // The loop below reads the item's Quantidade, the packaging Id and QtdeEmbalagem, and
            // the recipe Id and IsProducaoLote, and each of them is in this field list.
            var atendimentoItemList = em.GetAllList<AtendimentoItemVO>(atendimentoItemVO, ExpressionList.New
            (
                () => atendimentoItemVO.Quantidade,
                () => atendimentoItemVO.ProdutoEmbalagem.Id,
                () => atendimentoItemVO.ProdutoEmbalagem.QtdeEmbalagem,
                () => atendimentoItemVO.ProdutoEmbalagem.Produto.FichaTecnicaProducao.Id,
                () => atendimentoItemVO.ProdutoEmbalagem.Produto.FichaTecnicaProducao.IsProducaoLote
            ), DetachedCriteria.New(() => atendimentoItemVO.Atendimento.Id == atendimento.Id, () => atendimentoItemVO.Atendimento.Empresa.Id == atendimento.Empresa.Id, () => (int)atendimentoItemVO.Estado == 0, () => atendimentoItemVO.ProdutoEmbalagem.Produto.FichaTecnicaProducao != null, () => atendimentoItemVO.ProdutoEmbalagem.Produto.FichaTecnicaProducao.IsProducaoLote == false));

            foreach (AtendimentoItemVO atendimentoItem in atendimentoItemList)
            {
                var atendimentoItemAdicionalVO = new AtendimentoItemAdicionalVO();
                // Loads this item's add-on rows. The disjunction keeps only rows that have a base
                // packaging, a modifier packaging, or both.
                var atendimentoItemAdicionalList = em.GetAllList<AtendimentoItemAdicionalVO>(atendimentoItemAdicionalVO, ExpressionList.New
                (
                    () => atendimentoItemAdicionalVO.ProdutoEmbalagemBase.Id,
                    () => atendimentoItemAdicionalVO.ProdutoEmbalagemBase.Descricao,
                    () => atendimentoItemAdicionalVO.QtdeEmbalagem,
                    () => atendimentoItemAdicionalVO.ProdutoEmbalagemModificador.Id,
                    () => atendimentoItemAdicionalVO.ProdutoEmbalagemModificador.Descricao,
                    () => atendimentoItemAdicionalVO.QtdeEmbalagemModificador,
                    () => atendimentoItemAdicionalVO.Quantidade,
                    () => atendimentoItemAdicionalVO.ProdutoAdicionalTipo,
                    () => atendimentoItemAdicionalVO.ProdutoAdicionalCategoriaItem.ProdutoAdicional.IsAdicional,
                    () => atendimentoItemAdicionalVO.ProdutoAdicionalCategoriaItem.ProdutoAdicional.IsModificador,
                    () => atendimentoItemAdicionalVO.ProdutoAdicionalCategoriaItem.ProdutoAdicional.IsRemovedor
                ), DetachedCriteria.New(() => atendimentoItemAdicionalVO.AtendimentoItem.Id == atendimentoItem.Id).Add(Restrictions.Disjunction().Add(() => atendimentoItemAdicionalVO.ProdutoEmbalagemBase != null, () => atendimentoItemAdicionalVO.ProdutoEmbalagemModificador != null)));

                // ToDictionary throws ArgumentException on a repeated key, so two add-ons of the
                // same type pointing at the same packaging on one item abort the call.
                var produtoAdicionalDictAdicional = atendimentoItemAdicionalList.Where(x => x.ProdutoAdicionalTipo == ProdutoAdicionalTipoEnum.Adicional && x.ProdutoEmbalagemBase != null).ToDictionary(x => x.ProdutoEmbalagemBase.Id);
                // A Modificador row is indexed twice: by its modifier packaging, where it adds a
                // component, and by its base packaging, where it reduces a recipe line. A row with
                // both packagings lands in both dictionaries.
                var produtoAdicionalDictModificador = atendimentoItemAdicionalList.Where(x => x.ProdutoAdicionalTipo == ProdutoAdicionalTipoEnum.Modificador && x.ProdutoEmbalagemModificador != null).ToDictionary(x => x.ProdutoEmbalagemModificador.Id);
                var produtoAdicionalDictModificadorBase = atendimentoItemAdicionalList.Where(x => x.ProdutoAdicionalTipo == ProdutoAdicionalTipoEnum.Modificador && x.ProdutoEmbalagemBase != null).ToDictionary(x => x.ProdutoEmbalagemBase.Id);
                var produtoAdicionalDictRemovedor = atendimentoItemAdicionalList.Where(x => x.ProdutoAdicionalTipo == ProdutoAdicionalTipoEnum.Removedor && x.ProdutoEmbalagemBase != null).ToDictionary(x => x.ProdutoEmbalagemBase.Id);

                // Recipe comes from the item query's projection, so only its Id and IsProducaoLote
                // are set here.
                FichaTecnicaProducaoVO fichaTecnicaProducao = atendimentoItem.ProdutoEmbalagem.Produto.FichaTecnicaProducao;
                var fichaTecnicaProducaoItemVO = new FichaTecnicaProducaoEmbalagemVO();
                var fichaTecnicaProducaoItemList = em.GetAllList<FichaTecnicaProducaoEmbalagemVO>(fichaTecnicaProducaoItemVO, ExpressionList.New
                (
                    () => fichaTecnicaProducaoItemVO.Id, 
                    () => fichaTecnicaProducaoItemVO.Quantidade, 
                    () => fichaTecnicaProducaoItemVO.ProdutoEmbalagem.Id
                ), DetachedCriteria.New(() => fichaTecnicaProducaoItemVO.FichaTecnicaProducao.Id == fichaTecnicaProducao.Id));

                var fichaTecnicaProducaoOperacao = new FichaTecnicaProducaoOperacaoVO();
                // Each order item gets its own Operacao. It is saved before the production record
                // so that record can reference it.
                var operacao = OperacaoBusiness.GerarOperacao(atendimento.Empresa, usuario, true);
                // The {0:0} format prints the order's operation Id with no decimal places.
                operacao.Descricao = string.Format("Produção de Ficha Técnica da Operação {0:0}", atendimento.Operacao.Id);
                em.Save(operacao);
                fichaTecnicaProducaoOperacao.ProducaoOperacao = operacao;
                fichaTecnicaProducaoOperacao.OperacaoPai = atendimento.Operacao;
                fichaTecnicaProducaoOperacao.FichaTecnicaProducao = fichaTecnicaProducao;
                fichaTecnicaProducaoOperacao.ProdutoEmbalagem = atendimentoItem.ProdutoEmbalagem;
                fichaTecnicaProducaoOperacao.QuantidadeSolicitada = atendimentoItem.Quantidade;
                fichaTecnicaProducaoOperacao.IsProducaoLote = fichaTecnicaProducao.IsProducaoLote;
                fichaTecnicaProducaoOperacao.DataHora = DateTime.Now;
                // Data and DataHora hold the same instant.
                fichaTecnicaProducaoOperacao.Data = fichaTecnicaProducaoOperacao.DataHora;
                fichaTecnicaProducaoOperacao.Estado = FichaTecnicaOperacaoEstadoEnum.Processando;
                em.Save(fichaTecnicaProducaoOperacao);

                atendimentoItem.IsPCP = true;
                atendimentoItem.FichaTecnicaProducaoOperacao = fichaTecnicaProducaoOperacao;
                // Saves only IsPCP and the link to the new production record, leaving the item's
                // other columns untouched.
                em.Save(atendimentoItem, () => atendimentoItem.IsPCP, () => atendimentoItem.FichaTecnicaProducaoOperacao);

                // One saída line per recipe line. quantidadeItem starts at the recipe's per-unit
                // quantity and is reduced by any matching remover or modifier base.
                foreach (FichaTecnicaProducaoEmbalagemVO fichaTecnicaProducaoItem in fichaTecnicaProducaoItemList)
                {
                    decimal quantidadeItem = fichaTecnicaProducaoItem.Quantidade;

                    var fichaTecnicaProducaoSaidaItemVO = new FichaTecnicaProducaoOperacaoSaidaItemVO();
                    
                    // Removing the matched entry means that whatever stays in the dictionary after
                    // the loop names a packaging absent from the recipe. Example: a recipe line of
                    // 0.2 with a remover of Quantidade 1 and QtdeEmbalagem 0.05 gives 0.15.
                    if (produtoAdicionalDictRemovedor.ContainsKey(fichaTecnicaProducaoItem.ProdutoEmbalagem.Id))
                    {
                        var produtoAdicionalRemovedor = produtoAdicionalDictRemovedor[fichaTecnicaProducaoItem.ProdutoEmbalagem.Id];
                        quantidadeItem -= produtoAdicionalRemovedor.Quantidade * produtoAdicionalRemovedor.QtdeEmbalagem;
                        fichaTecnicaProducaoSaidaItemVO.IsInfluenciadaAdicionais = true;

                        produtoAdicionalDictRemovedor.Remove(fichaTecnicaProducaoItem.ProdutoEmbalagem.Id);
                    }

                    // A modifier that replaces a base component subtracts from that component's
                    // line. Example: 0.15 minus 1 × 0.2 gives -0.05, which the clamp below turns
                    // into 0.
                    if (produtoAdicionalDictModificadorBase.ContainsKey(fichaTecnicaProducaoItem.ProdutoEmbalagem.Id))
                    {
                        var produtoAdicionalModificadorBase = produtoAdicionalDictModificadorBase[fichaTecnicaProducaoItem.ProdutoEmbalagem.Id];
                        quantidadeItem -= produtoAdicionalModificadorBase.Quantidade * produtoAdicionalModificadorBase.QtdeEmbalagem;
                        fichaTecnicaProducaoSaidaItemVO.IsInfluenciadaAdicionais = true;

                        produtoAdicionalDictModificadorBase.Remove(fichaTecnicaProducaoItem.ProdutoEmbalagem.Id);
                    }

                    // The quantity never goes negative, however large the removals.
                    if (quantidadeItem < 0)
                    {
                        quantidadeItem = 0;
                    }

                    fichaTecnicaProducaoSaidaItemVO.FichaTecnicaProducaoOperacao = fichaTecnicaProducaoOperacao;
                    fichaTecnicaProducaoSaidaItemVO.ProdutoEmbalagem = fichaTecnicaProducaoItem.ProdutoEmbalagem;
                    // QuantidadeFichaTecnica keeps the unadjusted recipe quantity.
                    // QuantidadeUnitaria holds the adjusted one.
                    fichaTecnicaProducaoSaidaItemVO.QuantidadeFichaTecnica = fichaTecnicaProducaoItem.Quantidade;
                    fichaTecnicaProducaoSaidaItemVO.QuantidadeSolicitada = atendimentoItem.Quantidade;
                    fichaTecnicaProducaoSaidaItemVO.QuantidadeUnitaria = quantidadeItem;
                    fichaTecnicaProducaoSaidaItemVO.QuantidadeEmbalagem = atendimentoItem.ProdutoEmbalagem.QtdeEmbalagem;
                    // Unit quantity × ordered quantity × units per packaging. Example: 0.15 × 3 ×
                    // 6 = 2.7.
                    fichaTecnicaProducaoSaidaItemVO.QuantidadeTotal = quantidadeItem * atendimentoItem.Quantidade * atendimentoItem.ProdutoEmbalagem.QtdeEmbalagem;
                    em.Save(fichaTecnicaProducaoSaidaItemVO);
                }

                // These checks run after this item's recipe lines are already saved, so the throw
                // relies on the surrounding transaction being rolled back to discard them.
                if (produtoAdicionalDictModificadorBase.Count > 0)
                {
                    throw new Exception(string.Format("Exite(m) {0} modificador(es) não presente(s) na receita.", produtoAdicionalDictModificadorBase.Count));
                }

                if (produtoAdicionalDictRemovedor.Count > 0)
                {
                    throw new Exception(string.Format("Exite(m) {0} removedor(es) não presente(s) na receita.", produtoAdicionalDictRemovedor.Count));
                }

                // Add-ons become extra saída lines at Quantidade × QtdeEmbalagem per unit. Unlike
                // recipe lines, the total multiplies by the ordered quantity only, and
                // QuantidadeEmbalagem is left unset. Example: 2 × 0.03 × 3 = 0.18.
                foreach (var produtoAdicionalPair in produtoAdicionalDictAdicional)
                {
                    var produtoAdicional = produtoAdicionalPair.Value;
                    decimal quantidadeItem = produtoAdicional.Quantidade * produtoAdicional.QtdeEmbalagem;

                    var fichaTecnicaProducaoSaidaItemVO = new FichaTecnicaProducaoOperacaoSaidaItemVO();
                    fichaTecnicaProducaoSaidaItemVO.FichaTecnicaProducaoOperacao = fichaTecnicaProducaoOperacao;
                    fichaTecnicaProducaoSaidaItemVO.ProdutoEmbalagem = produtoAdicional.ProdutoEmbalagemBase;
                    fichaTecnicaProducaoSaidaItemVO.QuantidadeFichaTecnica = produtoAdicional.QtdeEmbalagem;
                    fichaTecnicaProducaoSaidaItemVO.QuantidadeSolicitada = atendimentoItem.Quantidade;
                    fichaTecnicaProducaoSaidaItemVO.QuantidadeUnitaria = quantidadeItem;
                    fichaTecnicaProducaoSaidaItemVO.QuantidadeTotal = quantidadeItem * atendimentoItem.Quantidade;
                    fichaTecnicaProducaoSaidaItemVO.IsInfluenciadaAdicionais = true;
                    em.Save(fichaTecnicaProducaoSaidaItemVO);
                }

                // Modifiers contribute their replacement packaging, sized by
                // QtdeEmbalagemModificador. The base side was already subtracted in the recipe
                // loop.
                foreach (var produtoAdicionalPair in produtoAdicionalDictModificador)
                {
                    var produtoAdicional = produtoAdicionalPair.Value;
                    decimal quantidadeItem = produtoAdicional.Quantidade * produtoAdicional.QtdeEmbalagemModificador;

                    var fichaTecnicaProducaoSaidaItemVO = new FichaTecnicaProducaoOperacaoSaidaItemVO();
                    fichaTecnicaProducaoSaidaItemVO.FichaTecnicaProducaoOperacao = fichaTecnicaProducaoOperacao;
                    fichaTecnicaProducaoSaidaItemVO.ProdutoEmbalagem = produtoAdicional.ProdutoEmbalagemModificador;
                    fichaTecnicaProducaoSaidaItemVO.QuantidadeFichaTecnica = produtoAdicional.QtdeEmbalagemModificador;
                    fichaTecnicaProducaoSaidaItemVO.QuantidadeSolicitada = atendimentoItem.Quantidade;
                    fichaTecnicaProducaoSaidaItemVO.QuantidadeUnitaria = quantidadeItem;
                    fichaTecnicaProducaoSaidaItemVO.QuantidadeTotal = quantidadeItem * atendimentoItem.Quantidade;
                    fichaTecnicaProducaoSaidaItemVO.IsInfluenciadaAdicionais = true;
                    em.Save(fichaTecnicaProducaoSaidaItemVO);
                }

                // Exactly one entrada line per item: the ordered packaging at the ordered
                // quantity.
                var fichaTecnicaProducaoEntradaItemVO = new FichaTecnicaProducaoOperacaoEntradaItemVO();
                fichaTecnicaProducaoEntradaItemVO.FichaTecnicaProducaoOperacao = fichaTecnicaProducaoOperacao;
                fichaTecnicaProducaoEntradaItemVO.ProdutoEmbalagem = atendimentoItem.ProdutoEmbalagem;
                fichaTecnicaProducaoEntradaItemVO.Quantidade = atendimentoItem.Quantidade;
                em.Save(fichaTecnicaProducaoEntradaItemVO);
            }
        }

        /// <summary>
        /// Builds a production operation for a given quantity of one packaging with no parent
        /// operation and no add-ons, inside the caller's transaction, and returns it.
        /// IsProducaoLote is copied from the recipe rather than checked.
        /// </summary>
        public static FichaTecnicaProducaoOperacaoVO GerarFichaTecnicaProducaoLote(IEntityManager em, ProdutoEmbalagemVO produtoEmbalagem, decimal quantidadeSolicitada, UsuarioVO usuario, EmpresaVO empresa)
        {
            var produtoEmbalagemVO = new ProdutoEmbalagemVO();
            // FillEntity's result replaces the parameter, so later reads of Produto,
            // FichaTecnicaProducao and QtdeEmbalagem use the loaded values.
            produtoEmbalagem = EntityUtils.FillEntity(produtoEmbalagem, ExpressionList.New(() => produtoEmbalagemVO.Produto.FichaTecnicaProducao.Id, () => produtoEmbalagemVO.Produto.FichaTecnicaProducao.IsProducaoLote, () => produtoEmbalagemVO.QtdeEmbalagem, () => produtoEmbalagemVO.Produto.ProdutoEmbalagemTributavel.Id));
            FichaTecnicaProducaoVO fichaTecnicaProducao = produtoEmbalagem.Produto.FichaTecnicaProducao;
            var fichaTecnicaProducaoItemVO = new FichaTecnicaProducaoEmbalagemVO();
            var fichaTecnicaProducaoItemList = em.GetAllList<FichaTecnicaProducaoEmbalagemVO>(fichaTecnicaProducaoItemVO, ExpressionList.New
            (
                () => fichaTecnicaProducaoItemVO.Id,
                () => fichaTecnicaProducaoItemVO.Quantidade,
                () => fichaTecnicaProducaoItemVO.ProdutoEmbalagem.Id
            ), DetachedCriteria.New(() => fichaTecnicaProducaoItemVO.FichaTecnicaProducao.Id == fichaTecnicaProducao.Id));

            var fichaTecnicaProducaoOperacao = new FichaTecnicaProducaoOperacaoVO();
            var operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
            // The description carries the packaging Id, since there is no order operation to refer
            // to.
            operacao.Descricao = string.Format("Produção de Ficha Técnica da Operação Lote da Embalagem {0:0}", produtoEmbalagem.Id);
            em.Save(operacao);
            fichaTecnicaProducaoOperacao.ProducaoOperacao = operacao;
            // A batch run belongs to no order, so OperacaoPai stays null.
            fichaTecnicaProducaoOperacao.OperacaoPai = null;
            fichaTecnicaProducaoOperacao.FichaTecnicaProducao = fichaTecnicaProducao;
            fichaTecnicaProducaoOperacao.ProdutoEmbalagem = produtoEmbalagem;
            fichaTecnicaProducaoOperacao.QuantidadeSolicitada = quantidadeSolicitada;
            fichaTecnicaProducaoOperacao.IsProducaoLote = fichaTecnicaProducao.IsProducaoLote;
            fichaTecnicaProducaoOperacao.DataHora = DateTime.Now;
            fichaTecnicaProducaoOperacao.Data = fichaTecnicaProducaoOperacao.DataHora;
            fichaTecnicaProducaoOperacao.Estado = FichaTecnicaOperacaoEstadoEnum.Processando;
            em.Save(fichaTecnicaProducaoOperacao);

            // Same line layout as the order path, but the only adjustment is clamping a negative
            // recipe quantity to 0.
            foreach (FichaTecnicaProducaoEmbalagemVO fichaTecnicaProducaoItem in fichaTecnicaProducaoItemList)
            {
                decimal quantidadeItem = fichaTecnicaProducaoItem.Quantidade;

                if (quantidadeItem < 0)
                {
                    quantidadeItem = 0;
                }

                var fichaTecnicaProducaoSaidaItemVO = new FichaTecnicaProducaoOperacaoSaidaItemVO();
                fichaTecnicaProducaoSaidaItemVO.FichaTecnicaProducaoOperacao = fichaTecnicaProducaoOperacao;
                fichaTecnicaProducaoSaidaItemVO.ProdutoEmbalagem = fichaTecnicaProducaoItem.ProdutoEmbalagem;
                fichaTecnicaProducaoSaidaItemVO.QuantidadeFichaTecnica = fichaTecnicaProducaoItem.Quantidade;
                fichaTecnicaProducaoSaidaItemVO.QuantidadeSolicitada = quantidadeSolicitada;
                fichaTecnicaProducaoSaidaItemVO.QuantidadeUnitaria = quantidadeItem;
                fichaTecnicaProducaoSaidaItemVO.QuantidadeEmbalagem = produtoEmbalagem.QtdeEmbalagem;
                // Example: a recipe line of 0.5, 10 requested and a packaging of 12 give a total
                // of 60.
                fichaTecnicaProducaoSaidaItemVO.QuantidadeTotal = quantidadeItem * quantidadeSolicitada * produtoEmbalagem.QtdeEmbalagem;
                em.Save(fichaTecnicaProducaoSaidaItemVO);
            }

            // The single entrada line records the requested quantity of the packaging being
            // produced.
            var fichaTecnicaProducaoEntradaItemVO = new FichaTecnicaProducaoOperacaoEntradaItemVO();
            fichaTecnicaProducaoEntradaItemVO.FichaTecnicaProducaoOperacao = fichaTecnicaProducaoOperacao;
            fichaTecnicaProducaoEntradaItemVO.ProdutoEmbalagem = produtoEmbalagem;
            fichaTecnicaProducaoEntradaItemVO.Quantidade = quantidadeSolicitada;
            em.Save(fichaTecnicaProducaoEntradaItemVO);

            return fichaTecnicaProducaoOperacao;
        }

        /// <summary>
        /// Copies a recipe and all its lines onto another product. The lines must be loaded before
        /// the header is saved: the header object itself gets its Id replaced, so a later query by
        /// that Id would find the new, empty recipe.
        /// </summary>
        public static FichaTecnicaProducaoVO DuplicarFichaTecnicaProducao(IEntityManager em, FichaTecnicaProducaoVO fichaTecnicaProducao, ProdutoVO produto)
        {
            IList<FichaTecnicaProducaoEmbalagemVO> fichaTecnicaProducaoItemList = GetAllFichaTecnicaProducaoEmbalagemList(em, fichaTecnicaProducao);

            // The returned object is the same instance passed in, now pointing at the copy. The
            // source recipe is only reachable through its old Id.
            fichaTecnicaProducao = SaveDuplicarFichaTecnicaProducao(em, fichaTecnicaProducao, produto);

            foreach (FichaTecnicaProducaoEmbalagemVO fichaTecnicaProducaoItem in fichaTecnicaProducaoItemList)
            {
                // Each loaded line object is reparented to the copy and saved in turn.
                SaveDuplicarFichaTecnicaProducaoEmbalagem(em, fichaTecnicaProducaoItem, fichaTecnicaProducao);
            }

            return fichaTecnicaProducao;
        }

        /// <summary>
        /// Loads every line of one recipe with the packaging description and unit abbreviation. An
        /// unsaved recipe (null Id) matches nothing.
        /// </summary>
        public static IList<FichaTecnicaProducaoEmbalagemVO> GetAllFichaTecnicaProducaoEmbalagemList(IEntityManager em, FichaTecnicaProducaoVO fichaTecnicaProducao)
        {
            var fichaTecnicaProducaoItemVO = new FichaTecnicaProducaoEmbalagemVO();
            var fichaTecnicaProducaoItemList = em.GetAllList<FichaTecnicaProducaoEmbalagemVO>(fichaTecnicaProducaoItemVO, ExpressionList.New
            (
                () => fichaTecnicaProducaoItemVO.Id, 
                () => fichaTecnicaProducaoItemVO.FichaTecnicaProducao.Id,
                () => fichaTecnicaProducaoItemVO.ProdutoEmbalagem.Id, 
                () => fichaTecnicaProducaoItemVO.ProdutoEmbalagem.Descricao, 
                () => fichaTecnicaProducaoItemVO.ProdutoEmbalagem.ProdutoUnidade.Sigla, 
                () => fichaTecnicaProducaoItemVO.Quantidade
            ), DetachedCriteria.New(() => fichaTecnicaProducaoItemVO.FichaTecnicaProducao.Id == fichaTecnicaProducao.Id));
            return fichaTecnicaProducaoItemList;
        }

        /// <summary>
        /// Mutates the given object: after MakeUnloaded the Id is cleared and the product
        /// reassigned before saving, and the caller's reference becomes the saved copy.
        /// </summary>
        public static FichaTecnicaProducaoVO SaveDuplicarFichaTecnicaProducao(IEntityManager em, FichaTecnicaProducaoVO fichaTecnicaProducao, ProdutoVO produto)
        {
            fichaTecnicaProducao.MakeUnloaded();
            fichaTecnicaProducao.Id = null;
            fichaTecnicaProducao.Produto = produto;
            em.Save(fichaTecnicaProducao);

            return fichaTecnicaProducao;
        }

        /// <summary>
        /// Same pattern for one recipe line, pointing it at the new recipe. The caller's line
        /// object no longer represents the original row.
        /// </summary>
        public static FichaTecnicaProducaoEmbalagemVO SaveDuplicarFichaTecnicaProducaoEmbalagem(IEntityManager em, FichaTecnicaProducaoEmbalagemVO fichaTecnicaProducaoEmbalagem, FichaTecnicaProducaoVO newFichaTecnicaProducao)
        {
            fichaTecnicaProducaoEmbalagem.MakeUnloaded();
            fichaTecnicaProducaoEmbalagem.Id = null;
            fichaTecnicaProducaoEmbalagem.FichaTecnicaProducao = newFichaTecnicaProducao;
            em.Save(fichaTecnicaProducaoEmbalagem);

            return fichaTecnicaProducaoEmbalagem;
        }

        /// <summary>
        /// Copies the source recipe's lines into the destination. By default it skips packagings
        /// the destination already has.
        /// </summary>
        public static void ImportarProdutoAdicionalCategoriaItem(IEntityManager em, FichaTecnicaProducaoVO fichaTecnicaProducaoOrigem, FichaTecnicaProducaoVO fichaTecnicaProducaoDestino, bool isImportarItensRepetidos = false)
        {
            IList<FichaTecnicaProducaoEmbalagemVO> fichaTecnicaProducaoItemList = GetAllFichaTecnicaProducaoEmbalagemList(em, fichaTecnicaProducaoOrigem);

            // The duplicate filter compares by packaging Id only, so a source line is skipped even
            // if its quantity differs from the destination's.
            if (!isImportarItensRepetidos)
            {
                IList<FichaTecnicaProducaoEmbalagemVO> fichaTecnicaProducaoDestinoItemList = GetAllFichaTecnicaProducaoEmbalagemList(em, fichaTecnicaProducaoDestino);
                fichaTecnicaProducaoItemList = fichaTecnicaProducaoItemList.Where(x => !fichaTecnicaProducaoDestinoItemList.Any(y => y.ProdutoEmbalagem.Id == x.ProdutoEmbalagem.Id)).ToList();

                // An empty result also throws when the source has no lines. With
                // isImportarItensRepetidos true, an empty source just copies nothing.
                if (fichaTecnicaProducaoItemList.Count == 0)
                {
                    throw new Exception("Todos os produtos importados já existem na categoria");
                }
            }

            foreach (FichaTecnicaProducaoEmbalagemVO fichaTecnicaProducaoItem in fichaTecnicaProducaoItemList)
            {
                SaveDuplicarFichaTecnicaProducaoEmbalagem(em, fichaTecnicaProducaoItem, fichaTecnicaProducaoDestino);
            }
        }

        /// <summary>
        /// Cancels every production operation linked to this order's items in the same company. It
        /// works in the caller's transaction and does not reset the items' IsPCP flag or link.
        /// </summary>
        public static void CancelarFichaTecnicaOperacao(IEntityManager em, UsuarioVO usuario, AtendimentoVO atendimento)
        {
            var atendimentoItemVO = new AtendimentoItemVO();
            // Only ProducaoOperacao Id and Empresa Id are projected. The cancel path sets fields
            // on the linked record and saves it.
            var atendimentoItemList = em.GetAllList<AtendimentoItemVO>(atendimentoItemVO, ExpressionList.New
            (
                () => atendimentoItemVO.FichaTecnicaProducaoOperacao.ProducaoOperacao.Id,
                () => atendimentoItemVO.FichaTecnicaProducaoOperacao.ProducaoOperacao.Empresa.Id
            ), DetachedCriteria.New(() => atendimentoItemVO.Atendimento.Id == atendimento.Id, () => atendimentoItemVO.Atendimento.Empresa.Id == atendimento.Empresa.Id, () => atendimentoItemVO.FichaTecnicaProducaoOperacao != null));

            foreach (AtendimentoItemVO atendimentoItem in atendimentoItemList)
            {
                CancelarFichaTecnicaOperacaoItem(em, usuario, atendimentoItem);
            }
        }

        public static void CancelarFichaTecnicaOperacaoItem(IEntityManager em, UsuarioVO usuario, AtendimentoItemVO atendimentoItem)
        {
            CancelarFichaTecnicaProducaoOperacao(em, usuario, atendimentoItem.FichaTecnicaProducaoOperacao);
        }

        /// <summary>
        /// Marks the record cancelled with the user and current time through a three-field partial
        /// save. Its saída and entrada lines stay in place.
        /// </summary>
        public static void CancelarFichaTecnicaProducaoOperacao(IEntityManager em, UsuarioVO usuario, FichaTecnicaProducaoOperacaoVO fichaTecnicaProducaoOperacao)
        {
            fichaTecnicaProducaoOperacao.Estado = FichaTecnicaOperacaoEstadoEnum.Cancelada;
            fichaTecnicaProducaoOperacao.UsuarioCancelamento = usuario;
            fichaTecnicaProducaoOperacao.DataCancelamento = DateTime.Now;
            em.Save(fichaTecnicaProducaoOperacao, () => fichaTecnicaProducaoOperacao.Estado, () => fichaTecnicaProducaoOperacao.UsuarioCancelamento, () => fichaTecnicaProducaoOperacao.DataCancelamento);
        }

        /// <summary>
        /// Needs ProducaoOperacao.Empresa already loaded on the record, because that is the company
        /// passed to the filter.
        /// </summary>
        public static IEnumerable<ProdutoEmbalagemVO> GetFichaProducaoOperacaoItemList(IEntityManager em, FichaTecnicaProducaoOperacaoVO fichaTecnicaProducaoOperacao)
        {
            return GetFichaProducaoOperacaoItemList(em, fichaTecnicaProducaoOperacao.ProducaoOperacao.Empresa, new FichaTecnicaProducaoOperacaoVO[] { fichaTecnicaProducaoOperacao });
        }

        /// <summary>
        /// Same lookup in its own transaction, for callers without an entity manager. On an
        /// exception it rolls back and rethrows.
        /// </summary>
        public static IEnumerable<ProdutoEmbalagemVO> GetFichaProducaoOperacaoItemList(EmpresaVO empresa, IEnumerable<FichaTecnicaProducaoOperacaoVO> fichaTecnicaProducaoOperacao)
        {
            IEnumerable<ProdutoEmbalagemVO> produtoEmbalagemList;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    produtoEmbalagemList = GetFichaProducaoOperacaoItemList(em, empresa, fichaTecnicaProducaoOperacao);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return produtoEmbalagemList;
        }

        /// <summary>
        /// Recalculates stock for every packaging the operation touched. The calculation is limited
        /// to the two recipe movement types, keyed by the production operation's Id and its Data.
        /// </summary>
        public static void ExecutarCalculoEstoqueFichaTecnicaOperacao(IEntityManager em, FichaTecnicaProducaoOperacaoVO fichaTecnicaProducaoOperacao)
        {
            var produtoEmbalagemList = GetFichaProducaoOperacaoItemList(em, fichaTecnicaProducaoOperacao);

            var tipoOperacaoEstoqueEnumColection = new List<TipoOperacaoEstoqueEnum>();
            tipoOperacaoEstoqueEnumColection.Add(TipoOperacaoEstoqueEnum.FichaTecnicaSaida);
            tipoOperacaoEstoqueEnumColection.Add(TipoOperacaoEstoqueEnum.FichaTecnicaEntrada);

            EstoqueBusiness.ExecuteProcedureCalcularEstoque(em, fichaTecnicaProducaoOperacao.ProducaoOperacao.Empresa, fichaTecnicaProducaoOperacao.ProducaoOperacao.Id, produtoEmbalagemList.Select(x => x.Id).Distinct(), tipoOperacaoEstoqueEnumColection, null, fichaTecnicaProducaoOperacao.Data, null);
        }

        /// <summary>
        /// The packagings the production operations move: what they take in and what they give
        /// out, each once.
        /// </summary>
        public static IEnumerable<ProdutoEmbalagemVO> GetFichaProducaoOperacaoItemList(IEntityManager em, EmpresaVO empresa, IEnumerable<FichaTecnicaProducaoOperacaoVO> fichaTecnicaProducaoOperacao)
        {
            // Two queries per operation, one for entrada lines and one for saída lines, both
            // filtered by production operation Id and the given company.
            var produtoEmbalagemList = new List<ProdutoEmbalagemVO>();

            foreach (var operacao in fichaTecnicaProducaoOperacao)
            {
                var entrada = new FichaTecnicaProducaoOperacaoEntradaItemVO();
                produtoEmbalagemList.AddRange(em.GetAllList(entrada, ExpressionList.New(() => entrada.ProdutoEmbalagem.Id),
                    DetachedCriteria.New(() => entrada.FichaTecnicaProducaoOperacao.ProducaoOperacao.Id == operacao.ProducaoOperacao.Id,
                                         () => entrada.FichaTecnicaProducaoOperacao.ProducaoOperacao.Empresa.Id == empresa.Id)).Select(x => x.ProdutoEmbalagem));

                var saida = new FichaTecnicaProducaoOperacaoSaidaItemVO();
                produtoEmbalagemList.AddRange(em.GetAllList(saida, ExpressionList.New(() => saida.ProdutoEmbalagem.Id),
                    DetachedCriteria.New(() => saida.FichaTecnicaProducaoOperacao.ProducaoOperacao.Id == operacao.ProducaoOperacao.Id,
                                         () => saida.FichaTecnicaProducaoOperacao.ProducaoOperacao.Empresa.Id == empresa.Id)).Select(x => x.ProdutoEmbalagem));
            }

            // Keeps the first object seen for each packaging Id. Example: entrada 10 and saída 20,
            // 30, 10 give 10, 20, 30. ToList materializes the result, so enumerating it later does
            // not requery.
            return produtoEmbalagemList.GroupBy(x => x.Id).Select(x => x.First()).ToList();
        }
    }
}
