using System;
using System.Data;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.NFe.Model.Enums;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.NotaFiscal;
using Safe.Domain.Entities.Operacao.NFe;

namespace Veltatec.NFe.Monitor
{
    public partial class FrmCorrecao
    {
        /// <summary>
        /// The system's NFC-e (model 65) issued in the period, optionally of one series and number
        /// and only the authorised ones, with the columns the comparison reads (series, number,
        /// key, issue date, total), ordered as the spreadsheet.
        /// </summary>
        private static DataTable GetDataTableElretec(DateTime dataInicial, DateTime dataFinal, string serie, string numero, bool somenteAutorizada)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                var nf = new NotaFiscalPropriaVO();
                var dataFinalDia = dataFinal.Date.AddDays(1);
                var criteria = DetachedCriteria.New(() => nf.Modelo.Id == "65",
                    () => nf.DataEmissao >= dataInicial.Date,
                    () => nf.DataEmissao < dataFinalDia);

                if (!string.IsNullOrEmpty(serie))
                    criteria.Add(() => nf.Serie == serie);
                if (!string.IsNullOrEmpty(numero))
                    criteria.Add(() => nf.Numero == Convert.ToDouble(numero));
                if (somenteAutorizada)
                    criteria.Add(() => nf.Estado == NotaFiscalPropriaEstado.Autorizada);

                return ToDataTable(QueryCommand.Of(em, nf)
                    .Select(ExpressionList.New(() => nf.DataEmissao, () => nf.Serie, () => nf.Numero, () => nf.Chave,
                        () => nf.NumeroProtocolo, () => nf.DataAutorizacao, () => nf.Estado, () => nf.TotalNotaValor))
                    .Where(criteria)
                    .OrderBy(OrderBy.NewArray(() => nf.DataEmissao, () => nf.Serie, () => nf.Numero)));
            }
        }

        /// <summary>
        /// The same list from the Safe back office's invoices.
        /// </summary>
        private static DataTable GetDataTableSafe(DateTime dataInicial, DateTime dataFinal, string serie, string numero, bool somenteAutorizada)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Safe.Domain.Contracts.SafeEntity)))
            {
                var nf = new SafeNotaFiscalPropriaVO();
                var criteria = DetachedCriteria.New(() => nf.Modelo == "65",
                    () => nf.Emissao >= dataInicial.Date,
                    () => nf.Emissao <= dataFinal.Date);

                if (!string.IsNullOrEmpty(serie))
                    criteria.Add(() => nf.Serie == Convert.ToDouble(serie));
                if (!string.IsNullOrEmpty(numero))
                    criteria.Add(() => nf.NumeroNF == Convert.ToDouble(numero));
                if (somenteAutorizada)
                    criteria.Add(() => nf.Estado == (int)NFeEstado.Autorizada);

                return ToDataTable(QueryCommand.Of(em, nf)
                    .Select(ExpressionList.New(() => nf.Emissao, () => nf.Serie, () => nf.NumeroNF, () => nf.NFeNumero,
                        () => nf.NFeProtocolo, () => nf.Estado, () => nf.ValorTotal))
                    .Where(criteria)
                    .OrderBy(OrderBy.NewArray(() => nf.Emissao, () => nf.Serie, () => nf.NumeroNF)));
            }
        }

        /// <summary>
        /// The query's rows with each column named by its mapped column name (the name the comparison
        /// reads), not by the query's alias.
        /// </summary>
        private static DataTable ToDataTable(QueryCommand query)
        {
            var table = query.ToDataTable();
            foreach (var field in query.SelectFieldsCollection.Values)
                table.Columns[field.GetColumnAliasNonQuoted()].ColumnName = field.Name;
            return table;
        }
    }
}
