/*
 * Issues return notes (devolução) against the company's own invoices. OperacaoDevolucao opens or
 * reuses one devolução record in state Aberto per origin note. GerarNotaFiscalPropriaDevolucao
 * later turns that record's stored items into a new note: each item is priced in proportion to the
 * returned quantity and taxed with its product's return tax rule, and then the devolução becomes
 * Confirmado. A second path builds the items in memory from a sale reversal instead of reading
 * them from the database. Query helpers report the returned quantity and value, the remaining
 * quantity, item counts, and whether an unfinished return note blocks a new one.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Enums.Produto;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    /// <summary>
    /// Static class with no state of its own. Several operations come in pairs: one overload
    /// creates and disposes its own entity manager for PelnoDexEntity, and the other takes an
    /// IEntityManager so it runs inside the caller's transaction.
    /// </summary>
    public static class NotaFiscalPropriaDevolucaoBusiness
    {
        /// <summary>
        /// Returns the open devolução of the note, creating it when none exists. The lookup and the
        /// product count each open their own entity manager before the creation transaction begins,
        /// so neither is part of that transaction.
        /// </summary>
        public static NotaFiscalPropriaDevolucaoVO OperacaoDevolucao(EmpresaVW empresaVW, UsuarioVO usuario, NotaFiscalPropriaVO notaFiscalPropria)
        {
            // A record in state Aberto with the same número, modelo, série and empresa is returned
            // as is. Repeated calls therefore get the same open devolução instead of inserting
            // another one.
            NotaFiscalPropriaDevolucaoVO notaFiscalDevolucao = GetNotaFiscalDevolucao(notaFiscalPropria);

            if (notaFiscalDevolucao != null)
            {
                return notaFiscalDevolucao;
            }
            else
            {
                // CountProdutos counts the rows of the not-returned view for this note. A count of
                // zero leads to the exception in the else branch, so such a note cannot open a
                // devolução.
                int produtos = CountProdutos(notaFiscalPropria);
                if (produtos > 0)
                {
                    using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        try
                        {
                            // The Operacao and the devolução are saved in one transaction. On any
                            // failure both are rolled back and the original exception is rethrown
                            // unchanged.
                            em.BeginTransaction();

                            notaFiscalDevolucao = new NotaFiscalPropriaDevolucaoVO();

                            notaFiscalDevolucao.NotaFiscalPropria = notaFiscalPropria;
                            // A fresh Operacao is generated for the company and the user, and its
                            // description embeds the note's DefaultText. The devolução starts in
                            // state Aberto with zero returned quantity and value, which is the
                            // state GetNotaFiscalDevolucao searches for.
                            notaFiscalDevolucao.Operacao = OperacaoBusiness.GerarOperacao(empresaVW, usuario);
                            notaFiscalDevolucao.Operacao.Descricao = string.Format("Devolução em Nota Fiscal de Propria: {0}", notaFiscalPropria.DefaultText);
                            notaFiscalDevolucao.QuantidadeTotalDevolvida = decimal.Zero;
                            notaFiscalDevolucao.ValorTotalDevolvido = decimal.Zero;
                            notaFiscalDevolucao.Estado = DevolucaoEstadoEnum.Aberto;
                            notaFiscalDevolucao.UsuarioUltimaAlteracao = usuario;
                            notaFiscalDevolucao.DataUltimaAlteracao = DateTime.Now;

                            // The Operacao is saved before the devolução that references it. The
                            // item queries further down identify one devolução by this Operacao.Id
                            // together with the origin note's key fields.
                            em.Save(notaFiscalDevolucao.Operacao);
                            em.Save(notaFiscalDevolucao);

                            em.CommitTransaction();
                        }
                        catch
                        {
                            em.RollbackTransaction();
                            throw;
                        }
                    }
                    // The object returned was saved through a manager that has now been disposed
                    // by the using block.
                    return notaFiscalDevolucao;
                }
                else
                {
                    throw new Exception("Nota Própria não contém produtos ou todos os produtos já foram devolvidos. Para realizar a devolução novamente, cancele ou inutilize a(s) Nota(s) Própria(s) de Devolução.");
                }
            }
        }

        /// <summary>
        /// Opens its own entity manager and delegates. The catch only rethrows, so exceptions reach
        /// the caller unchanged and the manager is still disposed.
        /// </summary>
        public static NotaFiscalPropriaDevolucaoVO GetNotaFiscalDevolucao(NotaFiscalPropriaVO notaFiscalPropria, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    return GetNotaFiscalDevolucao(em, notaFiscalPropria, expressions);
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Finds the devolução in state Aberto whose origin note matches on número, modelo id,
        /// série and empresa id. The fresh instance is passed as the query template and is the
        /// object the criteria lambdas refer to. The right-hand side of each lambda reads the given
        /// note's values.
        /// </summary>
        public static NotaFiscalPropriaDevolucaoVO GetNotaFiscalDevolucao(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropria, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            // Both branches use the same five conditions. A given expressions list is passed to
            // GetEntityByCriteria as its field list; the other branch passes none.
            var notaFiscalDevolucao = new NotaFiscalPropriaDevolucaoVO();
            if (expressions == null)
            {
                return em.GetEntityByCriteria<NotaFiscalPropriaDevolucaoVO>(notaFiscalDevolucao, DetachedCriteria.New(() => notaFiscalDevolucao.NotaFiscalPropria.Numero == notaFiscalPropria.Numero,
                                                                                                                       () => notaFiscalDevolucao.NotaFiscalPropria.Modelo.Id == notaFiscalPropria.Modelo.Id,
                                                                                                                       () => notaFiscalDevolucao.NotaFiscalPropria.Serie == notaFiscalPropria.Serie,
                                                                                                                       () => notaFiscalDevolucao.NotaFiscalPropria.Empresa.Id == notaFiscalPropria.Empresa.Id,
                                                                                                                       () => notaFiscalDevolucao.Estado == DevolucaoEstadoEnum.Aberto));
            }
            else
                return em.GetEntityByCriteria<NotaFiscalPropriaDevolucaoVO>(notaFiscalDevolucao, expressions,
                                                                            DetachedCriteria.New(() => notaFiscalDevolucao.NotaFiscalPropria.Numero == notaFiscalPropria.Numero,
                                                                                                 () => notaFiscalDevolucao.NotaFiscalPropria.Modelo.Id == notaFiscalPropria.Modelo.Id,
                                                                                                 () => notaFiscalDevolucao.NotaFiscalPropria.Serie == notaFiscalPropria.Serie,
                                                                                                 () => notaFiscalDevolucao.NotaFiscalPropria.Empresa.Id == notaFiscalPropria.Empresa.Id,
                                                                                                 () => notaFiscalDevolucao.Estado == DevolucaoEstadoEnum.Aberto));
        }

        /// <summary>
        /// Opens its own entity manager and delegates. Null means nothing blocks a new return note;
        /// otherwise the string is a message for the user.
        /// </summary>
        public static string HasImpedimentoNotaFiscalDevolucao(NotaFiscalPropriaVO notaFiscalPropria)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return HasImpedimentoNotaFiscalDevolucao(em, notaFiscalPropria);
            }
        }

        /// <summary>
        /// Looks up notes whose ChaveReferenciada equals this note's Chave, which is the link
        /// GerarNotaFiscalPropriaDevolucao writes on each return note it creates. Only Serie,
        /// Numero and Estado are loaded, which is what the message needs.
        /// </summary>
        public static string HasImpedimentoNotaFiscalDevolucao(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropria)
        {
            var notaFiscalPropriaResultanteVO = new NotaFiscalPropriaVO();
            
            // The fresh instance serves as the query template, and its Serie, Numero and Estado
            // paths form the field list.
            var notaFiscalPropriaResultanteList = em.GetAllList<NotaFiscalPropriaVO>(notaFiscalPropriaResultanteVO, ExpressionList.New(() => notaFiscalPropriaResultanteVO.Serie, () => notaFiscalPropriaResultanteVO.Numero, () => notaFiscalPropriaResultanteVO.Estado),
                                        DetachedCriteria.New(() => notaFiscalPropriaResultanteVO.ChaveReferenciada == notaFiscalPropria.Chave));

            // Notes in Autorizada, Cancelada or Inutilizada are treated as finished and skipped.
            // The first note in any other state ends the loop with a message. For example, a
            // return note left Incompleta, which is the state new return notes are saved in,
            // blocks a new devolução until it is authorised, cancelled or voided.
            foreach (NotaFiscalPropriaVO nfPropriaResultante in notaFiscalPropriaResultanteList)
            {
                switch (nfPropriaResultante.Estado)
                {
                    case NotaFiscalPropriaEstado.Autorizada:
                    case NotaFiscalPropriaEstado.Cancelada:
                    case NotaFiscalPropriaEstado.Inutilizada: continue;
                    default:
                        // The message shows the blocking note's série and número and the
                        // Description text of its state, produced by EnumUtils.
                        return string.Format("Não é possível iniciar uma devolução devido à existência de uma Nota Própria de Devolução de série[{0}] e número[{1}] com o estado[{2}] vinculada à essa Nota Própria.\n\nFinalize (Autorizar, Cancelar ou Inutilizar) a Nota Própria de Devolução antes de gerar uma nova.", nfPropriaResultante.Serie, nfPropriaResultante.Numero, EnumUtils.Description(nfPropriaResultante.Estado));
                }
            }

            // Reached when no note references this key, or when each referencing note is in one of
            // the three finished states.
            return null;
        }

        /// <summary>
        /// Opens its own entity manager for the primary-key lookup below.
        /// </summary>
        public static NotaFiscalPropriaDevolucaoItemVO GetNotaFiscalDevolucaoItem(string primaryKey, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetNotaFiscalDevolucaoItem(em, primaryKey, expressions);
            }
        }

        /// <summary>
        /// Loads one devolução item by its primary key string through DetachedCriteria.NewFromKeys.
        /// Without expressions, the item itself is passed as the only field expression; otherwise
        /// the given list is passed.
        /// </summary>
        public static NotaFiscalPropriaDevolucaoItemVO GetNotaFiscalDevolucaoItem(IEntityManager em, string primaryKey, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            NotaFiscalPropriaDevolucaoItemVO notaFiscalDevolucaoItem = new NotaFiscalPropriaDevolucaoItemVO();
            if (expressions == null)
            {
                return em.GetEntityByCriteria<NotaFiscalPropriaDevolucaoItemVO>(notaFiscalDevolucaoItem, ExpressionList.New(() => notaFiscalDevolucaoItem),
                                                           DetachedCriteria.NewFromKeys(notaFiscalDevolucaoItem, primaryKey));
            }
            else
                return em.GetEntityByCriteria<NotaFiscalPropriaDevolucaoItemVO>(notaFiscalDevolucaoItem, expressions,
                                                           DetachedCriteria.NewFromKeys(notaFiscalDevolucaoItem, primaryKey));
        }

        /// <summary>
        /// Extension on VendaEstornoVO that builds unsaved devolução items in memory from the
        /// reversal's items. This feeds the path that issues a return note directly from a sale
        /// reversal. Reversal items are matched by the reversal's Operacao id and that operation's
        /// company id.
        /// </summary>
        public static List<NotaFiscalPropriaDevolucaoItemVO> GetNotaFiscalDevolucaoItem(this VendaEstornoVO vendaEstorno, IEntityManager em)
        {
            var vendaEstornoItemVO = new VendaEstornoItemVO();

            // The listed paths load what the later steps read: the packaging with NCM, CEST and
            // tax rule; the sale item's price, discount, surcharge, other-expense and quantity
            // values; the sold note's key fields, freight and other expenses; and the reversal
            // CFOP.
            var vendaEstornoItemList = em.GetAllList<VendaEstornoItemVO>(vendaEstornoItemVO, ExpressionList.New(() => vendaEstornoItemVO.AtendimentoItem.ProdutoEmbalagem.Id,
                                                                                                             () => vendaEstornoItemVO.AtendimentoItem.ProdutoEmbalagem,
                                                                                                             () => vendaEstornoItemVO.AtendimentoItem.ProdutoEmbalagem.Produto.NCM,
                                                                                                             () => vendaEstornoItemVO.AtendimentoItem.ProdutoEmbalagem.Produto.NCM.Cest,
                                                                                                             () => vendaEstornoItemVO.AtendimentoItem.ProdutoEmbalagem.Produto.Cest,
                                                                                                             () => vendaEstornoItemVO.AtendimentoItem.ProdutoEmbalagem.RegraTributaria,
                                                                                                             () => vendaEstornoItemVO.AtendimentoItem.ProdutoEmbalagem.Descricao,
                                                                                                             () => vendaEstornoItemVO.AtendimentoItem.ValorUnitarioBruto,
                                                                                                             () => vendaEstornoItemVO.AtendimentoItem.DescontoProdutoValor,
                                                                                                             () => vendaEstornoItemVO.AtendimentoItem.DescontoValor,
                                                                                                             () => vendaEstornoItemVO.AtendimentoItem.AcrescimoProdutoValor,
                                                                                                             () => vendaEstornoItemVO.AtendimentoItem.AcrescimoValor,
                                                                                                             () => vendaEstornoItemVO.AtendimentoItem.OutrasDespesasProdutoValor,
                                                                                                             () => vendaEstornoItemVO.AtendimentoItem.OutrasDespesasValor,
                                                                                                             () => vendaEstornoItemVO.AtendimentoItem.Quantidade,
                                                                                                             () => vendaEstornoItemVO.AtendimentoItem.ValorTotalLiquido,
                                                                                                             () => vendaEstornoItemVO.VendaEstorno.Venda.NotaFiscalPropria.Numero,
                                                                                                             () => vendaEstornoItemVO.VendaEstorno.Venda.NotaFiscalPropria.Modelo.Id,
                                                                                                             () => vendaEstornoItemVO.VendaEstorno.Venda.NotaFiscalPropria.Serie,
                                                                                                             () => vendaEstornoItemVO.VendaEstorno.Venda.NotaFiscalPropria.FreteValor,
                                                                                                             () => vendaEstornoItemVO.VendaEstorno.Venda.NotaFiscalPropria.OutrasDespesasValor,
                                                                                                             () => vendaEstornoItemVO.VendaEstorno.Venda.NotaFiscalPropria.Empresa.Id,
                                                                                                             () => vendaEstornoItemVO.VendaEstorno.Venda.NotaFiscalPropria.Chave,
                                                                                                             () => vendaEstornoItemVO.VendaEstorno.Cfop,
                                                                                                             () => vendaEstornoItemVO.Quantidade),
                                                                                     DetachedCriteria.New(() => vendaEstornoItemVO.VendaEstorno.Operacao.Id == vendaEstorno.Operacao.Id,
                                                                                                          () => vendaEstornoItemVO.VendaEstorno.Operacao.Empresa.Id == vendaEstorno.Operacao.Empresa.Id)
                                         );

            // One devolução item is produced per reversal item, in the order the query returns
            // them. An empty reversal yields an empty list, which makes the caller's First()
            // throw.
            var result = new List<NotaFiscalPropriaDevolucaoItemVO>();

            foreach (VendaEstornoItemVO vendaEstornoItem in vendaEstornoItemList)
            {
                var notaFiscalPropriaDevolucaoItem = new NotaFiscalPropriaDevolucaoItemVO();
                // Quantidade is the quantity being returned, while
                // NotaFiscalPropriaItem.Quantidade below keeps the full sold quantity.
                // GerarNotaFiscalPropriaDevolucao scales the sold values by the ratio of the two.
                notaFiscalPropriaDevolucaoItem.Quantidade = vendaEstornoItem.Quantidade;

                // Each item gets its own in-memory devolução shell carrying the reversal CFOP and
                // the sold note. The caller uses the first item's shell as the header, so the
                // header CFOP and origin note come from it. The shell has no Operacao.
                notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaDevolucao = new NotaFiscalPropriaDevolucaoVO();
                notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaDevolucao.Cfop = vendaEstornoItem.VendaEstorno.Cfop;
                notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaDevolucao.NotaFiscalPropria = vendaEstornoItem.VendaEstorno.Venda.NotaFiscalPropria;

                notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem = new NotaFiscalPropriaItemVO();
                notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.Cfop = vendaEstornoItem.VendaEstorno.Cfop;
                notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.ProdutoEmbalagem = vendaEstornoItem.AtendimentoItem.ProdutoEmbalagem;
                // The unit gross price includes the per-unit surcharge: a gross price of 10.00
                // with a unit surcharge total of 0.50 gives 10.50. The discount is the sale item's
                // total discount, not a per-unit amount.
                notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.ValorUnitarioBruto = vendaEstornoItem.AtendimentoItem.ValorUnitarioBruto + vendaEstornoItem.AtendimentoItem.AcrescimoValorUnitarioTotal;
                notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.DescontoValor = vendaEstornoItem.AtendimentoItem.DescontoValorTotal;
                notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.Quantidade = vendaEstornoItem.AtendimentoItem.Quantidade;
                // The net total leaves out other expenses, which travel separately in
                // OutrasDespesas: a net total of 100.00 with other expenses of 3.00 gives 97.00.
                notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.ValorTotalLiquido = vendaEstornoItem.AtendimentoItem.ValorTotalLiquido - vendaEstornoItem.AtendimentoItem.OutrasDespesasValorTotal;
                // Freight and insurance come from the sold note's header, not from the item. Later
                // they are divided by this item's sold quantity and multiplied by the returned
                // quantity like the other values.
                notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.FreteValor = vendaEstornoItem.VendaEstorno.Venda.NotaFiscalPropria.FreteValor;
                notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.SeguroValor = vendaEstornoItem.VendaEstorno.Venda.NotaFiscalPropria.SeguroValor;
                notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.OutrasDespesas = vendaEstornoItem.AtendimentoItem.OutrasDespesasValorTotal;

                result.Add(notaFiscalPropriaDevolucaoItem);
            }

            return result;
        }

        /// <summary>
        /// Transactional entry point for issuing a return note from a sale reversal. Any exception
        /// rolls the transaction back and is replaced by a new Exception whose message wraps the
        /// original message.
        /// </summary>
        public static NotaFiscalPropriaVO GerarNotaFiscalPropriaDevolucao(UsuarioVO usuario, VendaEstornoVO vendaEstorno)
        {
            NotaFiscalPropriaVO notaFiscalDevolucao;

            using(var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    notaFiscalDevolucao = GerarNotaFiscalPropriaDevolucao(em, usuario, vendaEstorno);

                    em.CommitTransaction();
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();
                    throw new Exception("Não foi possível gerar a Nota Própria. ( " + ex.Message + " )");
                }
            }

            return notaFiscalDevolucao;
        }

        /// <summary>
        /// Builds the items from the reversal, fills the recipient from the reversal's Pessoa, and
        /// passes the sold note as the origin so its série can be reused. Because an item list is
        /// passed, no items are read from the database and the devolução state update at the end is
        /// not run.
        /// </summary>
        public static NotaFiscalPropriaVO GerarNotaFiscalPropriaDevolucao(IEntityManager em, UsuarioVO usuario, VendaEstornoVO vendaEstorno)
        {
            var notaFiscalDevolucaoItemList = GetNotaFiscalDevolucaoItem(vendaEstorno, em);

            // Id, name, trade name, CPF/CNPJ, RG/IE, producer IE and person type are the recipient
            // fields filled for the header.
            var pessoaVO = new PessoaVO();
            PessoaVO destinatario = EntityUtils.FillEntity<PessoaVO>(vendaEstorno.Pessoa, ExpressionList.New(() => pessoaVO.Id,
                                                                                                     () => pessoaVO.NomeRazao,
                                                                                                     () => pessoaVO.ApelidoFantasia,
                                                                                                     () => pessoaVO.CpfCnpj,
                                                                                                     () => pessoaVO.RgIe,
                                                                                                     () => pessoaVO.IeProdutor,
                                                                                                     () => pessoaVO.TipoPessoa));

            // First() throws InvalidOperationException when the reversal has no items. Modelo is
            // passed as null, so the default model is used.
            return GerarNotaFiscalPropriaDevolucao(em, usuario, destinatario, notaFiscalDevolucaoItemList.First().NotaFiscalPropriaDevolucao, null, notaFiscalDevolucaoItemList, vendaEstorno.Venda.NotaFiscalPropria);
        }

        /// <summary>
        /// Transactional entry point for issuing a return note from a stored devolução. Failures
        /// are rolled back and rethrown with the same wrapped message format as the reversal path.
        /// </summary>
        public static NotaFiscalPropriaVO GerarNotaFiscalPropriaDevolucao(UsuarioVO usuario, PessoaVO destinatario, NotaFiscalPropriaDevolucaoVO notaFiscalPropriaDevolucao)
        {
            NotaFiscalPropriaVO notaFiscalDevolucao;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    notaFiscalDevolucao = GerarNotaFiscalPropriaDevolucao(em, usuario, destinatario, notaFiscalPropriaDevolucao);

                    em.CommitTransaction();
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();
                    throw new Exception("Não foi possível gerar a Nota Própria. ( " + ex.Message + " )");
                }
            }

            return notaFiscalDevolucao;
        }

        /// <summary>
        /// Chooses the model and the série, then prepares the header arguments for the core
        /// builder.
        /// </summary>
        public static NotaFiscalPropriaVO GerarNotaFiscalPropriaDevolucao(IEntityManager em, UsuarioVO usuario, PessoaVO destinatario, NotaFiscalPropriaDevolucaoVO notaFiscalPropriaDevolucao, NotaFiscalModeloVO modelo = null, List<NotaFiscalPropriaDevolucaoItemVO> notaFiscalPropriaDevolucaoItemList = null, NotaFiscalPropriaVO notaFiscalPropriaOrigem = null)
        {
            // Without a model, model "55" is built from its id with SetEntityId, and MakeLoaded is
            // called on it instead of reading it from the database.
            if (modelo == null)
            {
                modelo = new NotaFiscalModeloVO();
                modelo.SetEntityId("55");
                modelo.MakeLoaded();
            }

            string serie = null;
            // Série rules: an origin of model "55" reuses the origin's série. No origin (the
            // stored devolução path) or an origin of model "65" takes the company's sale NFe série
            // from the EFD preferences. An origin of any other model leaves série null, which ends
            // in the exception below.
            if (notaFiscalPropriaOrigem != null && notaFiscalPropriaOrigem.Modelo.Id == "55")
            {
                // Mesma serie de onde origino as devolução.
                serie = notaFiscalPropriaOrigem.Serie;
            }
            else if (notaFiscalPropriaOrigem == null || notaFiscalPropriaOrigem.Modelo.Id == "65")
            {
                // Se origem é da venda pega a configuração de NFe de venda.
                serie = PreferenciaEmpresaEFDBusiness.GetSerieNFeVenda(em, notaFiscalPropriaDevolucao.NotaFiscalPropria.Empresa);
            }

            // A null or empty série aborts before any header is created.
            if(StringUtils.IsEmpty(serie))
            {
                throw new Exception("Série de NFe de vendas não está configurada.");
            }

            // Emission, launch and exit dates and the exit time all use the current clock. The
            // observation text set here is written back on the header after the totals are
            // computed.
            var notaFiscalPropriaArgs = new NotaFiscalPropriaArgs()
            {
                Modelo = modelo,
                Serie = serie,
                DataEmissao = DateTime.Now,
                DataLancamento = DateTime.Now,
                DataSaida = DateTime.Now,
                HoraSaida = DateTime.Now.TimeOfDay,
                Observacao = "Nota Fiscal Devolução Propria"
            };

            return GerarNotaFiscalPropriaDevolucao(em, usuario, destinatario, notaFiscalPropriaArgs, notaFiscalPropriaDevolucao, notaFiscalPropriaDevolucaoItemList);
        }

        /// <summary>
        /// Core builder. It completes the header arguments from the devolução, starts the note with
        /// NotaFiscalPropriaBusiness.IniciarNotaPropria, and saves one new item per devolução item
        /// with proportional values and taxes from the product's return rule. It then links the
        /// note to the origin key, recomputes the header totals from the saved items and saves the
        /// header as Incompleta.
        /// </summary>
        public static NotaFiscalPropriaVO GerarNotaFiscalPropriaDevolucao(IEntityManager em, UsuarioVO usuario, PessoaVO destinatario, NotaFiscalPropriaArgs args, NotaFiscalPropriaDevolucaoVO notaFiscalPropriaDevolucao, List<NotaFiscalPropriaDevolucaoItemVO> notaFiscalPropriaDevolucaoItemList = null)
        {
            // The company comes from the devolução's origin note. The header CFOP is refilled with
            // the fields of CfopExpressionList, because its IsEntrada and IsForaUF flags decide
            // the tax branch for every item.
            args.Empresa = notaFiscalPropriaDevolucao.NotaFiscalPropria.Empresa;
            args.Usuario = usuario;
            args.DestinatarioPessoa = destinatario;
            args.Cfop = EntityUtils.FillEntity<EfdCfopVO>(notaFiscalPropriaDevolucao.Cfop, CfopExpressionList());

            // This header object is the one each new item points to and the one saved at the end.
            NotaFiscalPropriaVO result = NotaFiscalPropriaBusiness.IniciarNotaPropria(em, args);

            // Kept so that the header's Observacao can be set back to the args text just before
            // the final save.
            string observacao = args.Observacao;

            var notaFiscalPropriaDevolucaoItemVO = new NotaFiscalPropriaDevolucaoItemVO();

            // Uses the in-memory list when one is given. Otherwise it loads the stored items of
            // this devolução, matched by the origin note's empresa, modelo, série and número plus
            // the devolução's Operacao id, with the CFOP, CST and value fields of the original
            // note item.
            IList<NotaFiscalPropriaDevolucaoItemVO> notaFiscalPropriaDevolucaoItemResult = notaFiscalPropriaDevolucaoItemList ?? em.GetAllList<NotaFiscalPropriaDevolucaoItemVO>(notaFiscalPropriaDevolucaoItemVO, ExpressionList.New(() => notaFiscalPropriaDevolucaoItemVO.Quantidade,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Cfop.Id,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Cfop.Descricao,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Cfop.IsEntrada,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Cfop.IsBonificacao,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Cfop.IsDevolucao,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Cfop.IsTransferencia,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Cfop.IsForaUF,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Cfop.IsCombustivel,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Cfop.IsServicoEnergiaEletrica,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Cfop.IsServicoComunicacao,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Cfop.IsTransporte,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Cfop.IsImobilizado,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Cfop.IsConsumo,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Cfop.IsComodato,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Cfop.IsExterior,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Cfop.IsCategoria,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Cfop.IsReferenciado,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Cfop.IsVendaEntregaFutura,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Cfop.IsVendaRetirada,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Cfop.IsSemPagamento,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Empresa.Id,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.ValorUnitarioBruto,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.DescontoValor,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.ValorTotalLiquido,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.FreteValor,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.SeguroValor,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.OutrasDespesas,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Quantidade,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.ReducaoIcmsPercentual,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.BaseCalculoIcms,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.IcmsPercentual,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.MvaPercentual,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.PautaValor,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.IcmsStPercentual,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.ReducaoIcmsStPercentual,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.BaseCalculoIpi,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.IpiPercentual,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.BaseCalculoPis,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.PisPercentual,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.BaseCalculoCofins,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.CofinsPercentual,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.ModalidadeSt,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.ProdutoEmbalagem.Id,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.CstPis.Id,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.CstPis.Descricao,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.CstPis.IsEntrada,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.CstPis.IsTributada,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.CstIcms.Id,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.CstIcms.Descricao,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.CstIcms.IsTributada,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.CstIcms.IsReducao,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.CstIcms.IsSimplesNacional,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.CstIcms.IsReducaoSubstituicaoTributaria,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.CstIcms.IsCobrancaSubstituicaoTributaria,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.CstIcms.Origem,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.CstCofins.Id,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.CstCofins.Descricao,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.CstCofins.IsEntrada,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.CstCofins.IsTributada,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.CstCofins.IsSimplesNacional,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.CstCofins.IsLucroPresumido,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Cfop.Id,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Cfop.Descricao,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Cfop.IsEntrada,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Cfop.IsBonificacao,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Cfop.IsDevolucao,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Cfop.IsTransferencia,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Cfop.IsForaUF,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Cfop.IsCombustivel,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Cfop.IsServicoEnergiaEletrica,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Cfop.IsServicoComunicacao,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Cfop.IsTransporte,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Cfop.IsImobilizado,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Cfop.IsConsumo,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Cfop.IsComodato,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Cfop.IsExterior,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Cfop.IsCategoria,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Cfop.IsReferenciado,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Cfop.IsVendaEntregaFutura,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Cfop.IsVendaRetirada,
                                             () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Cfop.IsSemPagamento
                                ),
                                DetachedCriteria.New(() => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Empresa.Id == notaFiscalPropriaDevolucao.NotaFiscalPropria.Empresa.Id,
                                                () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Modelo.Id == notaFiscalPropriaDevolucao.NotaFiscalPropria.Modelo.Id,
                                                () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Serie == notaFiscalPropriaDevolucao.NotaFiscalPropria.Serie,
                                                () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Numero == notaFiscalPropriaDevolucao.NotaFiscalPropria.Numero,
                                                () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Operacao.Id == notaFiscalPropriaDevolucao.Operacao.Id));

            // A devolução without items stops here, before any item is saved. Under either
            // transactional wrapper the header started above is then rolled back.
            if (notaFiscalPropriaDevolucaoItemResult.Count <= 0)
            {
                throw new Exception("Devolução não contém produtos");
            }

            // Each devolução item becomes one new note item. The first item whose packaging or tax
            // setup is incomplete throws and ends the loop; items saved before it are left to the
            // caller's rollback.
            foreach (NotaFiscalPropriaDevolucaoItemVO notaFiscalPropriaDevolucaoItem in notaFiscalPropriaDevolucaoItemResult)
            {
                RegraTributariaVO regraTributariaDevolucao = null;

                var itemVO = new NotaFiscalPropriaItemVO();
                itemVO.NotaFiscalPropria = result;
                ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                // Reloads the packaging through em with its unit, EAN, descriptions, NCM and CEST
                // ids, tax rule id and return rule id. Writing it back into the devolução item
                // makes the NCM, CEST and rule reads below see these loaded values.
                itemVO.ProdutoEmbalagem = EntityUtils.FillEntity<ProdutoEmbalagemVO>(notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.ProdutoEmbalagem, em, ExpressionList.New(() => produtoEmbalagem.Id, () => produtoEmbalagem.ProdutoUnidade.Sigla, () =>
                           produtoEmbalagem.Ean, () => produtoEmbalagem.Descricao, () => produtoEmbalagem.Produto.NCM.Id, () =>
                          produtoEmbalagem.Produto.NCM.Cest.Id, () => produtoEmbalagem.Produto.Cest.Id, () => produtoEmbalagem.RegraTributaria.Id, () =>
                          produtoEmbalagem.RegraTributaria.IdRegraTributariaDevolucao, () => produtoEmbalagem.Produto.Descricao));
                notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.ProdutoEmbalagem = itemVO.ProdutoEmbalagem;

                // The item's description, unit and EAN are copied from the packaging rather than
                // from the original note item.
                itemVO.Descricao = itemVO.ProdutoEmbalagem.Descricao;
                // The item code is the packaging id formatted as text, not a product id.
                itemVO.CodigoProduto = FormaterUtils.FormatString(itemVO.ProdutoEmbalagem.Id);
                itemVO.Unidade = itemVO.ProdutoEmbalagem.ProdutoUnidade.Sigla;
                itemVO.Ean = itemVO.ProdutoEmbalagem.Ean;
                itemVO.Ncm = notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.ProdutoEmbalagem.Produto.NCM;
                // The product's own CEST is used when present; otherwise the CEST of its NCM is
                // used.
                itemVO.Cest = notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.ProdutoEmbalagem.Produto.Cest ?? notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.ProdutoEmbalagem.Produto.NCM.Cest;
                // The quantity is the returned quantity, and the amounts below are the original
                // item's per-unit amounts times this quantity.
                itemVO.Quantidade = notaFiscalPropriaDevolucaoItem.Quantidade;
                itemVO.ValorUnitarioBruto = notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.ValorUnitarioBruto;
                // Discount, net total, freight, insurance and other expenses are scaled the same
                // way: the original amount divided by the original quantity, times the returned
                // quantity. Example: an original item of 10 units with a discount of 5.00 and a
                // net total of 90.00, returning 4 units, gives a discount of 2.00 and a net total
                // of 36.00.
                itemVO.DescontoValor = (notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.DescontoValor / notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.Quantidade) * itemVO.Quantidade;
                // The gross total is the unchanged unit gross price times the returned quantity:
                // 10.50 × 4 = 42.00.
                itemVO.ValorTotalBruto = itemVO.ValorUnitarioBruto * itemVO.Quantidade;
                itemVO.ValorTotalLiquido = (notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.ValorTotalLiquido / notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.Quantidade) * itemVO.Quantidade;
                // The net unit price is recomputed from the scaled net total and rounded to 10
                // decimals: 36.00 / 4 = 9.00.
                itemVO.ValorUnitarioLiquido = MathUtils.Round(itemVO.ValorTotalLiquido / itemVO.Quantidade, 10);
                itemVO.FreteValor = (notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.FreteValor / notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.Quantidade) * itemVO.Quantidade;
                itemVO.SeguroValor = (notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.SeguroValor / notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.Quantidade) * itemVO.Quantidade;
                itemVO.OutrasDespesas = (notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.OutrasDespesas / notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.Quantidade) * itemVO.Quantidade;

                // The packaging must have a tax rule, and that rule must name a return tax rule.
                // Either gap throws with the packaging's id and description and aborts the whole
                // note.
                if (notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.ProdutoEmbalagem.RegraTributaria == null)
                {
                    throw new Exception(string.Format("Embalagem [{0:0} - {1}] sem Regra Tributaria.",
                                         notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.ProdutoEmbalagem.Id,
                                         notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.ProdutoEmbalagem.Descricao));
                }

                if (notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.ProdutoEmbalagem.RegraTributaria.IdRegraTributariaDevolucao.HasValue)
                {
                    regraTributariaDevolucao = new RegraTributariaVO();
                    // The return rule is loaded with
                    // TributacaoBusiness.RegraTributariaExpressionList. Its CFOPs, CSTs and rates
                    // drive the rest of this item.
                    regraTributariaDevolucao = em.GetEntityByCriteria<RegraTributariaVO>(regraTributariaDevolucao, TributacaoBusiness.RegraTributariaExpressionList,
                                                   DetachedCriteria.New(() => regraTributariaDevolucao.Id == notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.ProdutoEmbalagem.RegraTributaria.IdRegraTributariaDevolucao));
                }
                else
                {
                    throw new Exception(string.Format("Regra Tributária de Devolução não atribuida à Regra Tributária de código [{0}] vinculada ao Produto Embalagem [{1}][{2}].", notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.ProdutoEmbalagem.RegraTributaria.Id.ToString(),
                                                                                                                                                                                       notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.ProdutoEmbalagem.Descricao,
                                                                                                                                                                                       notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.ProdutoEmbalagem.Id));
                }

                // Taxes are calculated as a single unit priced at the scaled net total, so the
                // base covers the whole line. The freight, other-expense and discount inputs are
                // set to zero, leaving the net total as the only price entered into the
                // calculation.
                var tributacaoArgs = new TributacaoArgs();
                tributacaoArgs.NotaFiscalModelo = result.Modelo.Id;
                // The fiscal regime is read from the EFD preferences of the origin note's company,
                // once per item.
                tributacaoArgs.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(em, notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Empresa).Id;
                tributacaoArgs.PrecoInicial = itemVO.ValorTotalLiquido;
                tributacaoArgs.Quantidade = decimal.One;
                tributacaoArgs.ImpostoFreteValor = decimal.Zero;
                tributacaoArgs.ImpostoFretePercentual = decimal.Zero;

                tributacaoArgs.ImpostoOutrasDespesasValor = decimal.Zero;
                tributacaoArgs.ImpostoOutrasDespesasPercentual = decimal.Zero;
                tributacaoArgs.ImpostoDescontosValor = decimal.Zero;
                tributacaoArgs.ImpostoDescontosPercentual = decimal.Zero;

                // Both calculator flags come from the return rule, and the rule itself is stored
                // on the new item.
                tributacaoArgs.IsSomaOutrasDespesasBaseCalculoEntrada = regraTributariaDevolucao.IsSomaOutrasDespesasBaseCalculoEntrada;
                tributacaoArgs.IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida = regraTributariaDevolucao.IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida;
                itemVO.RegraTributaria = regraTributariaDevolucao;

                // The header CFOP selects the side: an entry CFOP uses the rule's entry CFOPs and
                // rates, an exit CFOP uses the exit ones. IsForaUF then picks the in-state or
                // out-of-state CFOP. The chosen CFOP must be flagged IsDevolucao, otherwise the
                // note is aborted with the CFOP and rule codes.
                if (args.Cfop.IsEntrada)
                {
                    if (!args.Cfop.IsForaUF)
                    {
                        if (!regraTributariaDevolucao.CfopEntrada.IsDevolucao)
                        {
                            throw new Exception(string.Format("O CFOP de Entrada de código [{0}] cadastrado para Regra Tributária de código [{1}] não é um CFOP de Devolução.", regraTributariaDevolucao.CfopEntrada.Id, regraTributariaDevolucao.Id));
                        }
                        itemVO.Cfop = regraTributariaDevolucao.CfopEntrada;
                    }
                    else
                    {
                        if (!regraTributariaDevolucao.CfopEntradaFora.IsDevolucao)
                        {
                            throw new Exception(string.Format("O CFOP de Entrada para fora do estado de código [{0}] cadastrado para Regra Tributária de código [{1}] não é um CFOP de Devolução.", regraTributariaDevolucao.CfopEntradaFora.Id, regraTributariaDevolucao.Id));
                        }

                        itemVO.Cfop = regraTributariaDevolucao.CfopEntradaFora;
                    }

                    // On the entry side, ICMS, ICMS-ST, MVA, pauta, IPI, PIS and COFINS inputs
                    // come from the rule's entry fields, and the calculator receives the chosen
                    // CFOP id. No CSTs are passed to the calculator on this side.
                    tributacaoArgs.ImpostoIcmsPercentual = regraTributariaDevolucao.AliquotaIcmsEntrada;
                    tributacaoArgs.ImpostoReducaoIcmsPercentual = regraTributariaDevolucao.AliquotaReducaoIcmsEntrada;
                    tributacaoArgs.ImpostoReducaoIcmsStPercentual = regraTributariaDevolucao.AliquotaReducaoIcmsStEntrada;
                    tributacaoArgs.ImpostoIcmsStPercentual = regraTributariaDevolucao.AliquotaIcmsStEntrada;
                    tributacaoArgs.ImpostoMvaStPercentual = regraTributariaDevolucao.MvaEntrada;
                    tributacaoArgs.ImpostoPautaValor = regraTributariaDevolucao.PautaEntrada;
                    tributacaoArgs.ImpostoIpiPercentual = regraTributariaDevolucao.AliquotaIpiEntrada;
                    tributacaoArgs.ImpostoPisPercentual = regraTributariaDevolucao.AliquotaPisEntrada;
                    tributacaoArgs.ImpostoCofinsPercentual = regraTributariaDevolucao.AliquotaCofinsEntrada;
                    tributacaoArgs.Cfop = itemVO.Cfop.Id;

                    // Computed amounts (ICMS percentage and value, and the bases and values of
                    // ICMS-ST, IPI, PIS and COFINS) come from the calculator. CSTs, reductions,
                    // MVA, pauta and the IPI, PIS and COFINS rates are copied straight from the
                    // rule.
                    TributacaoResult tributacaoResult = TributacaoBusiness.CalcularValores(tributacaoArgs);

                    itemVO.CstIcms = regraTributariaDevolucao.CstIcmsEntrada;
                    itemVO.IcmsPercentual = tributacaoResult.ImpostoIcmsPercentual;
                    itemVO.ReducaoIcmsPercentual = regraTributariaDevolucao.AliquotaReducaoIcmsEntrada;
                    itemVO.BaseCalculoIcms = tributacaoResult.ImpostoBaseCalculoIcms;
                    itemVO.IcmsValor = tributacaoResult.ImpostoIcmsValor;
                    itemVO.ModalidadeSt = regraTributariaDevolucao.ModalidadeStEntrada;
                    itemVO.MvaPercentual = regraTributariaDevolucao.MvaEntrada;
                    itemVO.PautaValor = regraTributariaDevolucao.PautaEntrada;
                    itemVO.IcmsStPercentual = regraTributariaDevolucao.AliquotaIcmsStEntrada;
                    itemVO.ReducaoIcmsStPercentual = regraTributariaDevolucao.AliquotaReducaoIcmsStEntrada;
                    itemVO.BaseCalculoIcmsSt = tributacaoResult.ImpostoBaseCalculoIcmsSt;
                    itemVO.IcmsStValor = tributacaoResult.ImpostoIcmsStValor;
                    itemVO.BaseCalculoIpi = tributacaoResult.ImpostoBaseCalculoIpi;
                    itemVO.CstIpi = regraTributariaDevolucao.CstIpiEntrada;
                    itemVO.IpiPercentual = regraTributariaDevolucao.AliquotaIpiEntrada;
                    itemVO.IpiValor = tributacaoResult.ImpostoIpiValor;
                    itemVO.BaseCalculoPis = tributacaoResult.ImpostoBaseCalculoPis;
                    itemVO.CstPis = regraTributariaDevolucao.CstPisEntrada;
                    itemVO.PisPercentual = regraTributariaDevolucao.AliquotaPisEntrada;
                    itemVO.PisValor = tributacaoResult.ImpostoPisValor;
                    itemVO.BaseCalculoCofins = tributacaoResult.ImpostoBaseCalculoCofins;
                    itemVO.CstCofins = regraTributariaDevolucao.CstCofinsEntrada;
                    itemVO.CofinsPercentual = regraTributariaDevolucao.AliquotaCofinsEntrada;
                    itemVO.CofinsValor = tributacaoResult.ImpostoCofinsValor;
                }
                else
                {
                    // On the in-state exit path itemVO.Cfop is taken from the rule's exit CFOP,
                    // which the itemVO.Cfop.Id read further down relies on.
                    if (!args.Cfop.IsForaUF)
                    {
                        if (!regraTributariaDevolucao.CfopSaida.IsDevolucao)
                        {
                            throw new Exception(string.Format("O CFOP de Saída de código [{0}] cadastrado para Regra Tributária de código [{1}] não é um CFOP de Devolução.", regraTributariaDevolucao.CfopSaida.Id, regraTributariaDevolucao.Id));
                        }

                        itemVO.Cfop = regraTributariaDevolucao.CfopSaida;

                        // On the exit side the calculator also receives CST ids: the in-state ones
                        // here and the out-of-state ones in the else branch.
                        tributacaoArgs.CstIcms = regraTributariaDevolucao.CstIcmsSaida.Id;
                        tributacaoArgs.CstIpi = regraTributariaDevolucao.CstIpiSaida.Id;
                        tributacaoArgs.CstPis = regraTributariaDevolucao.CstPisSaida.Id;
                        tributacaoArgs.CstCofins = regraTributariaDevolucao.CstCofinsSaida.Id;
                    }
                    else
                    {
                        if (!regraTributariaDevolucao.CfopSaidaFora.IsDevolucao)
                        {
                            throw new Exception(string.Format("O CFOP de Saída para fora do estado de código [{0}] cadastrado para Regra Tributária de código [{1}] não é um CFOP de Devolução.", regraTributariaDevolucao.CfopSaidaFora.Id, regraTributariaDevolucao.Id));
                        }

                        // The out-of-state exit CFOP becomes the item CFOP, and its id is passed
                        // to the calculator below.
                        itemVO.Cfop = regraTributariaDevolucao.CfopSaidaFora;

                        tributacaoArgs.CstIcms = regraTributariaDevolucao.CstIcmsSaidaFora.Id;
                        tributacaoArgs.CstIpi = regraTributariaDevolucao.CstIpiSaidaFora.Id;
                        tributacaoArgs.CstPis = regraTributariaDevolucao.CstPisSaidaFora.Id;
                        tributacaoArgs.CstCofins = regraTributariaDevolucao.CstCofinsSaidaFora.Id;
                    }

                    // Exit rates, MVA and pauta come from the same rule fields on both the
                    // in-state and the out-of-state paths.
                    tributacaoArgs.ImpostoIcmsPercentual = regraTributariaDevolucao.AliquotaIcmsSaida;
                    tributacaoArgs.ImpostoReducaoIcmsPercentual = regraTributariaDevolucao.AliquotaReducaoIcmsSaida;
                    tributacaoArgs.ImpostoReducaoIcmsStPercentual = regraTributariaDevolucao.AliquotaReducaoIcmsStSaida;
                    tributacaoArgs.ImpostoIcmsStPercentual = regraTributariaDevolucao.AliquotaIcmsStSaida;
                    tributacaoArgs.ImpostoMvaStPercentual = regraTributariaDevolucao.MvaSaida;
                    tributacaoArgs.ImpostoPautaValor = regraTributariaDevolucao.PautaSaida;
                    tributacaoArgs.ImpostoIpiPercentual = regraTributariaDevolucao.AliquotaIpiSaida;
                    tributacaoArgs.ImpostoPisPercentual = regraTributariaDevolucao.AliquotaPisSaida;
                    tributacaoArgs.ImpostoCofinsPercentual = regraTributariaDevolucao.AliquotaCofinsSaida;
                    tributacaoArgs.Cfop = itemVO.Cfop.Id;

                    // As on the entry side, computed amounts come from the calculator and the rate
                    // fields come from the rule.
                    TributacaoResult tributacaoResult = TributacaoBusiness.CalcularValores(tributacaoArgs);

                    itemVO.CstIcms = regraTributariaDevolucao.CstIcmsSaida;
                    itemVO.IcmsPercentual = tributacaoResult.ImpostoIcmsPercentual;
                    itemVO.ReducaoIcmsPercentual = regraTributariaDevolucao.AliquotaReducaoIcmsSaida;
                    itemVO.BaseCalculoIcms = tributacaoResult.ImpostoBaseCalculoIcms;
                    itemVO.IcmsValor = tributacaoResult.ImpostoIcmsValor;
                    itemVO.ModalidadeSt = regraTributariaDevolucao.ModalidadeStSaida;
                    itemVO.MvaPercentual = regraTributariaDevolucao.MvaSaida;
                    itemVO.PautaValor = regraTributariaDevolucao.PautaSaida;
                    itemVO.IcmsStPercentual = regraTributariaDevolucao.AliquotaIcmsStSaida;
                    itemVO.ReducaoIcmsStPercentual = regraTributariaDevolucao.AliquotaReducaoIcmsStSaida;
                    itemVO.BaseCalculoIcmsSt = tributacaoResult.ImpostoBaseCalculoIcmsSt;
                    itemVO.IcmsStValor = tributacaoResult.ImpostoIcmsStValor;
                    itemVO.BaseCalculoIpi = tributacaoResult.ImpostoBaseCalculoIpi;
                    itemVO.CstIpi = regraTributariaDevolucao.CstIpiSaida;
                    itemVO.IpiPercentual = regraTributariaDevolucao.AliquotaIpiSaida;
                    itemVO.IpiValor = tributacaoResult.ImpostoIpiValor;
                    itemVO.BaseCalculoPis = tributacaoResult.ImpostoBaseCalculoPis;
                    itemVO.CstPis = regraTributariaDevolucao.CstPisSaida;
                    itemVO.PisPercentual = regraTributariaDevolucao.AliquotaPisSaida;
                    itemVO.PisValor = tributacaoResult.ImpostoPisValor;
                    itemVO.BaseCalculoCofins = tributacaoResult.ImpostoBaseCalculoCofins;
                    itemVO.CstCofins = regraTributariaDevolucao.CstCofinsSaida;
                    itemVO.CofinsPercentual = regraTributariaDevolucao.AliquotaCofinsSaida;
                    itemVO.CofinsValor = tributacaoResult.ImpostoCofinsValor;
                }

                // The accounting account depends on the company and on the CFOP chosen in the
                // branch above, so it has to be read after that branch.
                itemVO.ContaContabil = TributacaoBusiness.GetContaContabil(em, args.Empresa, itemVO.Cfop);

                // The item is saved in the caller's transaction, so the total queries after the
                // loop can see it.
                itemVO.Persisted = true;
                em.Save(itemVO);
            }

            // A referenced-note row links the new note to the origin key, and the header's
            // ChaveReferenciada carries the same key. HasImpedimentoNotaFiscalDevolucao searches
            // on that field.
            var notaPropriaReferenciada = new NotaFiscalPropriaReferenciadaVO();
            notaPropriaReferenciada.NotaFiscalPropria = result;
            notaPropriaReferenciada.Chave = notaFiscalPropriaDevolucao.NotaFiscalPropria.Chave;

            em.Insert(notaPropriaReferenciada);

            result.ChaveReferenciada = notaFiscalPropriaDevolucao.NotaFiscalPropria.Chave;

            // The origin note on the devolução object is refilled with the fields listed in
            // NotaFiscalFornecedorBusiness.NotaFiscalFornecedorExpressionList.
            notaFiscalPropriaDevolucao.NotaFiscalPropria = EntityUtils.FillEntity<NotaFiscalPropriaVO>(notaFiscalPropriaDevolucao.NotaFiscalPropria, NotaFiscalFornecedorBusiness.NotaFiscalFornecedorExpressionList);
            
            // Each tax total is read back through em from the items saved in the loop, so this
            // block must follow the loop.
            result.BaseCalculoIcmsValor = NotaFiscalPropriaBusiness.GetTotalBaseIcms(result, em);
            result.IcmsValor = NotaFiscalPropriaBusiness.GetTotalIcms(result, em);
            result.BaseCalculoIcmsStValor = NotaFiscalPropriaBusiness.GetTotalBaseIcmsSt(result, em);
            result.IcmsStValor = NotaFiscalPropriaBusiness.GetTotalIcmsSt(result, em);
            result.BaseCalculoIpiValor = NotaFiscalPropriaBusiness.GetTotalBaseIpi(result, em);
            result.IpiValor = NotaFiscalPropriaBusiness.GetTotalIpi(result, em);
            result.BaseCalculoPisValor = NotaFiscalPropriaBusiness.GetTotalBasePis(result, em);
            result.PisValor = NotaFiscalPropriaBusiness.GetTotalPis(result, em);
            result.BaseCalculoCofinsValor = NotaFiscalPropriaBusiness.GetTotalBaseCofins(result, em);
            result.CofinsValor = NotaFiscalPropriaBusiness.GetTotalCofins(result, em);

            // GetTotalNotaValor receives only the header, so it comes after every other total has
            // been assigned to it.
            result.TotalProdutosValor = NotaFiscalPropriaBusiness.GetTotalProdutos(result, em);
            result.FreteValor = NotaFiscalPropriaBusiness.GetTotalFrete(result, em);
            result.SeguroValor = NotaFiscalPropriaBusiness.GetTotalSeguro(result, em);
            result.DescontoValor = NotaFiscalPropriaBusiness.GetTotalDesconto(result, em);
            result.OutrasDespesasValor = NotaFiscalPropriaBusiness.GetTotalOutrasDespesas(em, result);
            result.FcpValor = NotaFiscalPropriaBusiness.GetTotalFcp(em, result);
            result.FcpStValor = NotaFiscalPropriaBusiness.GetTotalFcpSt(em, result);
            result.TotalNotaValor = NotaFiscalPropriaBusiness.GetTotalNotaValor(result);
            // The new note is saved as Incompleta, a state that HasImpedimentoNotaFiscalDevolucao
            // treats as blocking until the note is finished.
            result.Estado = NotaFiscalPropriaEstado.Incompleta;
            result.Observacao = observacao;
            
            em.Save(result);

            // Only the stored-devolução path (no item list passed) closes the devolução. It sets
            // the state to Confirmado, the audit fields and the new note's primary key, and the
            // save writes just those four fields. Once Confirmado, GetNotaFiscalDevolucao no
            // longer finds the record, so OperacaoDevolucao would open a new one.
            if (notaFiscalPropriaDevolucaoItemList == null)
            {
                notaFiscalPropriaDevolucao.Estado = DevolucaoEstadoEnum.Confirmado;
                notaFiscalPropriaDevolucao.DataUltimaAlteracao = DateTime.Now;
                notaFiscalPropriaDevolucao.UsuarioUltimaAlteracao = usuario;
                notaFiscalPropriaDevolucao.NotaPropriaPrimaryKey = result.PrimaryKey;

                em.Save(notaFiscalPropriaDevolucao, () => notaFiscalPropriaDevolucao.Estado,
                                                    () => notaFiscalPropriaDevolucao.DataUltimaAlteracao,
                                                    () => notaFiscalPropriaDevolucao.UsuarioUltimaAlteracao,
                                                    () => notaFiscalPropriaDevolucao.NotaPropriaPrimaryKey);
            }

            // The header is saved only within the manager's transaction; the wrapper overloads
            // commit it.
            return result;
        }

        /// <summary>
        /// Field list for loading a CFOP with its id, description, classification flags and
        /// parameter id. The header CFOP is filled with it so that IsEntrada and IsForaUF are
        /// loaded for the item branch.
        /// </summary>
        public static ICollection<System.Linq.Expressions.Expression<Func<object>>> CfopExpressionList()
        {
            var cfopVO = new EfdCfopVO();

            return ExpressionList.New(() => cfopVO.Id,
                                      () => cfopVO.Descricao,
                                      () => cfopVO.IsEntrada,
                                      () => cfopVO.IsBonificacao,
                                      () => cfopVO.IsDevolucao,
                                      () => cfopVO.IsTransferencia,
                                      () => cfopVO.IsForaUF,
                                      () => cfopVO.IsCombustivel,
                                      () => cfopVO.IsServicoEnergiaEletrica,
                                      () => cfopVO.IsServicoComunicacao,
                                      () => cfopVO.IsTransporte,
                                      () => cfopVO.IsImobilizado,
                                      () => cfopVO.IsConsumo,
                                      () => cfopVO.IsComodato,
                                      () => cfopVO.IsExterior,
                                      () => cfopVO.IsCategoria,
                                      () => cfopVO.IsReferenciado,
                                      () => cfopVO.IsVendaEntregaFutura,
                                      () => cfopVO.IsVendaRetirada,
                                      () => cfopVO.IsSemPagamento,
                                      () => cfopVO.CfopParametros.Id);

        }

        /// <summary>
        /// Sum of the returned quantities of one devolução, identified by the origin note's
        /// empresa, modelo, série and número and by the devolução's Operacao id. Example: items
        /// returning 2 and 3.5 units give 5.5.
        /// </summary>
        public static decimal GetQuantidadeTotalDevolucao(NotaFiscalPropriaDevolucaoVO notaFiscalPropriaDevolucao)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var notaFiscalPropriaDevolucaoItem = new NotaFiscalPropriaDevolucaoItemVO();

                // The SUM is wrapped in IsNull with a decimal 0, so a devolução without items
                // yields 0 instead of a database null for ExecuteScalar<decimal>.
                var select = DBQuery.Select().Field(DBFunction.Function(Function.IsNull, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalPropriaDevolucaoItem.Quantidade)), DBConst.Decimal(decimal.Zero)))
                                   .From(notaFiscalPropriaDevolucaoItem)
                                    .WhereField(notaFiscalPropriaDevolucaoItem.TableAttribute.Name, () => notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropriaDevolucao.NotaFiscalPropria.Empresa.Id))
                                    .AndWhere(notaFiscalPropriaDevolucaoItem.TableAttribute.Name, () => notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropriaDevolucao.NotaFiscalPropria.Modelo.Id))
                                    .AndWhere(notaFiscalPropriaDevolucaoItem.TableAttribute.Name, () => notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Serie, Compare.Equal, DBConst.Int32(notaFiscalPropriaDevolucao.NotaFiscalPropria.Serie))
                                    .AndWhere(notaFiscalPropriaDevolucaoItem.TableAttribute.Name, () => notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropriaDevolucao.NotaFiscalPropria.Numero))
                                    .AndWhere(notaFiscalPropriaDevolucaoItem.TableAttribute.Name, () => notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaDevolucao.Operacao.Id, Compare.Equal, DBConst.Int32(notaFiscalPropriaDevolucao.Operacao.Id));

                // The query is rendered to SQL text with the manager's SQL builder and executed as
                // a scalar through the same manager.
                string sql = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Returned value of one devolução, computed in memory rather than in SQL. Items are
        /// matched by the same five keys as the quantity sum. A devolução without items gives 0.
        /// </summary>
        public static decimal GetValorTotalDevolucao(NotaFiscalPropriaDevolucaoVO notaFiscalPropriaDevolucao)
        {
            decimal result = decimal.Zero;
            var notaFiscalPropriaDevolucaoItemVO = new NotaFiscalPropriaDevolucaoItemVO();

            IList<NotaFiscalPropriaDevolucaoItemVO> notaFiscalPropriaDevolucaoItemList = EntityUtils.GetAll<NotaFiscalPropriaDevolucaoItemVO>(notaFiscalPropriaDevolucaoItemVO, ExpressionList.New(() => notaFiscalPropriaDevolucaoItemVO.Quantidade,
                                                                                                                                                                                () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.ValorTotalLiquido,
                                                                                                                                                                                () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaItem.Quantidade),
                                                                                                                                        DetachedCriteria.New(() => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Empresa.Id == notaFiscalPropriaDevolucao.NotaFiscalPropria.Empresa.Id,
                                                                                                                                                        () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Modelo.Id == notaFiscalPropriaDevolucao.NotaFiscalPropria.Modelo.Id,
                                                                                                                                                        () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Serie == notaFiscalPropriaDevolucao.NotaFiscalPropria.Serie,
                                                                                                                                                        () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Numero == notaFiscalPropriaDevolucao.NotaFiscalPropria.Numero,
                                                                                                                                                        () => notaFiscalPropriaDevolucaoItemVO.NotaFiscalPropriaDevolucao.Operacao.Id == notaFiscalPropriaDevolucao.Operacao.Id));

            foreach (NotaFiscalPropriaDevolucaoItemVO notaFiscalPropriaDevolucaoItem in notaFiscalPropriaDevolucaoItemList)
            {
                // Each item adds its original net total divided by its original quantity, times
                // the returned quantity. Example: an item sold as 10 units for 90.00, with 4
                // returned, adds 36.00.
                result += (notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.ValorTotalLiquido / notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem.Quantidade) * notaFiscalPropriaDevolucaoItem.Quantidade;
            }

            return result;
        }

        /// <summary>
        /// Opens its own entity manager for the remaining-quantity lookup below.
        /// </summary>
        public static decimal ItensRestantes(NotaFiscalPropriaItemVO notaFiscalPropriaItem, NotaFiscalPropriaDevolucaoVO notaFiscalPropriaDevolucao)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return ItensRestantes(em, notaFiscalPropriaItem, notaFiscalPropriaDevolucao);
            }
        }

        /// <summary>
        /// Reads QuantidadeNaoDevolvida from the not-returned view row matching the origin note's
        /// empresa, modelo, série and número, the item's packaging and the item id.
        /// </summary>
        public static decimal ItensRestantes(IEntityManager em, NotaFiscalPropriaItemVO notaFiscalPropriaItem, NotaFiscalPropriaDevolucaoVO notaFiscalPropriaDevolucao)
        {
            var notaFiscalPropriaItemNaoDevolvidoVW = new NotaFiscalPropriaItemNaoDevolvidoVW();

            NotaFiscalPropriaItemNaoDevolvidoVW notaFiscalPropriaItemNaoDevolvidoResult = em.GetEntityByCriteria<NotaFiscalPropriaItemNaoDevolvidoVW>(notaFiscalPropriaItemNaoDevolvidoVW, ExpressionList.New(() => notaFiscalPropriaItemNaoDevolvidoVW.QuantidadeNaoDevolvida),
                                                       DetachedCriteria.New(() => notaFiscalPropriaItemNaoDevolvidoVW.NotaFiscalPropria.Empresa.Id == notaFiscalPropriaDevolucao.NotaFiscalPropria.Empresa.Id,
                                                                            () => notaFiscalPropriaItemNaoDevolvidoVW.NotaFiscalPropria.Modelo.Id == notaFiscalPropriaDevolucao.NotaFiscalPropria.Modelo.Id,
                                                                            () => notaFiscalPropriaItemNaoDevolvidoVW.NotaFiscalPropria.Serie == notaFiscalPropriaDevolucao.NotaFiscalPropria.Serie,
                                                                            () => notaFiscalPropriaItemNaoDevolvidoVW.NotaFiscalPropria.Numero == notaFiscalPropriaDevolucao.NotaFiscalPropria.Numero,
                                                                            () => notaFiscalPropriaItemNaoDevolvidoVW.ProdutoEmbalagem.Id == notaFiscalPropriaItem.ProdutoEmbalagem.Id,
                                                                            () => notaFiscalPropriaItemNaoDevolvidoVW.Id == notaFiscalPropriaItem.Id));

            // A missing view row yields 0, so an item the view does not list reports nothing left
            // to return.
            return notaFiscalPropriaItemNaoDevolvidoResult != null ? notaFiscalPropriaItemNaoDevolvidoResult.QuantidadeNaoDevolvida : decimal.Zero;
        }

        /// <summary>
        /// Opens its own entity manager; OperacaoDevolucao uses this overload to decide whether a
        /// devolução can be opened.
        /// </summary>
        public static int CountProdutos(NotaFiscalPropriaVO notaFiscalPropria)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return CountProdutos(em, notaFiscalPropria);
            }
        }

        /// <summary>
        /// COUNT of the not-returned view rows for the note, filtered by empresa, modelo, série and
        /// número. The SQL is built the same way as in GetQuantidadeTotalDevolucao and executed as
        /// an int scalar.
        /// </summary>
        public static int CountProdutos(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropria)
        {
            var notaFiscalPropriaItemNaoDevolvidoVW = new NotaFiscalPropriaItemNaoDevolvidoVW();

            var select = DBQuery.Select().Field(DBAggregate.Aggregate(AggregateFunction.Count, DBField.Field(() => notaFiscalPropriaItemNaoDevolvidoVW.Id)))
                                .From(notaFiscalPropriaItemNaoDevolvidoVW)
                                .WhereField(notaFiscalPropriaItemNaoDevolvidoVW.TableAttribute.Name, () => notaFiscalPropriaItemNaoDevolvidoVW.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id))
                                .AndWhere(notaFiscalPropriaItemNaoDevolvidoVW.TableAttribute.Name, () => notaFiscalPropriaItemNaoDevolvidoVW.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                                .AndWhere(notaFiscalPropriaItemNaoDevolvidoVW.TableAttribute.Name, () => notaFiscalPropriaItemNaoDevolvidoVW.NotaFiscalPropria.Serie, Compare.Equal, DBConst.Int32(notaFiscalPropria.Serie))
                                .AndWhere(notaFiscalPropriaItemNaoDevolvidoVW.TableAttribute.Name, () => notaFiscalPropriaItemNaoDevolvidoVW.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero));

            string sql = select.ToSQLString(em.DatabaseSqlBuilder(), false);

            return DataUtils.ExecuteScalar<int>(em, sql);
        }
    }
}
