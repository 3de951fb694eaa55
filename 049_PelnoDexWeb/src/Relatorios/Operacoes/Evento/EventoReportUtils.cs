/*
 * Produces event ticket reports from report 200 in Repository.RelatoriosById. The report can be
 * loaded as a FastReport, opened in a page tab, or sent directly to a printer. All three paths
 * pass a single string of ticket keys as the cEventoIngressoIds parameter, unchanged.
 */
using System;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Ext.Net;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Operacoes.Atendimento;
using FastReport;
using PelnoDex.Business.Reports;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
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

namespace PelnoDex.Web.Relatorios.Operacoes.Evento
{
	public static class EventoReportUtils
	{

		/// <summary>
		/// The key string is passed exactly as received, so its format is set by the caller and
		/// report 200.
		/// </summary>
		public static Report GetEventoIngressoReport(String eventoIngressoPrimaryKeys)
		{
			// montar parâmetros
			Dictionary<String, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
			parameters.Add("cEventoIngressoIds", new ParameterItem { Type = typeof(String).ToString(), Value = eventoIngressoPrimaryKeys });

			// carregar relatório
			RelatorioVO relatorio = PelnoDex.Core.Repository.RelatoriosById[200];

			return ReportBusinessUtils.LoadReport(relatorio, parameters, false);
		}

		/// <summary>
		/// Shows the same report 200 in a tab, titled "Ingresso - " plus the whole key string, so
		/// several keys appear in the title. The fourth argument to PrintReportTab is false here,
		/// while the other tab methods in these report classes pass true.
		/// </summary>
		public static void PrintEventoIngressoReport(System.Web.UI.Page page, String tabId, String eventoIngressoPrimaryKeys)
		{
			// montar parâmetros
			Dictionary<String, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
			parameters.Add("cEventoIngressoIds", new ParameterItem { Type = typeof(String).ToString(), Value = eventoIngressoPrimaryKeys });

			// carregar relatório
			RelatorioVO relatorio = PelnoDex.Core.Repository.RelatoriosById[200];

			// chamar método de impressão padrão
			ReportUtils.PrintReportTab(page, tabId, "Ingresso - " + eventoIngressoPrimaryKeys, relatorio, parameters, false, false, null, null, null);
		}


		/// <summary>
		/// Prints tickets to the printer path in ImpressoraComanda.Caminho, with no dialog.
		/// </summary>
		public static void ImprimirComandaPendente(ImpressoraComandaVO impressoraComanda, String eventoIngressoPrimaryKeys)
		{
			// buscar dados da impressora
			var path = impressoraComanda.Caminho;

			// buscar report para impressão
			using (Report report = GetEventoIngressoReport(eventoIngressoPrimaryKeys))
			{
				// configurar impressão
				report.Prepare();
				// Unlike ComandaReportUtils, the report is prepared before the printer is set, and
				// PrintPrepared then prints the pages already built.
				report.PrintSettings.Printer = path;
				report.PrintSettings.ShowDialog = false;

				// imprimir comanda
				report.PrintPrepared();
			}
		}
	}
}
