/*
 * Opens the non-fiscal purchase (entrada) report in a page tab. It passes the company and purchase
 * ids as string parameters, uses report 123 from Repository.RelatoriosById, and titles the tab
 * "Entrada - " plus the purchase id.
 */
using System;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Ext.Net;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Reports;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.Util;
using Veltatec.Data.Utils;

using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using Veltatec.Data.Framework.Criteria;
using System.Net.Mail;
using Veltatec.Serialization;
using System.Collections.Generic;
using PelnoDex.Business.Cadastros.Sistema;
using System.Web.UI;
using System.Web;
using PelnoDex.Core;
using Veltatec.Api.Client;
using Ext;

namespace PelnoDex.Web.Relatorios.Operacoes.Compra
{
	public static class CompraNaoFiscalReportUtils
	{





		/// <summary>
		/// The purchase's Empresa must be loaded, because its Id is read directly.
		/// </summary>
		public static void PrintCompraNaoFiscalTab(System.Web.UI.Page page, String tabId, PelnoDex.Domain.Entities.Operacao.Compra.CompraNaoFiscalVO compraNaoFiscal)
		{
			// montar parâmetros
			Dictionary<String, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
			// Both ids are formatted with FormaterUtils.FormatInteger and sent as String
			// parameters named cEmpresa and cCompraNaoFiscal.
			parameters.Add("cEmpresa", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(compraNaoFiscal.Empresa.Id) });
			parameters.Add("cCompraNaoFiscal", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(compraNaoFiscal.Id) });

			// carregar relatório
			RelatorioVO relatorio = PelnoDex.Core.Repository.RelatoriosById[123];

			// chamar método de impressão padrão
			ReportUtils.PrintReportTab(page, tabId, "Entrada - " + compraNaoFiscal.Id, relatorio, parameters, true, false, null, null, null);
		}

	}
}
