/*
 * Builds and delivers reports for sales and deliveries. Each method fills a string-typed parameter
 * dictionary keyed by the report's parameter names, then loads a report definition. The pedido de
 * venda can be opened in a page tab or loaded as a FastReport. In the e-mail path,
 * EnviarPedidoVendaEmail looks up the client's address and calls PreparaPedidoVendaEmail to build
 * the message. That method calls AddAttachment, which calls LoadPedidoVenda and attaches the
 * result as a PDF. Delivery reports are taken from Repository.RelatoriosById by fixed ids.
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
	public static class VendaReportUtils
	{




		/// <summary>
		/// Report files are resolved under serverPath + "/Rpt", so "C:\site" becomes "C:\site/Rpt".
		/// The same parameter names are used by PrintPedidoVendaTab, so the tab and the attachment
		/// show the same sale.
		/// </summary>
		public static FastReport.Report LoadPedidoVenda(string serverPath, VendaVO venda, UsuarioVO usuario, EmpresaVO empresa)
		{
			// carregar relatório
			RelatorioVO relatorio = VendaBusiness.GetRelatorioPedidoVenda();

			// carregar parâmetros
			Dictionary<String, ParameterItem> parameterList = new Dictionary<string, ParameterItem>();
			// Ids go through FormaterUtils.FormatInteger and are declared as String parameters,
			// like every other parameter in this class.
			parameterList.Add("cEmpresa", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(venda.Empresa.Id) });
			parameterList.Add("cVenda", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(venda.Id) });

			// carregar FastReport
			FastReport.Report report = ReportBusinessUtils.LoadReport(serverPath + "/Rpt", relatorio, parameterList, true, usuario, empresa);

			// retornar
			return report;
		}

		/// <summary>
		/// Only the Email property of the client's person is loaded. If Email is null, nothing is
		/// sent and no error is raised; an empty string still goes on to be sent.
		/// </summary>
		public static void EnviarPedidoVendaEmail(string serverPath, IEntityManager em, VendaVO venda, UsuarioVO usuarioLogado, EmpresaVO empresa)
		{
			// carregar pessoa do cliente (para pegar o e-mail do cliente)
			PessoaVW cliente = new PessoaVW();
			// The lambda reads the captured variable cliente, so C# requires that variable to be
			// assigned first; the new PessoaVW above meets that requirement. The lambda names the
			// property to fetch, and the call's return value then replaces cliente.
			cliente = PessoaBusiness.GetPessoaVW(em, venda.Atendimento.Cliente.Pessoa, ExpressionList.New<Func<object>>(() => cliente.Email));

			// verificar se o cliente possui e-mail cadastrado
			if (cliente.Email != null)
			{
				// preparar e-mail (corpo e anexo)
				MailMessage mail = PreparaPedidoVendaEmail(serverPath, em, venda, cliente, usuarioLogado, empresa);

				// enviar mensagem
				EmailUtils.SendMail(em, venda.Empresa, mail, usuarioLogado, serverPath, null);
			}
		}

		/// <summary>
		/// The subject uses the sale id with no decimals, so id 1523 gives "Pedido de Venda: 1523".
		/// The sale's company is filled through em before it is used as the sender side of the
		/// message.
		/// </summary>
		private static MailMessage PreparaPedidoVendaEmail(string serverPath, IEntityManager em, VendaVO venda, PessoaVW pessoa, UsuarioVO usuario, EmpresaVO empresa)
		{
			// montar destinatário
			var result = EmailUtils.CreateEmailDestinatario(venda.Empresa.FillEntity(em), pessoa, String.Format("Pedido de Venda: {0:0}", venda.Id), "", null, true);

			// adicionar anexos
			AddAttachment(serverPath, result, venda, usuario, empresa);

			// return
			return result;
		}

		/// <summary>
		/// Public so other callers can attach the order PDF to their own messages. The report is
		/// loaded again on every call and streamed as "PedidoVenda.pdf" with type application/pdf.
		/// </summary>
		public static void AddAttachment(string serverPath, MailMessage mailMessage, VendaVO venda, UsuarioVO usuario, EmpresaVO empresa)
		{
			// carregar relatório
			FastReport.Report report = LoadPedidoVenda(serverPath, venda, usuario, empresa);

			// adicionar anexo
			EmailUtils.AddAttachment(mailMessage, "PedidoVenda.pdf", ReportBusinessUtils.ReportToPDFStream(report), "application/pdf");
		}

		/// <summary>
		/// Opens the order in a page tab titled "Pedido de Venda - " plus the sale id, using the
		/// same parameters as LoadPedidoVenda.
		/// </summary>
		public static void PrintPedidoVendaTab(System.Web.UI.Page page, String tabId, VendaVO venda)
		{
			// montar parâmetros
			Dictionary<String, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
			parameters.Add("cEmpresa", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(venda.Empresa.Id) });
			parameters.Add("cVenda", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(venda.Id) });

			// carregar relatório
			RelatorioVO relatorio = VendaBusiness.GetRelatorioPedidoVenda();

			// chamar método de impressão padrão
			ReportUtils.PrintReportTab(page, tabId, "Pedido de Venda - " + venda.Id, relatorio, parameters, true, false, null, null, null);
		}

		/// <summary>
		/// Report 204 is read from Repository.RelatoriosById.
		/// </summary>
		public static void PrintEntregaTab(System.Web.UI.Page page, String tabId, PelnoDex.Domain.Entities.Operacao.Atendimento.Entrega.EntregaVO entrega)
		{
			// montar parâmetros
			Dictionary<String, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
			// The company id comes from the delivery's Operacao, not from the delivery itself, so
			// Operacao and its Empresa must be loaded.
			parameters.Add("cEmpresa", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(entrega.Operacao.Empresa.Id) });
			parameters.Add("cEntrega", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(entrega.Id) });

			// carregar relatório
			RelatorioVO relatorio = PelnoDex.Core.Repository.RelatoriosById[204];

			// chamar método de impressão padrão
			ReportUtils.PrintReportTab(page, tabId, "Entrega - " + entrega.Id, relatorio, parameters, true, false, null, null, null);
		}

		/// <summary>
		/// Report 269 takes a whole set of deliveries, so the tab title is fixed rather than built
		/// from one id.
		/// </summary>
		public static void PrintEntregaConferenciaTab(System.Web.UI.Page page, String tabId, EmpresaVO empresa, string entregasIds)
		{
			// montar parâmetros
			Dictionary<String, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
			parameters.Add("cEmpresa", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(empresa.Id) });
			// entregasIds is passed through unformatted, so the caller must supply it in the form
			// the report expects.
			parameters.Add("EntregaIds", new ParameterItem { Type = typeof(String).ToString(), Value = entregasIds });

			// carregar relatório
			RelatorioVO relatorio = PelnoDex.Core.Repository.RelatoriosById[269];

			// chamar método de impressão padrão
			ReportUtils.PrintReportTab(page, tabId, "Conferência de Entrega", relatorio, parameters, true, false, null, null, null);
		}

	}
}
