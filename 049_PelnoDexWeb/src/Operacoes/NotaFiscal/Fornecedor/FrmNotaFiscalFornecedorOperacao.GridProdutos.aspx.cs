/*
 * Sets up the grid of product items on the supplier invoice page, and builds the filters for the
 * grid of items that are not registered yet. gridProdutos_FrmLoad prepares the grid from a
 * NotaFiscalFornecedorItemVW template. The grid does not load by itself, has no paging, is ordered
 * by Id and has its footer hidden. Its first column turns a boolean flag into an icon through
 * ProdutoNovoCadastradoRenderer. gridProdutosNaoCadastrados_PrepareGridFilters reads the invoice
 * key from a hidden field and rebuilds the page's NotaFiscalFornecedor from it. It then adds one
 * prefilter per invoice field, so the second grid is limited to that invoice.
 */
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.UI.Entity.Controls.Utils;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
	public partial class FrmNotaFiscalFornecedorOperacao : WPGenerica
	{
		#region -- Eventos --
		/// <summary>
		/// Each column is named by a lambda over entityInstance, which gives a property path such
		/// as ProdutoEmbalagem.Descricao. The same instance is also set as EntityInstance, and its
		/// runtime type as EntityType, so the paths and the grid's entity type come from one
		/// object.
		/// </summary>
		private void gridProdutos_FrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
		{
			var entityInstance = new NotaFiscalFornecedorItemVW();
			args.GridPanel.SearchConfig.Title = "";

			args.GridPanel.SearchConfig.EntityInstance = entityInstance;
			args.GridPanel.EntityType = entityInstance.GetType();
			// With AutoLoad off, the store stays empty when the grid is created until something
			// loads it explicitly.
			args.GridPanel.StorePrimary.AutoLoad = false;
			// Without pagination all rows come back as a single page, which is why the footer
			// toolbar, where a pager would sit, is hidden two lines below.
			args.GridPanel.HasPagination = false;
			args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
			args.GridPanel.FooterToolBar.Hide();
			// Descrição is the only column added below without Fixed = true. Pointing
			// AutoExpandColumn at its attribute makes it the column that takes up the spare grid
			// width.
			args.GridPanel.SearchConfig.AutoExpandColumn = ManagedEntityUtils
				.GetColumnAttribute(() => entityInstance.ProdutoEmbalagem.Descricao);

			// Unlike the other columns, this one is added directly on SearchConfig with a
			// DelegateRenderer<bool>. That renderer calls ProdutoNovoCadastradoRenderer with each
			// row's IsCadastradoImportacaoXml value to pick the renderer for that cell. Its header
			// is empty and it is 25 wide, so it holds only the icon.
			args.GridPanel.SearchConfig.AddColumn(
				() => entityInstance.ProdutoEmbalagem.Produto.IsCadastradoImportacaoXml,
				new ColumnMetaData
				{
					Header = "",
					Fixed = true,
					Width = 25,
					Renderer = new DelegateRenderer<bool>(ProdutoNovoCadastradoRenderer),
					Alignment = Ext.Net.Alignment.Right
				});


			// Each call below binds one column to a property path and passes its header, width,
			// renderer and alignment in a ColumnMetaData.
			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.Id,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "Código", Width = 80, Renderer = new IntegerRenderer() });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.nItem,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "nItem", Width = 80, Renderer = new IntegerRenderer() });

			// The Ref. column shows CodigoProduto with IntegerRenderer, like the Código and nItem
			// columns.
			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.CodigoProduto,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "Ref.", Width = 80, Renderer = new IntegerRenderer() });

			// Related entities such as Cfop and the CST entries are shown by their Id, formatted
			// with TextRenderer rather than IntegerRenderer.
			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.Cfop.Id,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "CFOP", Width = 50, Renderer = new TextRenderer() });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.Ean,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "Ean", Width = 100, Renderer = new TextRenderer() });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.ProdutoEmbalagem.Id,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "Embalagem", Width = 80, Renderer = new IntegerRenderer() });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.ProdutoEmbalagem.Descricao,
				new ColumnMetaData { Sortable = true, Header = "Descrição", Width = 350, Renderer = new TextRenderer() });

			// No Renderer is set for UN, unlike the columns around it.
			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.ProdutoEmbalagem.ProdutoUnidade.Sigla,
				new ColumnMetaData { Fixed = true, Sortable = true, Header = "UN", Width = 35 });

			// Money, quantity and percentage columns use DecimalFlexRenderer and are
			// right-aligned.
			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.ValorUnitarioBruto,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "Valor Un.", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.Quantidade,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "Qtde", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.ValorTotalLiquido,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "Total", Width = 100, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Right });

			// The ICMS columns run CST, percentage, base, value and relieved value, then the ST
			// percentage, base and value, and then FCP ST. The PIS, COFINS and IPI groups after
			// them each run CST, percentage, base and value.
			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.CstIcms.Id,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "CST ICMS", Width = 80, Renderer = new TextRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.IcmsPercentual,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "ICMS(%)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.BaseCalculoIcms,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "Base ICMS", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.IcmsValor,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "ICMS(R$)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.IcmsDesoneradoValor,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "ICMS Deson.", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.IcmsStPercentual,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "ICMS ST(%)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig, 
				() => entityInstance.BaseCalculoIcmsSt,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "Base ICMS ST", Width = 100, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.IcmsStValor,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "ICMS ST(R$)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.FcpStValor,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "FCP ST(R$)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.CstPis.Id,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "CST PIS", Width = 80, Renderer = new TextRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.PisPercentual,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "PIS(%)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.BaseCalculoPis,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "Base PIS", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.PisValor,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "PIS(R$)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.CstCofins.Id,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "CST COFINS", Width = 80, Renderer = new TextRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig, 
				() => entityInstance.CofinsPercentual,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "COFINS(%)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.BaseCalculoCofins,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "Base COFINS", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.CofinsValor,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "COFINS(R$)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.CstIpi.Id,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "CST IPI", Width = 80, Renderer = new TextRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.IpiPercentual,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "IPI(%)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.BaseCalculoIpi,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "Base IPI", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Right });

			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig,
				() => entityInstance.IpiValor,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "IPI(R$)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Right });

			// This rule is read through ProdutoEmbalagem, so it is the packaging's tax rule and
			// not a field of the item. No Renderer is set for this column.
			ControlUtils.AddColumn(
				args.GridPanel.SearchConfig, 
				() => entityInstance.ProdutoEmbalagem.RegraTributaria.Id,
				new ColumnMetaData { Sortable = true, Fixed = true, Header = "Regra Trib", Width = 80, Alignment = Ext.Net.Alignment.Right });
		}

		/// <summary>
		/// Gives a renderer for each cell value. When the flag is true it returns an ImageRenderer
		/// carrying the icon CSS class, with an EmptyRenderer nested inside for the value. When the
		/// flag is false it returns a bare EmptyRenderer, so the cell stays blank.
		/// </summary>
		public static Renderer ProdutoNovoCadastradoRenderer(bool isCadastradoImportacaoXml)
		{
			if (isCadastradoImportacaoXml)
				return new ImageRenderer
				{
					ImageClass = "css-class-icon-BlueCircle",
					Renderer = new EmptyRenderer()
				};
			else
				return new EmptyRenderer();
		}

		/// <summary>
		/// Adds prefilters only when the hidden field holds a non-empty invoice key. If the key is
		/// empty, the method returns without adding any filter and leaves NotaFiscalFornecedor
		/// untouched.
		/// </summary>
		private void gridProdutosNaoCadastrados_PrepareGridFilters()
		{
			var entityInstance = new NotaFiscalFornecedorItemNaoCadastradoVO();

			// FormatString turns the hidden field's StatelessValue into a string before the
			// emptiness check. The same conversion is repeated when the key is applied below.
			if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue)))
			{
				// This replaces the page's NotaFiscalFornecedor with a new object on each call
				// where a key is present. Any other code reading that property then sees this
				// rebuilt invoice.
				this.NotaFiscalFornecedor = new NotaFiscalFornecedorVO();

				// Only the primary key is set on the new object. The five values read by the
				// prefilters below are taken from it right after this call, so they depend on
				// SetPrimaryKey filling them from the key string.
				ManagedEntityUtils.SetPrimaryKey<NotaFiscalFornecedorVO>(
					this.NotaFiscalFornecedor,
					FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue));

				// Each prefilter matches one invoice value (company, person, model, series,
				// number) against the same path under the item's NotaFiscalFornecedor. Together
				// they limit the grid to the items of the invoice named by the hidden key.
				this.gridProdutosNaoCadastrados.AddPreFilter(
					() => entityInstance.NotaFiscalFornecedor.Empresa.Id,
					this.NotaFiscalFornecedor.Empresa.Id,
					true);

				this.gridProdutosNaoCadastrados.AddPreFilter(
					() => entityInstance.NotaFiscalFornecedor.Pessoa.Id,
					this.NotaFiscalFornecedor.Pessoa.Id,
					true);

				this.gridProdutosNaoCadastrados.AddPreFilter(
					() => entityInstance.NotaFiscalFornecedor.Modelo.Id,
					this.NotaFiscalFornecedor.Modelo.Id,
					true);

				// Serie and Numero are compared as plain values, while company, person and model
				// are compared through their Id.
				this.gridProdutosNaoCadastrados.AddPreFilter(
					() => entityInstance.NotaFiscalFornecedor.Serie,
					this.NotaFiscalFornecedor.Serie,
					true);

				this.gridProdutosNaoCadastrados.AddPreFilter(
					() => entityInstance.NotaFiscalFornecedor.Numero,
					this.NotaFiscalFornecedor.Numero,
					true);
			}
		}
		#endregion -- Eventos --
	}
}
