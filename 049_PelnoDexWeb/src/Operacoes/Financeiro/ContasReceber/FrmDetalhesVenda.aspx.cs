/*
 * Shows the details of one sale. Page_Load decrypts the sale key from the query string, loads the
 * sale and then its linked Atendimento, and copies the date, totals, codes, seller and customer
 * into form fields. The item grid is driven by two callbacks registered in Page_Load:
 * GridProdutos_FrmLoad defines its columns and order, and GridProdutos_PrepareGridFilters
 * restricts it to the record's items. The record is loaded only on the first request. The grid
 * filter instead reads the record key from hiddenAtendimentoPrimaryKey, so it also works on
 * postbacks.
 */
using System;
using System.Collections.Specialized;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using PelnoDex.Web.UI.Entity.Controls.Utils;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber
{
	public partial class FrmDetalhesVenda : PelnoDex.Web.Gui.Web.Pages.WPGenerica
	{
		/// <summary>
		/// Set only on the first request, from the sale's linked Atendimento. It is empty on
		/// postbacks.
		/// </summary>
		public string AtendimentoPrimaryKey { get; set; }

		protected AtendimentoVO Atendimento { get; set; }

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);
			NameValueCollection request = this.Page.Request.QueryString;
			// The cVenda query value is stored decrypted in a hidden field, and the first-request
			// query below reads it back from there.
			this.hiddenVendaPrimaryKey.StatelessValue = EncryptUtils.Decrypt(request["cVenda"]);

			this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
			this.gridProdutos.PrepareGrid += new ConsultaEventHandler(GridProdutos_FrmLoad);
			// The grid receives the page's HiddenPreFilters control, alongside the filters built
			// in GridProdutos_PrepareGridFilters.
			this.gridProdutos.HiddenPreFilters = this.HiddenPreFilters;
			this.gridProdutos.PrepareGridFilters += new Action(this.GridProdutos_PrepareGridFilters);

			// Serves only as the target of the binding expressions below. Its values are never
			// read.
			AtendimentoVO entityInstance = new AtendimentoVO();

			#region Setando as colunas dos controles

			this.txtDataEmissao.SetDataColumn(() => entityInstance.DataHora);
			this.txtValorTotalBruto.SetDataColumn(() => entityInstance.ValorTotalBruto);
			this.txtValorTotalDesconto.SetDataColumn(() => entityInstance.DescontoValor);
			this.txtValorTotalLiquido.SetDataColumn(() => entityInstance.ValorTotalLiquido);
			this.txtCodAtendimento.SetDataColumn(() => entityInstance.Id);

			// A separate VendaVO provides the binding targets for the two sale code fields.
			VendaVO venda = new VendaVO();
			this.txtCodPreVenda.SetDataColumn(() => venda.Id);
			this.txtCodVenda.SetDataColumn(() => venda.PreVendaOrigem.Id);

			#region Consulta de Vendedor

			// The seller search field shows its description in txtVendedorDescricao and opens the
			// seller page for lookups. The customer field below is wired the same way, with the
			// shared trigger and special-key handlers.
			this.txtVendedor.SetDataColumn(() => entityInstance.Vendedor);
			this.txtVendedor.DefaultTextControl = this.txtVendedorDescricao;
			this.txtVendedor.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_Vendedor.aspx";
			this.txtVendedor.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
			this.txtVendedor.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

			#endregion

			#region Consulta de cliente

			this.txtCliente.SetDataColumn(() => entityInstance.Cliente);
			this.txtCliente.DefaultTextControl = this.txtClienteDescricao;
			this.txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
			this.txtCliente.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
			this.txtCliente.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

			#endregion

			#endregion

			// Data is fetched only on the initial request. On postbacks Atendimento and
			// AtendimentoPrimaryKey stay unset, and the grid relies on the hidden key field.
			if (!this.IsPostBack)
			{
				VendaVO vendaCriteria = new VendaVO();

				// Fetches the sale by its decrypted key, selecting only Id, PreVendaOrigem and
				// Atendimento. The next line reads Atendimento.PrimaryKey, so the sale must have a
				// linked record.
				VendaVO venda2 = EntityUtils.GetEntityByCriteria(vendaCriteria,
					ExpressionList.New
					(
						() => vendaCriteria.Id,
						() => vendaCriteria.PreVendaOrigem,
						() => vendaCriteria.Atendimento
					),
					DetachedCriteria.NewFromKeys(vendaCriteria,
						hiddenVendaPrimaryKey.StatelessValue.ToString()));
				this.AtendimentoPrimaryKey = venda2.Atendimento.PrimaryKey;

				AtendimentoVO atendimentoCriteria = new AtendimentoVO();
				// Loads the Atendimento with only the listed columns. These are the values
				// LoadVenda later shows.
				this.Atendimento = EntityUtils.GetEntityByCriteria(atendimentoCriteria,
					ExpressionList.New
					(
						() => atendimentoCriteria.Id,
						() => atendimentoCriteria.Empresa.Id,
						() => atendimentoCriteria.Vendedor.Id,
						() => atendimentoCriteria.Cliente.Id,
						() => atendimentoCriteria.DataHora,
						() => atendimentoCriteria.ValorTotalBruto,
						() => atendimentoCriteria.DescontoValor,
						() => atendimentoCriteria.ValorTotalLiquido
						),
					DetachedCriteria.NewFromKeys(atendimentoCriteria,
						this.AtendimentoPrimaryKey));

				// The hidden key is filled only when it is empty, so a value already present is
				// kept.
				if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenAtendimentoPrimaryKey
					.StatelessValue)))
				{
					hiddenAtendimentoPrimaryKey.StatelessValue = Atendimento.PrimaryKey;
				}

				LoadVenda(this.Atendimento, venda2);
			}
		}

		/// <summary>
		/// Copies the loaded values into the form. The seller and customer fields get filled
		/// entities through SearchEntity. The pre-sale code is set only when the sale has a
		/// PreVendaOrigem, so otherwise that field stays blank.
		/// </summary>
		private void LoadVenda(AtendimentoVO atendimento, VendaVO venda)
		{
			this.txtVendedor.SearchEntity(EntityUtils.FillEntity(atendimento.Vendedor));
			this.txtCliente.SearchEntity(EntityUtils.FillEntity(atendimento.Cliente));

			this.txtDataEmissao.SetValue(atendimento.DataHora);
			this.txtValorTotalBruto.SetValue(atendimento.ValorTotalBruto);
			this.txtValorTotalDesconto.SetValue(atendimento.DescontoValor);
			this.txtValorTotalLiquido.SetValue(atendimento.ValorTotalLiquido);
			this.txtCodAtendimento.SetValue(atendimento.Id);
			this.txtCodVenda.SetValue(venda.Id);
			if (venda.PreVendaOrigem != null)
			{
				this.txtCodPreVenda.SetValue(venda.PreVendaOrigem.Id);
			}
		}

		#region Atendimento - Lista de itens

		/// <summary>
		/// Runs when the grid prepares its filters. If the hidden key is empty, no pre-filters are
		/// added. Otherwise only items whose record Id and company Id match the key, and whose
		/// Estado is Valido, are kept.
		/// </summary>
		private void GridProdutos_PrepareGridFilters()
		{
			AtendimentoItemVO entityInstance = new AtendimentoItemVO();
			// Filtrar os itens pelo atendimento selecionado

			if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenAtendimentoPrimaryKey
				.StatelessValue)))
			{
				// Replaces the Atendimento property with an entity holding just the key. The
				// filter values Id and Empresa.Id are read from it.
				this.Atendimento = new AtendimentoVO();
				ManagedEntityUtils.SetPrimaryKey(this.Atendimento, FormaterUtils.FormatString(hiddenAtendimentoPrimaryKey
				.StatelessValue));
				gridProdutos.AddPreFilter(() => entityInstance.Atendimento.Id,
					this.Atendimento.Id, true);
				gridProdutos.AddPreFilter(() => entityInstance.Atendimento.Empresa.Id,
					this.Atendimento.Empresa.Id, true);
				gridProdutos.AddPreFilter(() => entityInstance.Estado,
					AtendimentoItemEstadoEnum.Valido, true);
			}
		}

		/// <summary>
		/// Sets up the item grid. It loads automatically, without pagination and with the footer
		/// hidden, and rows are ordered by item Id.
		/// </summary>
		private void GridProdutos_FrmLoad(ConsultaEventArgs args)
		{
			AtendimentoItemVO entityInstance = new AtendimentoItemVO();

			args.GridPanel.SearchConfig.Title = "";
			args.GridPanel.SearchConfig.EntityInstance = entityInstance;
			args.GridPanel.EntityType = entityInstance.GetType();
			args.GridPanel.StorePrimary.AutoLoad = true;
			args.GridPanel.HasPagination = false;

			args.GridPanel.SearchConfig.Order = OrderBy.NewList(
				() => entityInstance.Id
			);

			args.GridPanel.FooterToolBar.Visible = false;

			// Five columns follow, with widths 15, 35, 35, 15 and 15. The quantity uses a flexible
			// decimal renderer, and price and total use the text renderer.
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData
			{
				Sortable = true,
				Header = "Código",
				Width = 15,
				Renderer = new Web.UI.Rendering.IntegerRenderer()
			});

			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData
			{
				Sortable = true,
				Header = "Descrição",
				Width = 35,
				Renderer = new Web.UI.Rendering.TextRenderer()
			});

			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData
			{
				Sortable = true,
				Header = "Quantidade",
				Alignment = Ext.Net.Alignment.Left,
				Width = 35,
				Renderer = new Web.UI.Rendering.DecimalFlexRenderer()
			});

			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoVenda, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData
			{
				Sortable = true, Alignment = Ext.Net.Alignment.Left,
				Header = "Preço Venda",
				Width = 15,
				Renderer = new Web.UI.Rendering.TextRenderer()
			});

			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData
			{
				Sortable = true, Alignment = Ext.Net.Alignment.Left,
				Header = "Total",
				Width = 15,
				Renderer = new Web.UI.Rendering.TextRenderer()
			});

		}
		#endregion
	}
}
