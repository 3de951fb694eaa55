/*
 * Prints a mirror DANFE for a supplier invoice into a page tab. The note is identified to the
 * report by five string parameters: company, person, model, series and number. The report
 * definition comes from NotaFiscalFornecedorBusiness.
 */
using Veltatec.Base.Utils;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Reports;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.Util;
using System.Collections.Generic;
using System.Web.UI;

namespace PelnoDex.Web.Relatorios.Operacoes.NotaFiscal
{
    public static class NotaFiscalFornecedorReportUtils
    {
        public static void PrintDANFEEspelho(Page page, string tabId, NotaFiscalFornecedorVO notaFiscalPropria)
        {
            IDictionary<string, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
            parameters.Add("cEmpresa", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(notaFiscalPropria.Empresa.Id) });
            // Unlike the DANFE in NotaFiscalPropriaReportUtils, this key includes the person id
            // alongside model, series and number.
            parameters.Add("cPessoa", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(notaFiscalPropria.Pessoa.Id) });
            parameters.Add("cNotaFiscalModelo", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(notaFiscalPropria.Modelo.Id) });
            // Serie is passed as the stored string without FormatInteger, so its text reaches the
            // report unchanged.
            parameters.Add("Serie", new ParameterItem() { Type = typeof(string).ToString(), Value = notaFiscalPropria.Serie });
            parameters.Add("Numero", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(notaFiscalPropria.Numero) });

            RelatorioVO report = NotaFiscalFornecedorBusiness.GetRelatorioDANFEEspelho();
            // The tab title uses Numero.ToString(), so number 1234 gives "DANFE Espelho - 1234".
            ReportUtils.PrintReportTab(page, tabId, "DANFE Espelho - " + notaFiscalPropria.Numero.ToString(), report, parameters, false);
        }
    }
}
