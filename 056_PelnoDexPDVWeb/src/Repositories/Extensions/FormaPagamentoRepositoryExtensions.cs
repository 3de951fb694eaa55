/*
 * Builds the pieces a repository needs to read payment methods (MeioPagamento) and payment forms
 * (FormaPagamento) from a named table. Each public method returns three items: a column query
 * ordered by Id, a validator for the rows it loads, and a cleaner for each row's Descricao. Both
 * validators first call the repository's EntitiesCountValidator. Payment methods must also include
 * at least one cash entry.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Web.Repositories.Extensions;

internal static class FormaPagamentoRepositoryExtensions {
    /// <summary>
    /// Selects thirteen MeioPagamento columns, each cast to object so every selector lambda has the
    /// same signature.
    /// </summary>
    private static Query<T> MeioPagamentoCsvQuery<T>(this T model, string tableName) where T : MeioPagamento
        => model.Of(tableName).Select(m => (object)m.Id,
                m => (object)m.Descricao,
                m => (object)m.Dinheiro,
                m => (object)m.Prazo,
                m => (object)m.Cartao,
                m => (object)m.TEF,
                m => (object)m.Cheque,
                m => (object)m.Vale,
                m => (object)m.Credito,
                m => (object)m.Boleto,
                m => (object)m.Pix,
                m => (object)m.Deposito,
                m => (object)m.Troca)
            .OrderBy(m => m.Id);

    /// <summary>
    /// The validator and cleaner lambdas capture repository and entity. The cash error message
    /// embeds repository's string form to name the source system.
    /// </summary>
    public static (Query<MeioPagamento> query,
        Action<IEnumerable<MeioPagamento>> validateEntities,
        Action<MeioPagamento> removeInvalidEntityChars)
        MeioPagamentoCsvQueryTyple<TRep>(this TRep repository, string tableName)
            where TRep : IRepository, IFormaPagamentoRepository {
        var model = new MeioPagamento();
        Query<MeioPagamento> query = model.MeioPagamentoCsvQuery(tableName);

        Action<IEnumerable<MeioPagamento>> validateEntities = (entities) => {
            repository.EntitiesCountValidator(entities, "meios de pagamentos cadastrados");
            // Any is false for an empty set, so an empty list throws here if
            // EntitiesCountValidator has not already thrown.
            if (!entities.Any(p => p.Dinheiro))
                throw new InvalidOperationException($"Não contem nenhum meio de pagamento em dinheiro cadastrado no Sistema Gestor ({repository}).");
        };

        // Only Descricao is sanitized; the remaining selected columns are not text.
        Action<MeioPagamento> removeInvalidEntityChars = entity => entity.RemoveInvalidChars(() => entity.Descricao);

        return (query, validateEntities, removeInvalidEntityChars);
    }


    /// <summary>
    /// Uses the same pattern as the payment method query, with thirteen FormaPagamento columns and
    /// an optional company filter.
    /// </summary>
    private static Query<T> FormaPagamentoCsvQuery<T>(this T model, string tableName, int? empresaId) where T : FormaPagamento {
        var qtr = model.Of(tableName)
            .Select(
            m => (object)m.Id,
                m => (object)m.Descricao,
                m => (object)m.MeioPagamentoId,
                m => (object)m.QtdeParcelas,
                m => (object)m.DiasEntreParcelas,
                m => (object)m.Mensal,
                m => (object)m.Formula,
                m => (object)m.UsaMaxParcelas,
                m => (object)m.AcrescimoPercentual,
                m => (object)m.RequerSenhaSuper,
                m => (object)m.PermitePrecoAtacado,
                m => (object)m.CartaoDebito,
                m => (object)m.CartaoCredito
            )
            .OrderBy(m => m.Id);
        // When empresaId is null, the query reads rows for every company; otherwise EmpresaId is
        // used as an extra condition.
        if (empresaId != null)
            qtr.WhereAnd(m => (int?)m.EmpresaId, empresaId);
        return qtr;
    }

    public static (Query<FormaPagamento> query,
        Action<IEnumerable<FormaPagamento>> validateEntities,
        Action<FormaPagamento> removeInvalidEntityChars)
        FormaPagamentoCsvQueryTuple<TRep>(this TRep repository, string tableName, int? empresaId = null)
            where TRep : IRepository, IFormaPagamentoRepository {
        var model = new FormaPagamento();
        Query<FormaPagamento> query = model.FormaPagamentoCsvQuery(tableName, empresaId);

        // Unlike payment methods, payment forms only get the count check, with no requirement on
        // their type.
        Action<IEnumerable<FormaPagamento>> validateEntities = (entities) => {
            repository.EntitiesCountValidator(entities, "formas de pagamentos para venda cadastradas");
        };

        Action<FormaPagamento> removeInvalidEntityChars = entity => entity.RemoveInvalidChars(() => entity.Descricao);

        return (query, validateEntities, removeInvalidEntityChars);
    }
}
