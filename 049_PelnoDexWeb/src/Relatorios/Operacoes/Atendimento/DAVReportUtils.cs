using System;
using System.Collections.Generic;
using Veltatec.Base.Connection;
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
using PelnoDex.Domain.Extensions;
using PelnoDex.Web.Util;
using Veltatec.Data.Utils;

using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Entity;
using System.Net.Mail;
using Veltatec.Base.Extensions;
using Veltatec.Serialization;
using System.Collections.Generic;
using Veltatec.Serialization.AtualizacaoTabelas;
using PelnoDex.Domain.Entities.Sistema.Serial;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Domain.Entities.Sistema.Sincronizacao.Atualizacao;
using System.Web.UI;
using Veltatec.Api.Client.v2;
using PelnoDex.Api.Client.Exceptions;
using System.Web;
using Veltatec.Web.Services.Lib.Exceptions;
using PelnoDex.Business.Exceptions;
using PelnoDex.Business.Cadastros.Integracao;
using PelnoDex.Business.Cadastros.Seguranca;
using PelnoDex.Business.Operacoes.Integracao;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.Integracao;
using PelnoDex.Domain.Enums.Sistema.Sincronizacao.Atualizacao;
using PelnoDex.WebUtils;
using Veltatec.Api.Client;
using Ext;
using PelnoDex.Domain.Enums.Integracao;

namespace PelnoDex.Web.Relatorios.Operacoes.Atendimento
{
	/// <summary>
	/// Prints the DAV report in a tab.
	/// </summary>
	public static class DAVReportUtils
	{
		public static void PrintDAVTab(System.Web.UI.Page page, String tabId, DavVO dav)
		{
			// Assigned on every path below, so it is always defined when the parameters are built.
			bool exibirItensCancelados;
			
			// Any failure reading the company preference is swallowed and falls back to hiding
			// cancelled items, so printing is never blocked.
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
			// The flag is inverted. notCanceled is "1" when cancelled items must be hidden and "0"
			// when they are shown.
			parameters.Add("notCanceled", new ParameterItem { Type = typeof(String).ToString(), Value = exibirItensCancelados ? "0" : "1" });

			// carregar relatório
			RelatorioVO relatorio = DAVBusiness.GetRelatorioDAV();

			// chamar método de impressão padrão
			ReportUtils.PrintReportTab(page, tabId, "DAV - " + dav.Id, relatorio, parameters, true, false, null, null, null);
		}
	}
}
