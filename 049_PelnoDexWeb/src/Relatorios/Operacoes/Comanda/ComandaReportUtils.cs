/*
 * Builds and prints the four comanda-related FastReports: comanda, individual ficha, cancelled
 * comanda and conferência. Each Get*Report method fills string parameters and loads the report
 * whose id equals the matching ImpressaoComandaTipoEnum member. Each Imprimir* method calls its
 * Get*Report, points the report at the printer in ImpressoraComandaVO.Caminho, turns off the print
 * dialog, then prepares and prints it. The using block disposes the report when printing ends,
 * even if it throws.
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

namespace PelnoDex.Web.Relatorios.Operacoes.Comanda
{
	public static class ComandaReportUtils
	{

		/// <summary>
		/// All four parameters are required here; unlike GetComandaCanceladaReport, atendimento and
		/// atendimentoMesaPedido are not null-checked.
		/// </summary>
		public static Report GetComandaReport(EmpresaVO empresa, ImpressoraComandaVO impressoraComanda, AtendimentoVO atendimento, AtendimentoMesaPedidoVO atendimentoMesaPedido)
		{
			// montar parâmetros
			Dictionary<String, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
			parameters.Add("cEmpresa", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(empresa.Id) });
			parameters.Add("cImpressoraComanda", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(impressoraComanda.Id) });
			parameters.Add("cAtendimento", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(atendimento.Id) });
			parameters.Add("cAtendimentoMesaPedido", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(atendimentoMesaPedido.Id) });

			// The enum member is cast to double to index RelatoriosById, so the enum value is the
			// report id. Changing an enum value changes which report is printed.
			return ReportBusinessUtils.LoadReport(PelnoDex.Core.Repository.RelatoriosById[(double)PelnoDex.Domain.Enums.Atendimento.Comanda.ImpressaoComandaTipoEnum.Comanda], parameters, false);
		}

		/// <summary>
		/// The ficha report is keyed only by company and pending ficha id; the printer is not a
		/// report parameter here.
		/// </summary>
		public static Report GetFichaIndividualReport(EmpresaVO empresa, ImpressaoPendenteComandaFichaVO impressaoComandaPendenteFicha)
		{
			// montar parâmetros
			Dictionary<String, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
			parameters.Add("cEmpresa", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(empresa.Id) });
			parameters.Add("cImpressaoPendenteComandaFicha", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(impressaoComandaPendenteFicha.Id) });

			// carregar relatório
			return ReportBusinessUtils.LoadReport(PelnoDex.Core.Repository.RelatoriosById[(double)PelnoDex.Domain.Enums.Atendimento.Comanda.ImpressaoComandaTipoEnum.ComandaIndividual], parameters, false);
		}

		public static Report GetComandaCanceladaReport(EmpresaVO empresa, ImpressoraComandaVO impressoraComanda, ImpressaoPendenteComandaVO impressoraPendenteComanda)
		{
			// montar parâmetros
			Dictionary<String, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
			parameters.Add("cEmpresa", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(empresa.Id) });
			parameters.Add("cImpressoraComanda", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(impressoraComanda.Id) });
			// The ?. sends null instead of throwing when the pending record has no Atendimento;
			// how null is rendered depends on FormatInteger.
			parameters.Add("cAtendimento", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(impressoraPendenteComanda.Atendimento?.Id) });
			// Same null handling as cAtendimento, for a pending record with no
			// AtendimentoMesaPedido.
			parameters.Add("cAtendimentoMesaPedido", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(impressoraPendenteComanda.AtendimentoMesaPedido?.Id) });
			parameters.Add("cImpressaoPendenteComanda", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(impressoraPendenteComanda.Id) });

			// carregar relatório
			return ReportBusinessUtils.LoadReport(PelnoDex.Core.Repository.RelatoriosById[(double)PelnoDex.Domain.Enums.Atendimento.Comanda.ImpressaoComandaTipoEnum.ComandaCancelada], parameters, false);
		}

		/// <summary>
		/// Conferência needs only the company and the attendance; no printer or order ids are
		/// passed.
		/// </summary>
		public static Report GetComandaConferenciaReport(EmpresaVO empresa, AtendimentoVO atendimento)
		{
			// montar parâmetros
			Dictionary<String, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
			parameters.Add("cEmpresa", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(empresa.Id) });
			parameters.Add("cAtendimento", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(atendimento.Id) });

			return ReportBusinessUtils.LoadReport(PelnoDex.Core.Repository.RelatoriosById[(double)PelnoDex.Domain.Enums.Atendimento.Comanda.ImpressaoComandaTipoEnum.ComandaConferencia], parameters, false);
		}


		/// <summary>
		/// The printer object supplies only the target path, because GetFichaIndividualReport takes
		/// no printer.
		/// </summary>
		public static void ImprimirFichaIndividualPendente(EmpresaVO empresa, ImpressoraComandaVO impressoraComanda, ImpressaoPendenteComandaFichaVO impressaoComandaPendenteFicha)
		{
			// buscar dados da impressora
			var path = impressoraComanda.Caminho;

			// buscar report para impressão
			using (Report report = GetFichaIndividualReport(empresa, impressaoComandaPendenteFicha))
			{
				// configurar impressão
				report.PrintSettings.Printer = path;
				// With the dialog off, output goes straight to the named printer without user
				// interaction.
				report.PrintSettings.ShowDialog = false;

				// imprimir comanda
				report.Prepare();
				// Prepare must run before Print so the pages exist.
				report.Print();
			}
		}

		/// <summary>
		/// Same flow as ImprimirFichaIndividualPendente. Here the printer is used twice: as a
		/// report parameter and as the print target.
		/// </summary>
		public static void ImprimirComandaPendente(EmpresaVO empresa, ImpressoraComandaVO impressoraComanda, AtendimentoVO atendimento, AtendimentoMesaPedidoVO atendimentoMesaPedido)
		{
			// buscar dados da impressora
			var path = impressoraComanda.Caminho;

			// buscar report para impressão
			using (Report report = GetComandaReport(empresa, impressoraComanda, atendimento, atendimentoMesaPedido))
			{
				// configurar impressão
				report.PrintSettings.Printer = path;
				report.PrintSettings.ShowDialog = false;

				// imprimir comanda
				report.Prepare();
				report.Print();
			}
		}

		/// <summary>
		/// The cancelled comanda carries the pending print record, whose optional Atendimento and
		/// AtendimentoMesaPedido feed the report.
		/// </summary>
		public static void ImprimirComandaCancelada(EmpresaVO empresa, ImpressoraComandaVO impressoraComanda, ImpressaoPendenteComandaVO impressoraComandaPendente)
		{
			// buscar dados da impressora
			var path = impressoraComanda.Caminho;

			// buscar report para impressão
			using (Report report = GetComandaCanceladaReport(empresa, impressoraComanda, impressoraComandaPendente))
			{
				// configurar impressão
				report.PrintSettings.Printer = path;
				report.PrintSettings.ShowDialog = false;

				// imprimir comanda
				report.Prepare();
				report.Print();
			}
		}

		/// <summary>
		/// Note the argument order: atendimento comes before impressoraComanda, unlike the other
		/// Imprimir methods.
		/// </summary>
		public static void ImprimirComandaConferencia(EmpresaVO empresa, AtendimentoVO atendimento, ImpressoraComandaVO impressoraComanda)
		{
			// buscar dados da impressora
			var path = impressoraComanda.Caminho;

			// buscar report para impressão
			using (Report report = GetComandaConferenciaReport(empresa, atendimento))
			{
				// configurar impressão
				report.PrintSettings.Printer = path;
				report.PrintSettings.ShowDialog = false;

				// imprimir comanda
				report.Prepare();
				report.Print();
			}
		}
	}
}
