/*
 * Lists the latest movement of each kind for one product packaging and the logged-in company: own
 * invoice, sale and supplier invoice. The packaging is chosen by the encrypted PrimaryKey query
 * string. Instead of a query-driven store, the grid gets its rows from GridPanel_FillDataCustom.
 * That method runs three separate queries and maps each result into a
 * WidgetEmbalagemUltimasMovimentacoesVC row. GridConsultaPrepareGrid declares the six bold columns
 * that read those rows, and the store loads by itself with no paging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Widget.Produto;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Enum;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Widget.Produto {
public partial class Widget_EmbalagemUltimasMovimentacoes : WPGenerica {
	protected override void OnPreInit(EventArgs e) {
		base.OnPreInit(e);
		// Locking-grid setup runs in PreInit, ahead of Page_Load where the grid's events are
		// wired. It is called statically with the HTTP context, not on the grid instance.
		UcGridPanel.SetLockingGridView(Context);
	}

	#region Methods

	protected override void Page_Load(object sender, EventArgs e) {
		base.Page_Load(sender, e);

		GridPanel.PrepareGrid += GridConsultaPrepareGrid;

		// FillDataCustom supplies the grid's data, so the columns set in PrepareGrid bind to the
		// in-memory rows built below.
		GridPanel.FillDataCustom += GridPanel_FillDataCustom;
		// The store's client-side Load handler is the script built by ExtHelper for this grid's
		// ClientID, so it runs each time rows arrive in the browser.
		GridPanel.StorePrimary.Listeners.Load.Handler = ExtHelper.WidgetSetBoldLastRow(GridPanel.ClientID);

		GridPanel.PagingToolbar.Visible = false;
	}

	private List<IEntity> GridPanel_FillDataCustom() {
		var PrimaryKeyCrypt = EncryptUtils.Decrypt(this.Request.QueryString["PrimaryKey"]);
		// Every query below is limited to the company of the current session, so the same
		// packaging can show different movements for different companies.
		EmpresaVW empresa = PageUtils.GetEmpresaVWLogada(Page);

		var produtoEmbalagem = new ProdutoEmbalagemVO();
		// Only Id is selected, because the packaging is used just as a filter value in the three
		// queries.
		produtoEmbalagem = produtoEmbalagem.GetEntityByCriteria(ExpressionList.New(() => produtoEmbalagem.Id),
			DetachedCriteria.NewFromKeys(produtoEmbalagem, PrimaryKeyCrypt));

		var lista = new List<WidgetEmbalagemUltimasMovimentacoesVC>();

		var notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();
		// Each query sorts by date descending, and FirstOrDefault keeps the newest item. It
		// returns null when the packaging has no such movement for this company.
		notaFiscalPropriaItem = notaFiscalPropriaItem.GetAll(ExpressionList.New(
				() => notaFiscalPropriaItem.CodigoProduto,
				() => notaFiscalPropriaItem.Quantidade,
				() => notaFiscalPropriaItem.NotaFiscalPropria.DataEmissao,
				() => notaFiscalPropriaItem.NotaFiscalPropria.DestinatarioPessoa.NomeRazao),
			DetachedCriteria.New(
				() => notaFiscalPropriaItem.ProdutoEmbalagem.Id == produtoEmbalagem.Id,
				() => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id == empresa.Id),
			OrderByDesc.New(() => notaFiscalPropriaItem.NotaFiscalPropria.DataEmissao),
			1).FirstOrDefault();

		// The row is added even when no invoice is found. Tipo stays as a label and the other
		// fields stay unset, so the grid always shows one row per movement kind, in a fixed order.
		var ultimaMovimentacao = new WidgetEmbalagemUltimasMovimentacoesVC();
		ultimaMovimentacao.Tipo = "NF Própria";
		if (notaFiscalPropriaItem != null) {
			ultimaMovimentacao.Codigo = notaFiscalPropriaItem.CodigoProduto;
            ultimaMovimentacao.Numero = notaFiscalPropriaItem.NotaFiscalPropria.Numero;
			ultimaMovimentacao.Nome = notaFiscalPropriaItem.NotaFiscalPropria.DestinatarioPessoa.NomeRazao;
			ultimaMovimentacao.Quantidade = notaFiscalPropriaItem.Quantidade;
			ultimaMovimentacao.Data = notaFiscalPropriaItem.NotaFiscalPropria.DataEmissao;
		}
		lista.Add(ultimaMovimentacao);

		var vendaItem = new VendaItemVW();
		vendaItem = vendaItem.GetAll(ExpressionList.New(
				() => vendaItem.Quantidade,
				() => vendaItem.Venda.Data,
				() => vendaItem.Atendimento.Cliente.Pessoa.NomeRazao),
			DetachedCriteria.New(
				() => vendaItem.ProdutoEmbalagem.Id == produtoEmbalagem.Id,
				() => vendaItem.Venda.Empresa.Id == empresa.Id),
			OrderByDesc.New(() => vendaItem.Venda.Data),
			1).FirstOrDefault();

		ultimaMovimentacao = new WidgetEmbalagemUltimasMovimentacoesVC();
		ultimaMovimentacao.Tipo = "Venda";
		if (vendaItem != null) {
			// A sale has no invoice number or product code here: the sale Id fills Numero, and
			// Codigo is left unset.
			ultimaMovimentacao.Numero = vendaItem.Venda.Id;
			ultimaMovimentacao.Nome = vendaItem.Atendimento.Cliente.Pessoa.NomeRazao;
			ultimaMovimentacao.Quantidade = vendaItem.Quantidade;
			ultimaMovimentacao.Data = vendaItem.Venda.Data;
		}
		lista.Add(ultimaMovimentacao);

		var notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
		notaFiscalFornecedorItem = notaFiscalFornecedorItem.GetAll(ExpressionList.New(
				() => notaFiscalFornecedorItem.Quantidade,
				() => notaFiscalFornecedorItem.CodigoProduto,
				() => notaFiscalFornecedorItem.NotaFiscalFornecedor.DataEmissao,
				() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.NomeRazao),
			DetachedCriteria.New(
				() => notaFiscalFornecedorItem.ProdutoEmbalagem.Id == produtoEmbalagem.Id,
				() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id == empresa.Id),
			OrderByDesc.New(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.DataEmissao),
			1).FirstOrDefault();

		ultimaMovimentacao = new WidgetEmbalagemUltimasMovimentacoesVC();
		ultimaMovimentacao.Tipo = "NF Fornecedor";
		if (notaFiscalFornecedorItem != null) {
			ultimaMovimentacao.Codigo = notaFiscalFornecedorItem.CodigoProduto;
			ultimaMovimentacao.Numero = notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero;
			ultimaMovimentacao.Nome = notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.NomeRazao;
			ultimaMovimentacao.Quantidade = notaFiscalFornecedorItem.Quantidade;
			ultimaMovimentacao.Data = notaFiscalFornecedorItem.NotaFiscalFornecedor.DataEmissao;
		}
		lista.Add(ultimaMovimentacao);

		// A fourth row with no fields set always closes the list, so the grid receives exactly
		// four rows.
		ultimaMovimentacao = new WidgetEmbalagemUltimasMovimentacoesVC();
		lista.Add(ultimaMovimentacao);

		// The typed list is copied into a List<IEntity> because that is the return type
		// FillDataCustom handlers must produce.
		return new List<IEntity>(lista);
	}

	/// <summary>
	///     Método que irá preparar a grid principal
	/// </summary>
	private void GridConsultaPrepareGrid(ConsultaEventArgs args) {
		var entityInstance = new WidgetEmbalagemUltimasMovimentacoesVC();
		args.GridPanel.SearchConfig.EntityInstance = entityInstance;
		args.GridPanel.EntityType = entityInstance.GetType();
		// AutoLoad makes the store fetch as soon as the grid renders. With pagination off and the
		// paging toolbar hidden in Page_Load, all four rows appear together.
		args.GridPanel.StorePrimary.AutoLoad = true;
		args.GridPanel.HasPagination = false;

		// Every column uses the same 11-point bold CustomTextRenderer and changes only the inner
		// formatter to suit its data type.
		args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Tipo, new ColumnMetaData {
			Alignment = Alignment.Center,
			Header = " ",
			Width = 120,
			Renderer = new CustomTextRenderer {
				FontSize = 11m,
				FontWeight = FontWeight.Bold,
				TextRenderer = new TextRenderer()
			},
		});

		// Codigo goes through IntegerRenderer. The sale row never sets it.
		args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Codigo, new ColumnMetaData {
			Alignment = Alignment.Center,
			Header = "Ref. For.",
			Width = 80,
			Renderer = new CustomTextRenderer {
				FontSize = 11m,
				FontWeight = FontWeight.Bold,
				TextRenderer = new IntegerRenderer()
			},
		});

		args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Numero, new ColumnMetaData {
			Alignment = Alignment.Center,
			Header = "Número",
			Width = 80,
			Renderer = new CustomTextRenderer {
				FontSize = 11m,
				FontWeight = FontWeight.Bold,
				TextRenderer = new TextRenderer()
			},
		});

		// Quantities use DecimalOrIntegerRenderer, the same formatter the stock widget uses for
		// its stock column.
		args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Quantidade, new ColumnMetaData {
			Alignment = Alignment.Left,
			Header = "Qtd",
			Width = 80,
			Renderer = new CustomTextRenderer {
				FontSize = 11m,
				FontWeight = FontWeight.Bold,
				TextRenderer = new DecimalOrIntegerRenderer()
             }
         });

		args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Data, new ColumnMetaData {
			Alignment = Alignment.Left,
			Header = "Data",
			Width = 100,
			Renderer = new CustomTextRenderer {
				FontSize = 11m,
				FontWeight = FontWeight.Bold,
				TextRenderer = new DateRenderer()
             }
         });

		args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Nome, new ColumnMetaData {
			Alignment = Alignment.Center,
			Header = "Nome",
			Width = 200,
			Renderer = new CustomTextRenderer {
				FontSize = 11m,
				FontWeight = FontWeight.Bold,
				TextRenderer = new TextRenderer()
			},
		});
	}
	#endregion Methods
}
}
