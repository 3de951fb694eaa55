/*
 * Opens the purchase order report in a page tab. It sends the company and order ids as string
 * parameters, uses report 180 from Repository.RelatoriosById, and titles the tab "Pedido de Compra
 * - " plus the order id.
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
	public static class PedidoCompraReportUtils
	{
		/// <summary>
		/// The order's Empresa must be loaded, because its Id is read directly.
		/// </summary>
		public static void PrintPedidoCompraTab(System.Web.UI.Page page, String tabId, PelnoDex.Domain.Entities.Operacao.Compra.PedidoCompraVO pedidoCompra)
		{
			// montar parâmetros
			Dictionary<String, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
			// These keys must match the parameter names defined in report 180.
			parameters.Add("cEmpresa", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(pedidoCompra.Empresa.Id) });
			parameters.Add("cPedidoCompra", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(pedidoCompra.Id) });

			// carregar relatório
			RelatorioVO relatorio = PelnoDex.Core.Repository.RelatoriosById[180];

			// chamar método de impressão padrão
			ReportUtils.PrintReportTab(page, tabId, "Pedido de Compra - " + pedidoCompra.Id, relatorio, parameters, true, false, null, null, null);
		}
	}
}
