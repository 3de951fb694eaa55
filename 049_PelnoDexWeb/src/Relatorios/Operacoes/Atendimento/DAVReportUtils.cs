/*
 * Opens the DAV report in a page tab. It first reads the company preference for showing cancelled
 * items, then builds string parameters for the company, the DAV and that flag. It then fetches the
 * DAV report definition from DAVBusiness and passes everything to ReportUtils.PrintReportTab. The
 * tab title is "DAV - " followed by the DAV id.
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

namespace PelnoDex.Web.Relatorios.Operacoes.Atendimento
{
	public static class DAVReportUtils
	{
		public static void PrintDAVTab(System.Web.UI.Page page, String tabId, DavVO dav)
		{
			bool exibirItensCancelados;
			
			// Any exception while reading the preference is swallowed and treated as "hide
			// cancelled items", so the report still prints.
			try
			{
				var empresa = dav.Empresa;
				exibirItensCancelados = PelnoDex.Business.Preferencias.Empresa.Cadastro.PreferenciaEmpresaAtendimentoBusiness.GetExibirItensCanceladosRelatorioDav(empresa);
			}
			catch
			{
				exibirItensCancelados = false;
			}

			// montar parâmetros
			Dictionary<String, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
			parameters.Add("cEmpresa", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(dav.Empresa.Id) });
			parameters.Add("cDAV", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(dav.Id) });
			// The flag is inverted: showing cancelled items sends "0" and hiding them sends "1",
			// which fits the name notCanceled.
			parameters.Add("notCanceled", new ParameterItem { Type = typeof(String).ToString(), Value = exibirItensCancelados ? "0" : "1" });

			// carregar relatório
			RelatorioVO relatorio = DAVBusiness.GetRelatorioDAV();

			// chamar método de impressão padrão
			ReportUtils.PrintReportTab(page, tabId, "DAV - " + dav.Id, relatorio, parameters, true, false, null, null, null);
		}
	}
}
