/*
 * Manages the life cycle of price promotions: creating a promotion in the Aguardando state,
 * starting it, which replaces each waiting item's sale price in its price table with the
 * promotional price, and cancelling or closing it, which restores the saved original price. Public
 * entry points without an IEntityManager open their own manager and transaction, call the overload
 * that takes one, and then commit or roll back. The em overloads do the work inside whatever
 * transaction the caller holds. Before items are started, duplicated or re-dated,
 * HasProdutoEmPromocao looks for the same product packaging in another overlapping waiting or open
 * promotion. Conflicts are collected into one message and thrown after the loop. Each saved state
 * change writes a promotion or item log entry, and each price change writes a
 * FormacaoPrecoHistoricoVO record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Servico.Promocao;
using PelnoDex.Domain.Enums.Promocao;
using PelnoDex.Business.Cadastros.Sistema;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Util;
using Veltatec.Data;
using Veltatec.Data.SqlBuilder;
using PelnoDex.Domain.Entities.Cadastro.Promocao;

namespace PelnoDex.Business.Cadastros.Produto
{
    /// <summary>
    /// Stateless helpers. Every method works only on its arguments and on the entity manager it is
    /// given or creates, so calls in different transactions share nothing through the class.
    /// </summary>
    public static class PromocaoBusiness
    {
        /// <summary>
        /// Log text templates filled with string.Format. The promotion templates take the promotion
        /// description as {0}, its Id as {1} and the user name from GetUsuarioNome as {2}.
        /// </summary>
        public const string LOG_PROMOCAO_CRIADA = "Promoção {0}[{1}] Criada por {2}";
        public const string LOG_PROMOCAO_ATIVADA = "Promoção {0}[{1}] Ativada por {2}";
        public const string LOG_PROMOCAO_CANCELAR = "Promoção {0}[{1}] Cancelada por {2}";
        public const string LOG_PROMOCAO_ENCERRAR = "Promoção {0}[{1}] Encerrada por {2}";
        /// <summary>
        /// Item templates take the product description as {0}, the product Id as {1}, the promotion
        /// description as {2}, the promotion Id as {3} and the user name as {4}. For example, "Item
        /// Arroz[7] da Promoção Verão[3] Inserido por Ana".
        /// </summary>
        public const string LOG_ITEM_INCLUIR = "Item {0}[{1}] da Promoção {2}[{3}] Inserido por {4}";
        public const string LOG_ITEM_EXCLUIR = "Item {0}[{1}] da Promoção {2}[{3}] Excluido por {4}";
        public const string LOG_ITEM_ATIVAR = "Item {0}[{1}] da Promoção {2}[{3}] Ativado por {4}";
        public const string LOG_ITEM_CANCELAR = "Item {0}[{1}] da Promoção {2}[{3}] Cancelado por {4}";
        public const string LOG_ITEM_ENCERRAR = "Item {0}[{1}] da Promoção {2}[{3}] Encerrado por {4}";
        public const string LOG_ITEM_INCLUIR_POR_EDICAO = "Item {0}[{1}] da Promoção {2}[{3}] Inserido devido edição por {4}";
        public const string LOG_ITEM_EXCLUIR_POR_EDICAO = "Item {0}[{1}] da Promoção {2}[{3}] Excluido devido edição por {4}";

        /// <summary>
        /// Creates a promotion in its own transaction. It opens an entity manager with default
        /// connection info, runs the em overload, and commits only if nothing threw.
        /// </summary>
        public static PromocaoVO CriarPromocao(PromocaoBusinessArgs promocaoArgs)
        {
            PromocaoVO promocao;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), (DbConnectionInfo)null))
            {
                try
                {
                    // The operation, the promotion and the creation log are saved together, so a
                    // failure in any of them leaves none in the database after the rollback below.
                    em.BeginTransaction();

                    promocao = CriarPromocao(em, promocaoArgs);

                    em.CommitTransaction();
                }
                catch
                {
                    // Rolls back and rethrows the original exception unchanged, so callers see the
                    // real cause and no partial promotion remains.
                    em.RollbackTransaction();
                    throw;
                }
            }

            return promocao;
        }

        /// <summary>
        /// Builds a new PromocaoVO from the arguments and saves it in the Aguardando state,
        /// together with its generating operation and a creation log. It does not commit; the
        /// caller's transaction decides that. DuplicarPromocao also uses this method, setting
        /// IsDuplicar.
        /// </summary>
        public static PromocaoVO CriarPromocao(IEntityManager em, PromocaoBusinessArgs promocaoArgs)
        {
            PromocaoVO promocao = new PromocaoVO();
            promocao.TabelaPreco = promocaoArgs.TabelaPreco;
            promocao.DataEncerramento = promocaoArgs.PromocaoDataEncerramento;
            promocao.DataAgendamento = promocaoArgs.PromocaoDataAgendamento;
            promocao.Descricao = promocaoArgs.PromocaoDescricao;

            // Each promotion gets its own operation for the company and user in the arguments. Its
            // description is prefixed so the operation can be recognised as a promotion creation.
            promocao.Operacao = OperacaoBusiness.GerarOperacao(promocaoArgs.OperacaoEmpresa, promocaoArgs.OperacaoUsuario, true);
            promocao.Operacao.Descricao = "Criação Promoção: " + promocaoArgs.PromocaoDescricao;

            // DataInicio is set to the creation moment here. IniciarPromocao later overwrites it
            // with the moment the promotion is actually started.
            promocao.DataInicio = DateTime.Now;
            promocao.UsuarioInicio = promocaoArgs.PromocaoUsuarioInicio;

            // New promotions always begin as Aguardando. Only IniciarPromocao moves them to
            // Valida, and only DesativarPromocao moves them to Cancelada or Encerrada.
            promocao.Estado = PromocaoEstadoEnum.Aguardando;

            promocao.Observacoes = promocaoArgs.Observacoes;

            // The operation is saved before the promotion because the promotion refers to it.
            em.Save(promocao.Operacao);
            em.Save(promocao);          

            // A duplicated promotion gets " - duplicar." appended to the log template, so its
            // creation log can be told apart from a normal creation.
            string log = LOG_PROMOCAO_CRIADA;
            if (promocaoArgs.IsDuplicar)
            {
                log += " - duplicar.";
            }

            // The initial state is null because the promotion had no earlier state. The promotion
            // Id is read after the save so the log text shows the new key.
            PromocaoLog(em, promocao, promocaoArgs.PromocaoUsuarioInicio, null, promocao.Estado, string.Format(log, promocao.Descricao, promocao.Id, GetUsuarioNome(promocaoArgs.PromocaoUsuarioInicio)));

            return promocao;
        }

        /// <summary>
        /// retorna o item da promoção, se encontrado, quando for o mesmo produto embalagem no mesma tabela de preço, do mesmo intervalo de tempo
        /// inclui-se todos os intervalos de tempos, inclui-se todos os produtos de embalagens na mesma tabela de preço do mesmo intervalo de tempo e 
        /// que estejam o seu estado aguardando ou ativo.
        /// caso nenhum dos casos acima sejam encontradas, é retornado null.
        /// </summary>
        public static PromocaoItemVO HasProdutoEmPromocao(ProdutoEmbalagemVO produtoEmbalagem, PromocaoVO promocao, bool isDuplaValidacaoItemsValidos = false)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), (DbConnectionInfo)null))
            {
                return HasProdutoEmPromocao(em, produtoEmbalagem, promocao, isDuplaValidacaoItemsValidos);
            }
        }

        /// <summary>
        /// retorna o item da promoção, se encontrado, quando for o mesmo produto embalagem no mesma tabela de preço, do mesmo intervalo de tempo
        /// inclui-se todos os intervalos de tempos, inclui-se todos os produtos de embalagens na mesma tabela de preço do mesmo intervalo de tempo e 
        /// que estejam o seu estado aguardando ou ativo.
        /// caso nenhum dos casos acima sejam encontradas, é retornado null.
        /// </summary>
        public static PromocaoItemVO HasProdutoEmPromocao(IEntityManager em, ProdutoEmbalagemVO produtoEmbalagem, PromocaoVO promocao, bool isDuplaValidacaoItemsValidos = false)
        {
            // promocaoItemVO is a query template: the lambdas name PromocaoItemVO columns and
            // compare them with values taken from the given promocao and produtoEmbalagem. The
            // method returns one matching item with its promotion and product names loaded, or
            // null when nothing matches.
            PromocaoItemVO promocaoItemVO = new PromocaoItemVO();
            DetachedCriteria criteria;

            // Three alternative date tests detect an overlap between an existing promotion E and
            // the target P. E starts inside P, or E ends strictly inside P, or E starts before P
            // and ends after P's start. With P from day 10 to day 20, E from 5 to 25 matches the
            // third test. E from 20 to 30 matches none, because 20 < 20 is false. E from 0 to 10
            // also matches none, because 10 > 10 is false. So promotions that only touch at an end
            // point do not conflict.
            Conjunction conjuncao = (Conjunction)Restrictions.Conjunction()
                .Add(
                    (Restrictions.Disjunction()
                    .Add
                    (
                    new Conjunction()
                    .Add(() => promocaoItemVO.Promocao.DataAgendamento >= promocao.DataAgendamento)
                    .Add(() => promocaoItemVO.Promocao.DataAgendamento < promocao.DataEncerramento)
                    )
                    .Add(
                    new Conjunction()
                    .Add(() => promocaoItemVO.Promocao.DataEncerramento > promocao.DataAgendamento)
                    .Add(() => promocaoItemVO.Promocao.DataEncerramento < promocao.DataEncerramento)
                    )
                    .Add(
                    new Conjunction()
                    .Add(() => promocaoItemVO.Promocao.DataAgendamento < promocao.DataAgendamento)
                    .Add(() => promocaoItemVO.Promocao.DataEncerramento > promocao.DataAgendamento)
                    ))
                )
                .Add
                (
                    Restrictions.Disjunction()
                    .Add(() => promocaoItemVO.Estado == PromocaoItemEstadoEnum.Aguardando)
                    .Add(() => promocaoItemVO.Estado == PromocaoItemEstadoEnum.Aberto)
                )
                .Add(() => promocaoItemVO.Promocao.Id != promocao.Id)
                .Add(() => promocaoItemVO.ProdutoEmbalagem.Id == produtoEmbalagem.Id)
                .Add(() => promocaoItemVO.Promocao.TabelaPreco.Id == promocao.TabelaPreco.Id)
                .Add(() => promocaoItemVO.Promocao.Operacao.Empresa.Id == promocao.Operacao.Empresa.Id);

            // In the normal check, a conflict needs an overlapping period, a waiting or open item,
            // a different promotion, and the same packaging, price table and company.
            if (!isDuplaValidacaoItemsValidos)
            {
                criteria = new DetachedCriteria
                {
                    Conjunction = conjuncao
                };
            }
            else
            {
                // The double check also matches any open item of the same packaging, price table
                // and company in another promotion, whatever its dates. An item that is currently
                // in effect therefore always blocks activation, even when its period does not
                // overlap.
                criteria = new DetachedCriteria
                {
                    Disjunction = (Disjunction)Restrictions.Disjunction()
                    .Add(conjuncao)
                    .Add(
                    Restrictions.Conjunction()
                    .Add(() => promocaoItemVO.Estado == PromocaoItemEstadoEnum.Aberto)
                    .Add(() => promocaoItemVO.Promocao.Id != promocao.Id)
                    .Add(() => promocaoItemVO.ProdutoEmbalagem.Id == produtoEmbalagem.Id)
                    .Add(() => promocaoItemVO.Promocao.TabelaPreco.Id == promocao.TabelaPreco.Id)
                    .Add(() => promocaoItemVO.Promocao.Operacao.Empresa.Id == promocao.Operacao.Empresa.Id)
                    )
                };
            }

            // The criteria are bound to the caller's entity manager, so the lookup runs on the
            // same connection and transaction as the surrounding work.
            criteria.SetEntityManager(em);

            // Only the fields used to build conflict messages are loaded: item Id, promotion Id
            // and description, product Id and description.
            var result = EntityUtils.GetEntityByCriteria<PromocaoItemVO>(em, promocaoItemVO, ExpressionList.New(
                () => promocaoItemVO.Id,
                () => promocaoItemVO.Promocao.Id,
                () => promocaoItemVO.Promocao.Descricao,
                () => promocaoItemVO.ProdutoEmbalagem.Produto.Id,
                () => promocaoItemVO.ProdutoEmbalagem.Produto.Descricao
                ), criteria);
            return result;
        }

        /// <summary>
        /// Applies promotional prices for every waiting item of the promotion. Each item becomes
        /// Aberto, its current sale price is kept in ValorOriginal, and the price table's
        /// PrecoVenda becomes ValorPromocao. It is called from IniciarPromocao after the promotion
        /// itself has been saved as Valida.
        /// </summary>
        public static void AtivarPromocao(IEntityManager em, PromocaoVO promocao, UsuarioVO usuario, PromocaoLogVO promocaoLog)
        {
            // Promotions may be started only while the automatic closing service record exists and
            // is marked active. Without it the method throws before any price is touched.
            EncerrarPromocaoServicoAutomaticoVO serviceEncerrarPromocao = new EncerrarPromocaoServicoAutomaticoVO();
            EncerrarPromocaoServicoAutomaticoVO encerrarPromocaoServicoAutomatico = EntityUtils.GetAll(serviceEncerrarPromocao, ExpressionList.New(
                () => serviceEncerrarPromocao.IsAtivo), 1).FirstOrDefault();

            if (encerrarPromocaoServicoAutomatico == null || !encerrarPromocaoServicoAutomatico.IsAtivo)
            {
                throw new Exception("Não é possível iniciar uma promoção se o 'Serviço de Encerramento de Promoção Automática' não estiver ativo.");
            }

            PromocaoItemVO promocaoItemVO = new PromocaoItemVO();

            // Only items still in Aguardando are activated. Items already open, cancelled or
            // closed are left alone.
            IList<IManagedEntity> promocaoItems =
                em.GetAll(promocaoItemVO,
                ExpressionList.New(
                () => promocaoItemVO.Id,
                () => promocaoItemVO.Estado,
                () => promocaoItemVO.Promocao.TabelaPreco,
                () => promocaoItemVO.ProdutoEmbalagem.Produto.Descricao,
                () => promocaoItemVO.ProdutoEmbalagem.Id,
                () => promocaoItemVO.Promocao.Descricao,
                () => promocaoItemVO.ValorOriginal,
                () => promocaoItemVO.ValorPromocao),
                DetachedCriteria.New(
                () => promocaoItemVO.Promocao.Id == promocao.Id,
                () => promocaoItemVO.Estado == PromocaoItemEstadoEnum.Aguardando
                ));

            string erros = string.Empty;
            foreach (PromocaoItemVO promocaoItem in promocaoItems)
            {
                // The state before the change is captured so the item log can record the
                // transition from Aguardando to Aberto.
                PromocaoItemEstadoEnum oldPromocaoItemEstado = promocaoItem.Estado;

                // Uses the double check, so an item conflicts either with an overlapping waiting
                // or open promotion or with any open one. The conflict is compared against the
                // promotion's DataAgendamento, which IniciarPromocao has already reset to the
                // start moment.
                PromocaoItemVO promocaoItemActive = HasProdutoEmPromocao(em, promocaoItem.ProdutoEmbalagem, promocao, true);
                if (promocaoItemActive != null)
                {
                    // A conflicting item is reported and skipped, and the loop keeps going so
                    // every conflict is listed in one message.
                    erros = erros + string.Format("\n - {0}[{1}] na Promoção '{2}'[{3}].", promocaoItemActive.ProdutoEmbalagem.Produto.Descricao,
                        promocaoItemActive.ProdutoEmbalagem.Produto.Id, promocaoItemActive.Promocao.Descricao, promocaoItemActive.Promocao.Id);
                    continue;
                }

                FormacaoPrecoVO formacaoPrecoVO = new FormacaoPrecoVO();

                // Looks up the price formation row for this item's packaging in the promotion's
                // price table, loading the price columns that will be copied into the history
                // record.
                FormacaoPrecoVO formacaoPreco = EntityUtils.GetEntityByCriteria<FormacaoPrecoVO>(em, formacaoPrecoVO, ExpressionList.New(
                     () => formacaoPrecoVO.PrecoAtacado,
                     () => formacaoPrecoVO.PrecoCompra,
                     () => formacaoPrecoVO.PrecoCusto,
                     () => formacaoPrecoVO.PrecoEquilibrio,
                     () => formacaoPrecoVO.PrecoEquilibrioFiscal,
                     () => formacaoPrecoVO.PrecoVenda,
                     () => formacaoPrecoVO.TabelaPreco.Id
                     ), DetachedCriteria.New
                     (() => formacaoPrecoVO.TabelaPreco.Id == promocaoItem.Promocao.TabelaPreco.Id,
                         () => formacaoPrecoVO.ProdutoEmbalagem.Id == promocaoItem.ProdutoEmbalagem.Id));
                // When the packaging has no price formation in that table, the item is left in
                // Aguardando and produces no error.
                if (formacaoPreco != null)
                {
                    // ValorOriginal must be read from PrecoVenda before PrecoVenda is replaced
                    // below, otherwise the original price would be lost. For example, with
                    // PrecoVenda 10.00 and ValorPromocao 8.50, the item stores 10.00, the table
                    // gets 8.50, and DesativarItem later restores 10.00.
                    promocaoItem.ValorOriginal = formacaoPreco.PrecoVenda;
                    promocaoItem.Estado = PromocaoItemEstadoEnum.Aberto;
                    promocaoItem.DataAberto = DateTime.Now;
                    promocaoItem.UsuarioAberto = usuario;

                    promocaoItem.MakeLoaded();

                    // The price table's sale price now carries the promotional value.
                    formacaoPreco.PrecoVenda = promocaoItem.ValorPromocao.ToDecimal();
                    formacaoPreco.MakeLoaded();

                    // Only the activation fields are passed to Save. The other loaded item fields
                    // are not listed.
                    em.Save(promocaoItem, () => promocaoItem.ValorOriginal, () => promocaoItem.Estado, () => promocaoItem.DataAberto, () => promocaoItem.UsuarioAberto);

                    // The item log is tied to the promotion's activation log entry, so item
                    // transitions can be grouped under the start of the promotion.
                    PromocaoItemLog(em, promocaoItem, usuario, oldPromocaoItemEstado, promocaoItem.Estado, promocaoItem.ValorPromocao,
                        string.Format(LOG_ITEM_ATIVAR, promocaoItem.ProdutoEmbalagem.Produto.Descricao, promocaoItem.ProdutoEmbalagem.Produto.Id, promocaoItem.Promocao.Descricao, promocaoItem.Promocao.Id, GetUsuarioNome(usuario)), promocaoLog);

                    // Audit fields record who changed the sale price and when, next to the new
                    // PrecoVenda.
                    formacaoPreco.UsuarioUltimaAlteracao = usuario;
                    formacaoPreco.DataAlteracao = DateTime.Now;
                    formacaoPreco.DataUltimaAlteracao = DateTime.Now;
                    em.Save(formacaoPreco, () => formacaoPreco.PrecoVenda, () => formacaoPreco.DataAlteracao, () => formacaoPreco.DataUltimaAlteracao, () => formacaoPreco.UsuarioUltimaAlteracao);

                    // The history row copies the price formation's current values through
                    // ExtendParent and references the promotion. It is written after the price
                    // change, so it holds the promotional price.
                    FormacaoPrecoHistoricoVO hist = new FormacaoPrecoHistoricoVO();
                    hist.ExtendParent(formacaoPreco);
                    hist.DataHora = DateTime.Now;
                    hist.Usuario = usuario;
                    hist.UsuarioUltimaAlteracao = usuario;
                    hist.Promocao = promocao;
                    // False marks this history row as the start of the promotional price, as
                    // opposed to the restore written by DesativarItem.
                    hist.IsPromocaoEncerrada = false;
                    em.Save(hist);
                }
            }

            // Conflicts are thrown only after all other items were processed. Under the
            // transaction opened by the IniciarPromocao wrapper, the exception rolls back those
            // items' price changes and the promotion's own state change as well.
            if (erros != string.Empty)
            {
                throw new Exception("Não foi possível ativar promoção por conflito de produto(s):" + erros);
            }
        }

        /// <summary>
        /// Cancels or closes a promotion in its own transaction, using the em overload.
        /// </summary>
        public static void DesativarPromocao(PromocaoVO promocao, PromocaoEstadoEnum estado, UsuarioVO usuario)
        {

            // If any item fails, the rollback leaves both the promotion state and the item prices
            // as they were.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), (DbConnectionInfo)null))
            {
                try
                {
                    em.BeginTransaction();

                    DesativarPromocao(em, promocao, estado, usuario);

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
        /// Desativa Promoção.
        /// </summary>
        public static void DesativarPromocao(IEntityManager em, PromocaoVO promocao, PromocaoEstadoEnum estado, UsuarioVO usuario)
        {
            string erros = "";

            // The old state is recorded for the promotion log before it is overwritten.
            PromocaoEstadoEnum oldPromocaoEstado = promocao.Estado;

            PromocaoItemVO promocaoItemVO = new PromocaoItemVO();

            // Loads the promotion's items that are neither cancelled nor closed, with the price
            // fields DesativarItem needs to restore the sale price.
            IList<IManagedEntity> promocaoItems =
                em.GetAll(promocaoItemVO,
                ExpressionList.New(
                () => promocaoItemVO.Id,
                () => promocaoItemVO.Estado,
                () => promocaoItemVO.Promocao.Id,
                () => promocaoItemVO.Promocao.TabelaPreco,
                () => promocaoItemVO.ProdutoEmbalagem.Produto.Descricao,
                () => promocaoItemVO.ProdutoEmbalagem.Id,
                () => promocaoItemVO.Promocao.Descricao,
                () => promocaoItemVO.ValorOriginal,
                () => promocaoItemVO.ValorPromocao),
                DetachedCriteria.New(
                    () => promocaoItemVO.Promocao.Id == promocao.Id,
                    () => promocaoItemVO.Estado != PromocaoItemEstadoEnum.Cancelado,
                    () => promocaoItemVO.Estado != PromocaoItemEstadoEnum.Encerrado,
                    () => promocaoItemVO.Estado != PromocaoItemEstadoEnum.Encerrado));

            promocao.MakeLoaded();

            // The new state is set in memory for every estado. It is saved only in the Cancelada
            // and Encerrada cases below.
            promocao.Estado = estado;

            // The log entry created in the switch becomes the parent of each item log. For any
            // other estado it stays null and nothing is saved for the promotion.
            PromocaoLogVO promocaoLog = null;

            // Each branch stamps its own date and user fields and writes a matching log text
            // before the items are processed.
            switch (estado)
            {
                case PromocaoEstadoEnum.Cancelada:
                    promocao.DataCancelada = DateTime.Now;
                    promocao.UsuarioCancelada = usuario;

                    em.Save(promocao, () => promocao.Estado, () => promocao.DataCancelada, () => promocao.UsuarioCancelada);
                    promocaoLog = PromocaoLog(em, promocao, usuario, oldPromocaoEstado, promocao.Estado, string.Format(LOG_PROMOCAO_CANCELAR, promocao.Descricao, promocao.Id, GetUsuarioNome(usuario)));
                    break;
                case PromocaoEstadoEnum.Encerrada:
                    promocao.DataEncerrada = DateTime.Now;
                    promocao.UsuarioEncerrada = usuario;

                    em.Save(promocao, () => promocao.Estado, () => promocao.DataEncerrada, () => promocao.UsuarioEncerrada);
                    promocaoLog = PromocaoLog(em, promocao, usuario, oldPromocaoEstado, promocao.Estado, string.Format(LOG_PROMOCAO_ENCERRAR, promocao.Descricao, promocao.Id, GetUsuarioNome(usuario)));
                    break;
            }

            foreach (PromocaoItemVO promocaoItem in promocaoItems)
            {
                PromocaoItemEstadoEnum oldPromocaoItemEstado = promocaoItem.Estado;
                // Only open items have a promotional price in the table, so only they need the
                // original price put back. Waiting items never changed PrecoVenda.
                if (promocaoItem.Estado == PromocaoItemEstadoEnum.Aberto)
                {
                    erros += DesativarItem(em, promocaoItem, usuario);
                }
                promocaoItem.MakeLoaded();

                // Items follow the promotion: Cancelada maps to item Cancelado and Encerrada to
                // item Encerrado. For other estados neither branch runs, although open items have
                // already had their price restored.
                if (estado == PromocaoEstadoEnum.Cancelada)
                {
                    promocaoItem.Estado = PromocaoItemEstadoEnum.Cancelado;
                    promocaoItem.DataCancelado = DateTime.Now;
                    promocaoItem.UsuarioCancelado = usuario;

                    em.Save(promocaoItem, () => promocaoItem.Estado, () => promocaoItem.DataCancelado, () => promocaoItem.UsuarioCancelado);
                    PromocaoItemLog(em, promocaoItem, usuario, oldPromocaoItemEstado, promocaoItem.Estado, promocaoItem.ValorPromocao,
                        string.Format(LOG_ITEM_CANCELAR, promocaoItem.ProdutoEmbalagem.Produto.Descricao, promocaoItem.ProdutoEmbalagem.Produto.Id,
                            promocaoItem.Promocao.Descricao, promocaoItem.Promocao.Id, GetUsuarioNome(usuario)), promocaoLog);

                }
                else if (estado == PromocaoEstadoEnum.Encerrada)
                {
                    // Same as the cancel branch, but it stamps the closing date and user and
                    // writes the closing log text.
                    promocaoItem.Estado = PromocaoItemEstadoEnum.Encerrado;
                    promocaoItem.DataEncerrado = DateTime.Now;
                    promocaoItem.UsuarioEncerrado = usuario;

                    em.Save(promocaoItem, () => promocaoItem.Estado, () => promocaoItem.DataEncerrado, () => promocaoItem.UsuarioEncerrado);
                    PromocaoItemLog(em, promocaoItem, usuario, oldPromocaoItemEstado, promocaoItem.Estado, promocaoItem.ValorPromocao,
                        string.Format(LOG_ITEM_ENCERRAR, promocaoItem.ProdutoEmbalagem.Produto.Descricao, promocaoItem.ProdutoEmbalagem.Produto.Id,
                            promocaoItem.Promocao.Descricao, promocaoItem.Promocao.Id, GetUsuarioNome(usuario)), promocaoLog);
                }
            }
        }

        /// <summary>
        /// desativa o item da promoção, retorna null se não ocorrer inconsistencia, caso ocorrer retorna a mensagem 
        /// de inconsistencia.
        /// </summary>
        public static string DesativarItem(IEntityManager em, PromocaoItemVO promocaoItem, UsuarioVO usuario)
        {
            // Finds the price formation for the item's packaging in its promotion's price table,
            // the same row AtivarPromocao changed.
            FormacaoPrecoVO formacaoPrecoVO = new FormacaoPrecoVO();
            FormacaoPrecoVO formacaoPreco = EntityUtils.GetEntityByCriteria<FormacaoPrecoVO>(em, formacaoPrecoVO, ExpressionList.New(
                 () => formacaoPrecoVO.PrecoAtacado,
                 () => formacaoPrecoVO.PrecoCompra,
                 () => formacaoPrecoVO.PrecoCusto,
                 () => formacaoPrecoVO.PrecoEquilibrio,
                 () => formacaoPrecoVO.PrecoEquilibrioFiscal,
                 () => formacaoPrecoVO.PrecoVenda,
                 () => formacaoPrecoVO.TabelaPreco.Id
                 ), DetachedCriteria.New(
                    () => formacaoPrecoVO.TabelaPreco.Id == promocaoItem.Promocao.TabelaPreco.Id,
                    () => formacaoPrecoVO.ProdutoEmbalagem.Id == promocaoItem.ProdutoEmbalagem.Id));

            // When the row exists, the sale price goes back to ValorOriginal, the audit fields are
            // updated and a history row is written. The method then returns null to mean no
            // inconsistency.
            if (formacaoPreco != null)
            {
                // ValorOriginal was filled from PrecoVenda when the item was activated. For
                // example, an item stored as 10.00 turns a promotional price of 8.50 back into
                // 10.00.
                formacaoPreco.PrecoVenda = promocaoItem.ValorOriginal.ToDecimal();
                formacaoPreco.MakeLoaded();
                formacaoPreco.DataAlteracao = DateTime.Now;
                formacaoPreco.DataUltimaAlteracao = DateTime.Now;
                formacaoPreco.UsuarioUltimaAlteracao = usuario;
                em.Save(formacaoPreco, () => formacaoPreco.PrecoVenda, () => formacaoPreco.DataAlteracao, () => formacaoPreco.DataUltimaAlteracao, () => formacaoPreco.UsuarioUltimaAlteracao);

                FormacaoPrecoHistoricoVO hist = new FormacaoPrecoHistoricoVO();
                hist.ExtendParent(formacaoPreco);
                hist.DataHora = DateTime.Now;
                hist.Usuario = usuario;
                hist.UsuarioUltimaAlteracao = usuario;
                hist.Promocao = promocaoItem.Promocao;
                // True marks this history row as the end of the promotional price.
                hist.IsPromocaoEncerrada = true;
                em.Save(hist);
                return null;
            }
            // Without a price formation nothing is changed, and a message naming the product and
            // packaging Id is returned instead.
            return string.Format("Item {0} / cod. Embalagem: {1} - Não possui formação de preço", promocaoItem.ProdutoEmbalagem.Produto.Descricao,
                promocaoItem.ProdutoEmbalagem.Id);
        }

        /// <summary>
        /// Returns the item of this packaging inside this promotion in any state, with its state,
        /// values and names loaded, or null when the packaging is not part of the promotion.
        /// </summary>
        public static PromocaoItemVO HasProdutoNessaPromocao(IEntityManager em, ProdutoEmbalagemVO produtoEmbalagem, PromocaoVO promocao)
        {
            PromocaoItemVO promocaoItemVO = new PromocaoItemVO();

            PromocaoItemVO result = EntityUtils.GetEntityByCriteria<PromocaoItemVO>(em, promocaoItemVO, ExpressionList.New(
                    () => promocaoItemVO.Estado,
                    () => promocaoItemVO.ProdutoEmbalagem.Produto.Descricao,
                    () => promocaoItemVO.Id,
                    () => promocaoItemVO.Promocao.Descricao,
                    () => promocaoItemVO.Promocao.Id,
                    () => promocaoItemVO.Promocao.TabelaPreco.Id,
                    () => promocaoItemVO.ProdutoEmbalagem.Id,
                    () => promocaoItemVO.ValorOriginal,
                    () => promocaoItemVO.ValorPromocao),

                    DetachedCriteria.New(() => promocaoItemVO.ProdutoEmbalagem.Id == produtoEmbalagem.Id,
                    () => promocaoItemVO.Promocao.Id == promocao.Id
                ));

            return result;


        }

        /// <summary>
        /// Counts the promotion's items still in Aguardando, using an SQL COUNT over the item
        /// table.
        /// </summary>
        public static int GetProdutosCount(PromocaoVO promocao)
        {
            // This creates a separate entity manager instead of using any caller's em, including
            // when called from IniciarPromocao.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), (DbConnectionInfo)null))
            {
                PromocaoItemVO promocaoItem = new PromocaoItemVO();

                // The filter compares the promotion Id and the Aguardando state as Int32 constants
                // in the generated SQL.
                DBSelectQuery query = DBQuery.Select()
                    .Field(DBAggregate.Aggregate(AggregateFunction.Count, DBField.Field(() => promocaoItem.Id)))
                    .From(promocaoItem)
                    .WhereField(promocaoItem.TableAttribute.Name, () => promocaoItem.Promocao.Id, Compare.Equal, DBConst.Int32(promocao.Id))
                    .AndWhere(promocaoItem.TableAttribute.Name, () => promocaoItem.Estado, Compare.Equal, DBConst.Int32(PromocaoItemEstadoEnum.Aguardando));

                string sql = query.ToSQLString((em).DatabaseSqlBuilder(), false);

                // The count is returned as an int. Zero means there is nothing to activate.
                return DataUtils.ExecuteScalar<int>(em, sql);
            }
        }

        /// <summary>
        /// Returns the valid link between this payment form and the promotion, with only its Id
        /// loaded, or null when there is none.
        /// </summary>
        public static PromocaoFormaPagamentoVO HasFormaPagamentoNessaPromocao(IEntityManager em, FinanceiroFormaPagamentoVO formaPagamento,
            PromocaoVO promocao)
        {
            PromocaoFormaPagamentoVO promocaoFormaPagamentoVO = new PromocaoFormaPagamentoVO();

            // Max(1) keeps at most one row, and FirstOrDefault turns an empty result into null.
            var result = QueryCommand.Of(em, promocaoFormaPagamentoVO)
                .Select(() => promocaoFormaPagamentoVO.Id)
                .Where
                (() => promocaoFormaPagamentoVO.FormaPagamento.Id == formaPagamento.Id, () => promocaoFormaPagamentoVO.Promocao.Id == promocao.Id,
                    () => promocaoFormaPagamentoVO.Estado == PromocaoFormaPagamentoEstadoEnum.Valido)
                .Max(1).ToList<PromocaoFormaPagamentoVO>().FirstOrDefault();

            return result;
        }

        /// <summary>
        /// Saves one promotion log row and returns it, so callers can attach item log rows to it
        /// through PromocaoItemLog.
        /// </summary>
        public static PromocaoLogVO PromocaoLog(IEntityManager em, PromocaoVO promocao, UsuarioVO usuario, PromocaoEstadoEnum? estadoInicial, PromocaoEstadoEnum estadoFinal, string observacao)
        {
            PromocaoLogVO promocaoLog = new PromocaoLogVO();
            promocaoLog.Promocao = promocao;
            promocaoLog.Data = DateTime.Now;
            promocaoLog.Usuario = usuario;
            // The initial state is nullable. CriarPromocao passes null because a new promotion has
            // no previous state.
            promocaoLog.EstadoInicial = estadoInicial;
            promocaoLog.EstadoFinal = estadoFinal;
            promocaoLog.Observacao = observacao;

            em.Save(promocaoLog);

            return promocaoLog;
        }

        /// <summary>
        /// Saves one item log row. promocaoLog is optional and stays null when the change is not
        /// part of a promotion-level transition, as with items copied by DuplicarPromocao.
        /// </summary>
        public static void PromocaoItemLog(IEntityManager em, PromocaoItemVO promocaoItem, UsuarioVO usuario, PromocaoItemEstadoEnum? estadoInicial, PromocaoItemEstadoEnum estadoFinal, decimal? valorPromocao, string observacao, PromocaoLogVO promocaoLog = null)
        {
            PromocaoItemLogVO promocaoItemLog = new PromocaoItemLogVO();
            promocaoItemLog.PromocaoItem = promocaoItem;
            promocaoItemLog.PromocaoLog = promocaoLog;
            promocaoItemLog.Data = DateTime.Now;
            promocaoItemLog.Usuario = usuario;
            promocaoItemLog.EstadoInicial = estadoInicial;
            promocaoItemLog.EstadoFinal = estadoFinal;
            promocaoItemLog.ValorPromocao = valorPromocao;
            promocaoItemLog.Observacao = observacao;

            em.Save(promocaoItemLog);
        }

        /// <summary>
        /// Loads only the user's Nome for the log templates. It expects usuario to identify an
        /// existing user.
        /// </summary>
        public static string GetUsuarioNome(UsuarioVO usuario)
        {
            UsuarioVO usuarioVO = new UsuarioVO();
            return EntityUtils.FillEntity<UsuarioVO>(usuario, ExpressionList.New(
                () => usuarioVO.Nome)).Nome;
        }

        /// <summary>
        /// Starts a stored promotion in its own transaction, so the state change, the log and all
        /// price changes commit together or not at all.
        /// </summary>
        public static PromocaoVO IniciarPromocao(string hiddenPromocaoPrimaryKey, string observacoes, UsuarioVO usuarioLogado)
        {
            PromocaoVO promocao;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), (DbConnectionInfo)null))
            {
                try
                {
                    em.BeginTransaction();

                    promocao = IniciarPromocao(em, hiddenPromocaoPrimaryKey, observacoes, usuarioLogado);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return promocao;
        }

        /// <summary>
        /// Starts a promotion identified by an encrypted key. It sets the promotion to Valida,
        /// writes the activation log, then has AtivarPromocao apply the promotional prices.
        /// </summary>
        public static PromocaoVO IniciarPromocao(IEntityManager em, string hiddenPromocaoPrimaryKey, string observacoes, UsuarioVO usuarioLogado)
        {
            // An empty key means the promotion was never saved, so there is nothing to start.
            if (StringUtils.IsEmpty(hiddenPromocaoPrimaryKey))
            {
                throw new Exception("Promoção não Cadastrada.");
            }

            PromocaoVO promocaoVO = new PromocaoVO();

            PromocaoVO promocao = new PromocaoVO();
            // The key arrives encrypted and is decrypted before it is used as the primary key.
            promocao.SetPrimaryKey((EncryptUtils.Decrypt(hiddenPromocaoPrimaryKey)));

            // Loads exactly the fields that HasProdutoEmPromocao and the log need: state,
            // description, dates, price table and company.
            promocao = EntityUtils.FillEntity(promocao, ExpressionList.New(
                () => promocaoVO.Estado,
                () => promocaoVO.Descricao,
                () => promocaoVO.DataAgendamento,
                () => promocaoVO.DataEncerramento,
                () => promocaoVO.TabelaPreco.Id,
                () => promocaoVO.Operacao.Empresa.Id));

            // A promotion with no waiting items cannot be started.
            if (GetProdutosCount(promocao) == 0)
            {
                throw new Exception("Não é possível Confirmar uma promoção sem produtos com estado 'Aguardando'.");
            }

            PromocaoEstadoEnum oldPromocaoEstado = promocao.Estado;
            // From here on the promotion is Valida, and the activation timestamp and user are
            // recorded.
            promocao.Estado = PromocaoEstadoEnum.Valida;
            promocao.UsuarioInicio = usuarioLogado;
            promocao.DataInicio = DateTime.Now;
            // The scheduled start becomes the actual start moment. The conflict check in
            // AtivarPromocao therefore uses the period from now until DataEncerramento.
            promocao.DataAgendamento = promocao.DataInicio.Value;
            promocao.Observacoes = observacoes;

            // Only the fields changed here are passed to Save.
            em.Save(promocao, () => promocao.Estado, () => promocao.UsuarioInicio, () => promocao.DataInicio, () => promocao.DataAgendamento, () => promocao.Observacoes);

            // This log row is passed to AtivarPromocao so every item activation is linked to it.
            PromocaoLogVO promocaoLog = PromocaoLog(em, promocao, usuarioLogado, oldPromocaoEstado, promocao.Estado, string.Format(LOG_PROMOCAO_ATIVADA, promocao.Descricao, promocao.Id, GetUsuarioNome(usuarioLogado)));

            // May throw on a conflict or when the closing service is inactive. The wrapper's
            // rollback then also undoes the state change saved above.
            AtivarPromocao(em, promocao, usuarioLogado, promocaoLog);

            return promocao;
        }

        /// <summary>
        /// Copies a promotion and its items into a new Aguardando promotion for the given dates and
        /// company. The whole copy is rolled back if any item conflicts.
        /// </summary>
        public static void DuplicarPromocao(string promocaoPrimaryKey, UsuarioVO usuario, EmpresaVO empresa, DateTime? inicio, DateTime? fim)
        {
            // Both dates are required and are checked before any entity manager is opened.
            if (inicio == null || fim == null)
            {
                throw new Exception("Datas não definidas.");
            }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), (DbConnectionInfo)null))
            {
                try
                {
                    em.BeginTransaction();

                    PromocaoVO oldPromocao = new PromocaoVO();
                    // The key is given in plain form here, not encrypted as in IniciarPromocao,
                    // and FillEntity loads the whole source promotion.
                    oldPromocao.SetPrimaryKey(promocaoPrimaryKey.FormatString());
                    oldPromocao = EntityUtils.FillEntity(oldPromocao, em);

                    PromocaoBusinessArgs promocaoArgs = new PromocaoBusinessArgs();
                    promocaoArgs.TabelaPreco = oldPromocao.TabelaPreco;
                    promocaoArgs.PromocaoDescricao = oldPromocao.Descricao;
                    promocaoArgs.PromocaoUsuarioInicio = usuario;
                    promocaoArgs.PromocaoDataEncerramento = fim.Value;
                    promocaoArgs.PromocaoDataAgendamento = inicio.Value;
                    // The company is reloaded through EmpresaBusiness by its numeric Id, converted
                    // to double, for the new promotion's operation.
                    promocaoArgs.OperacaoEmpresa = EmpresaBusiness.GetEmpresa(ConvertibleUtils.ToDouble(empresa.Id), em, null);
                    promocaoArgs.OperacaoUsuario = usuario;
                    // The copy's notes and its creation log are both marked with " - duplicar." so
                    // copies can be recognised.
                    promocaoArgs.Observacoes = oldPromocao.Observacoes + " - duplicar.";
                    promocaoArgs.IsDuplicar = true;

                    // The new promotion is created first, so the conflict checks below can use its
                    // dates and exclude its Id.
                    PromocaoVO promocao = CriarPromocao(em, promocaoArgs);


                    PromocaoItemVO promocaoItemVO = new PromocaoItemVO();
                    // Reads every item of the source promotion in any state, with the packaging,
                    // product names and promotional value needed for the copy and its log.
                    PromocaoItemVO[] promocaoItems = em.GetAllArray<PromocaoItemVO>(promocaoItemVO, ExpressionList.New(
                        () => promocaoItemVO.Id,
                        () => promocaoItemVO.ProdutoEmbalagem.Id,
                        () => promocaoItemVO.ProdutoEmbalagem.Produto.Id,
                        () => promocaoItemVO.ProdutoEmbalagem.Produto.Descricao,
                        () => promocaoItemVO.ValorPromocao), DetachedCriteria.New(
                        () => promocaoItemVO.Promocao.Id == oldPromocao.Id));

                    string erros = string.Empty;
                    // Each item is checked against other promotions using the new dates. The
                    // source promotion is not excluded: if its period overlaps the new one and its
                    // items are still waiting or open, its own items count as conflicts.
                    foreach (PromocaoItemVO item in promocaoItems)
                    {
                        PromocaoItemVO promocaoItemActive = HasProdutoEmPromocao(em, item.ProdutoEmbalagem, promocao);
                        if (promocaoItemActive != null)
                        {
                            erros = erros + string.Format("\n - {0}[{1}] na Promoção '{2}'[{3}].", promocaoItemActive.ProdutoEmbalagem.Produto.Descricao,
                                promocaoItemActive.ProdutoEmbalagem.Produto.Id, promocaoItemActive.Promocao.Descricao, promocaoItemActive.Promocao.Id);
                            continue;
                        }

                        // The copy keeps the packaging and promotional value. ValorOriginal is
                        // left unset, because it is only filled on activation.
                        PromocaoItemVO promocaoItem = new PromocaoItemVO();
                        promocaoItem.Promocao = promocao;
                        promocaoItem.ProdutoEmbalagem = item.ProdutoEmbalagem;
                        promocaoItem.ValorPromocao = item.ValorPromocao;
                        // Copied items always start as Aguardando, whatever state the source item
                        // had.
                        promocaoItem.Estado = PromocaoItemEstadoEnum.Aguardando;
                        promocaoItem.DataAguardando = DateTime.Now;
                        promocaoItem.UsuarioAguardando = usuario;
                        em.Save(promocaoItem);
                        PromocaoItemLog(em, promocaoItem, usuario,
                            null, promocaoItem.Estado, promocaoItem.ValorPromocao,
                            string.Format(LOG_ITEM_INCLUIR + " - duplicar.", promocaoItem.ProdutoEmbalagem.Produto.Descricao, promocaoItem.ProdutoEmbalagem.Produto.Id,
                            promocaoItem.Promocao.Descricao, promocaoItem.Promocao.Id, GetUsuarioNome(usuario)));

                        em.Save(promocaoItem);
                    }

                    // Any conflict aborts the whole duplication. The rollback also removes the new
                    // promotion and its creation log.
                    if (erros != string.Empty)
                    {
                        throw new Exception("Não foi possível duplicar promoção por conflito de produto(s):" + erros);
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
        /// Changes a promotion's scheduled start and end after checking that none of its items
        /// would then overlap another promotion.
        /// </summary>
        public static void EditarDatasPromocao(string promocaoPrimaryKey, DateTime? dataAgendamento, DateTime? dataEncerramento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), (DbConnectionInfo)null))
            {
                try
                {
                    em.BeginTransaction();

                    // This check runs inside the try, so missing dates roll back the just-opened
                    // transaction before the exception reaches the caller.
                    if (dataAgendamento == null || dataEncerramento == null)
                    {
                        throw new Exception("Datas não definidas.");
                    }

                    PromocaoVO promocao = new PromocaoVO();
                    // Loads the promotion by key with its price table and company Ids, which
                    // HasProdutoEmPromocao needs to build its filters.
                    promocao = EntityUtils.GetEntityByCriteria<PromocaoVO>(em, promocao, ExpressionList.New(
                        () => promocao.TabelaPreco.Id,
                        () => promocao.Operacao.Empresa.Id), DetachedCriteria.NewFromKeys(promocao, promocaoPrimaryKey.FormatString()));

                    // The new dates are set in memory before the checks, so HasProdutoEmPromocao
                    // tests the proposed period, not the stored one.
                    promocao.DataAgendamento = dataAgendamento.Value;
                    promocao.DataEncerramento = dataEncerramento.Value;
                    promocao.MakeLoaded();

                    PromocaoItemVO promocaoItemVO = new PromocaoItemVO();
                    PromocaoItemVO[] promocaoItems = em.GetAllArray<PromocaoItemVO>(promocaoItemVO, ExpressionList.New(
                        () => promocaoItemVO.Id,
                        () => promocaoItemVO.ProdutoEmbalagem.Id,
                        () => promocaoItemVO.ProdutoEmbalagem.Produto.Id,
                        () => promocaoItemVO.ProdutoEmbalagem.Produto.Descricao), DetachedCriteria.New(
                        () => promocaoItemVO.Promocao.Id == promocao.Id));

                    string erros = string.Empty;
                    // Checks every item of the promotion, whatever its state, and lists all
                    // conflicts instead of stopping at the first.
                    foreach (PromocaoItemVO item in promocaoItems)
                    {
                        // Uses the plain check without the double validation. Only overlapping
                        // waiting or open items in other promotions block the change.
                        PromocaoItemVO promocaoItemActive = HasProdutoEmPromocao(em, item.ProdutoEmbalagem, promocao);
                        if (promocaoItemActive != null)
                        {
                            erros = erros + string.Format("\n - {0}[{1}] na Promoção '{2}'[{3}].", promocaoItemActive.ProdutoEmbalagem.Produto.Descricao,
                                promocaoItemActive.ProdutoEmbalagem.Produto.Id, promocaoItemActive.Promocao.Descricao, promocaoItemActive.Promocao.Id);
                            continue;
                        }
                    }

                    // Any conflict aborts before anything is saved, so the stored dates stay as
                    // they were.
                    if (erros != string.Empty)
                    {
                        throw new Exception("Não foi possível alterar a data por conflito de produto(s):" + erros);
                    }

                    // Only the two date fields are written, after every item passed the conflict
                    // check.
                    em.Save(promocao, () => promocao.DataAgendamento, () => promocao.DataEncerramento);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
    }
}
