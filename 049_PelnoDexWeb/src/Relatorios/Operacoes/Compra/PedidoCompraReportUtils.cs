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

namespace PelnoDex.Web.Relatorios.Operacoes.Compra
{
	/// <summary>
	/// Prints purchase orders.
	/// </summary>
	public static class PedidoCompraReportUtils
	{
		/// <summary>
		/// Opens the purchase order in a tab using the report with fixed id 180. The keys cEmpresa
		/// and cPedidoCompra must match the template's parameter names. An id missing from
		/// RelatoriosById makes the lookup throw before anything opens.
		/// </summary>
		public static void PrintPedidoCompraTab(System.Web.UI.Page page, String tabId, PelnoDex.Domain.Entities.Operacao.Compra.PedidoCompraVO pedidoCompra)
		{
			// montar parâmetros
			Dictionary<String, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
			parameters.Add("cEmpresa", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(pedidoCompra.Empresa.Id) });
			parameters.Add("cPedidoCompra", new ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(pedidoCompra.Id) });

			// carregar relatório
			RelatorioVO relatorio = PelnoDex.Core.Repository.RelatoriosById[180];

			// chamar método de impressão padrão
			ReportUtils.PrintReportTab(page, tabId, "Pedido de Compra - " + pedidoCompra.Id, relatorio, parameters, true, false, null, null, null);
		}
	}
}
