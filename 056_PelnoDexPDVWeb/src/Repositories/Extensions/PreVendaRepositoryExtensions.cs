/*
 * Builds a query over pre-sale records in the given table, selecting a fixed column set ordered by
 * Id, and adds an AND filter only for each optional argument that has a value. Arguments left null
 * add no condition, so a call with every filter null returns the whole table's selected columns.
 * The date bounds are compared by calendar day rather than by exact timestamp.
 */
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro;
using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using System;


namespace PelnoDex.PDV.Web.Repositories.Extensions
{
    static class PreVendaRepositoryExtensions
    {
        /// <summary>
        /// The constraint limits callers to repositories implementing both interfaces; rep itself
        /// is never read, and the query is built from the table name and filter values alone.
        /// </summary>
        public static Query<PreVendaDto> PreVendaQueryDto<TRep>(
           this TRep rep,
           string tableName,
           double? preVendaId,
           double? vendedorId,
           double? clienteId,
           DateTime? dataInicial,
           DateTime? dataFinal,
           int? empresaId = null
        )
        where TRep : IRepository, IPreVendaRepository
        {
            // acessores seguros para os campos do modelo
            PreVendaDto model = new PreVendaDto();

            var q = model.Of(tableName)
                       .Select(m => m.Id
                                , m => m.Tipo
                                , m => m.VendedorId
                                , m => m.VendedorNomeRazao
                                , m => m.ClienteId
                                , m => m.ClienteNomeRazao
                                , m => m.DataHora
                                , m => m.ValorTotal
                                , m => m.Comprador
                                , m => m.Observacoes
                                , m => m.DavId
                                , m => m.FormaPagamentoId
                                , m => m.FormaPagamentoDescricao
                                , m => m.Usuario
                                , m => m.FreteValor
                                )
                       .OrderBy(m => model.Id);

            // Filters are applied in place on q, so each supplied value narrows the same query; a
            // null value skips its condition entirely.
            if (empresaId.HasValue) q.WhereAnd(m => m.EmpresaId, empresaId);

            if (preVendaId.HasValue) q.WhereAnd(m => m.Id, preVendaId);
            if (vendedorId.HasValue) q.WhereAnd(m => m.VendedorId, vendedorId);
            if (clienteId.HasValue) q.WhereAnd(m => m.ClienteId, clienteId);

            // Both bounds drop their time of day through .Date, so a bound of 15:30 on a given day
            // compares as midnight of that day against DataHora passed through AsDate.
            if (dataInicial.HasValue) q.WhereAndGe(() => model.DataHora.AsDate(), dataInicial.Value.Date);
            if (dataFinal.HasValue) q.WhereAndLe(() => model.DataHora.AsDate(), dataFinal.Value.Date);

            return q;
        }
    }
}
