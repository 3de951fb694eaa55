/*
 * Shows the stock of one product packaging for each company in a grid with no paging, plus a total
 * label. The packaging is chosen by the encrypted PrimaryKey query-string value. Page_Load
 * attaches two grid events. The filter handler resolves the packaging, pins a pre-filter on it and
 * fills the total. The prepare handler declares the ProdutoEstoqueVO columns.
 * EstoqueBulletRenderer and EstoqueAtualRenderer choose an icon and a text color for each row from
 * the sign of its stock value.
 */
using System;
using System.Drawing;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using Renderer = PelnoDex.Web.UI.Rendering.Renderer;

namespace PelnoDex.Web.Widget.Produto {
	public partial class Widget_EmbalagemEstoqueEmpresa : WPGenerica {
		#region Methods

		protected override void Page_Load(object sender, EventArgs e) {
			base.Page_Load(sender, e);

			GridPanel.PrepareGrid += this.GridConsultaPrepareGrid;
			GridPanel.PrepareGridFiltersNotPostBack += this.GridConsulta_PrepareGridFiltersNotPostBack;
			this.GridPanel.HiddenPreFilters = HiddenPreFilters;

			GridPanel.PagingToolbar.Visible = false;
		}

		private void GridConsulta_PrepareGridFiltersNotPostBack() {
			// The decrypted query-string value supplies the key values that NewFromKeys matches
			// against ProdutoEmbalagemVO. Only Id is selected, because nothing else about the
			// packaging is used here.
			var PrimaryKeyCrypt = EncryptUtils.Decrypt(this.Request.QueryString["PrimaryKey"]);

			var produtoEmbalagem = new ProdutoEmbalagemVO();
			produtoEmbalagem = produtoEmbalagem.GetEntityByCriteria(ExpressionList.New(() => produtoEmbalagem.Id),
					DetachedCriteria.NewFromKeys(produtoEmbalagem, PrimaryKeyCrypt));

			var produtoEstoque = new ProdutoEstoqueVO();
			// This ProdutoEstoqueVO instance only names the filtered property path. The pre-filter
			// limits the grid to stock rows whose packaging Id equals the one just loaded.
			this.GridPanel.AddPreFilter(() => produtoEstoque.ProdutoEmbalagem.Id, produtoEmbalagem.Id, true);

			// The total comes from ProdutoBusiness for the whole packaging rather than being
			// summed from the grid rows.
			this.lblTotal.Text = FormaterUtils.FormatDecimal(ProdutoBusiness.GetEstoqueTotal(produtoEmbalagem));
		}

		/// <summary>
		///     Método que irá preparar a grid principal
		/// </summary>
		private void GridConsultaPrepareGrid(ConsultaEventArgs args) {
			// Rows appear in one unpaged list. The first and third columns both bind EstoqueAtual:
			// one shows it as an icon, the other as colored text.
			var entityInstance = new ProdutoEstoqueVO();
			args.GridPanel.SearchConfig.EntityInstance = entityInstance;
			args.GridPanel.EntityType = entityInstance.GetType();
			args.GridPanel.HasPagination = false;

			args.GridPanel.Disabled = true;

			// col bullet
			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.EstoqueAtual, new ColumnMetaData {
				Header = "",
				Fixed = true,
				Width = 25,
				Renderer = new DelegateRenderer<decimal>(EstoqueBulletRenderer),
				Alignment = Alignment.Right,
			});

			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Empresa.Id, new ColumnMetaData {
				Alignment = Alignment.Center,
				Header = "Empresa",
				Width = 30,
				Renderer = new IntegerRenderer()
			});

			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.EstoqueAtual, new ColumnMetaData {
				Header = "Estoque",
				Width = 50,
				Renderer = new DelegateRenderer<decimal>(EstoqueAtualRenderer),
				Alignment = Alignment.Left,
			});
		}

		private Renderer EstoqueBulletRenderer(decimal estoqueAtual) {
			Renderer renderer;

			// Only positive stock gets the blue icon; zero and negative values both fall through
			// to the red one.
			if (estoqueAtual > 0) {
				renderer = new ImageRenderer {
					ImageClass = "css-class-icon-BlueCircle",
					Renderer = new EmptyRenderer()
				};
			}
			else
				renderer = new ImageRenderer {
					ImageClass = "css-class-icon-RedCircle",
					Renderer = new EmptyRenderer()
				};

			return renderer;
		}

		/// <param name="estoqueAtual">Estoque que se deseja fazer a validação do valor definido para exibir o estoque em azul(positivo), vermelho(negativo), ou preta(zero)</param>
		public Renderer EstoqueAtualRenderer(decimal estoqueAtual) {
			// For example, 5 is drawn in blue and -2 in red. 0 gets no Color, so the renderer's
			// default color applies; unlike the bullet column, zero is not shown red.
			if (estoqueAtual > 0) {
				return new CustomTextRenderer {
					TextRenderer = new DecimalOrIntegerRenderer(),
					Color = ColorTranslator.FromHtml("#3366cc")
				};
			}
			if (estoqueAtual < 0) {
				return new CustomTextRenderer {
					TextRenderer = new DecimalOrIntegerRenderer(),
					Color = ColorTranslator.FromHtml("#cc3333")
				};
			}

			return new CustomTextRenderer {
				TextRenderer = new DecimalOrIntegerRenderer()
			};
		}
		#endregion Methods
	}
}
