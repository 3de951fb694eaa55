/*
 * Prints a stored report from a web page. A button's Tag or an explicit key identifies an
 * ImpressaoVO record, whose title and report are loaded and passed to ReportUtils.PrintReportTab
 * with a parameter list, such as the one GetAtendimentoParameterList builds.
 */
using Veltatec.Base.Utils;
using PelnoDex.Business.Reports;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Sistema;
using System.Collections.Generic;
using System.Web.UI;

namespace PelnoDex.Web.Util
{
    public static class ImpressaoWindowUtils
    {
        public static void PrintImpressaoReport(object sender, Dictionary<string, ParameterItem> parameterList, Page page, string tabId)
        {
            // The sender must be a PButton whose Tag holds the ImpressaoVO key as a string; any
            // other sender makes the cast throw.
            var button = (UI.Entity.Controls.PButton)sender;
            var idImpressaoExtjs = (string)button.Tag;
            PrintImpressaoReport(idImpressaoExtjs, parameterList, page, tabId);
        }
        public static void PrintImpressaoReport(string impressaoId, Dictionary<string, ParameterItem> parameterList, Page page, string tabId)
        {
            ImpressaoVO impressaoVO = new ImpressaoVO();
            #region carrega dados principais do relatorio
            // Loads only the title, report id and report path of the record matched by the key.
            var impressao = EntityUtils.GetEntityByCriteria(
                impressaoVO,
                Veltatec.Data.Framework.Criteria.ExpressionList.New(() => impressaoVO.Titulo, () => impressaoVO.Relatorio.Id, () => impressaoVO.Relatorio.Path),
                Veltatec.Data.Framework.Criteria.DetachedCriteria.NewFromKeys(impressaoVO, impressaoId));
            #endregion

            #region imprime relatorio
            // Every "parent." in tabId is removed before one is prefixed, so "x" and "parent.x"
            // both become "parent.x".
            ReportUtils.PrintReportTab(page, "parent." + tabId.Replace("parent.",""), $"{impressao.Titulo}", impressao.Relatorio, parameterList, true, false);
            #endregion
        }
        public static Dictionary<string, ParameterItem> GetAtendimentoParameterList(AtendimentoVO Atendimento)
        {
            Dictionary<string, ParameterItem> parameterList = new Dictionary<string, ParameterItem>();
            // Both values are passed as strings formatted by FormaterUtils.FormatInteger, under
            // the keys cEmpresa and cAtendimento.
            parameterList.Add("cEmpresa", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(Atendimento.Empresa.Id) });
            parameterList.Add("cAtendimento", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(Atendimento.Id) });
            return parameterList;
        }
    }
}
