/*
 * Shows, in a modal dialog, the items of a sale that carry a discount, as a read-only grid.
 * Detalhar builds the form for a sale and shows it over the main window. Construction builds the
 * columns only. Rows are fetched in the Shown handler wired in the designer, through a background
 * task that calls VendaBusiness.GetVendaItensComDesconto. Any failure during loading reports
 * itself, if not a cancellation, and closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Util.Lib;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Helpers;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;

namespace PelnoDex.PDV.Forms.Consultas.Venda
{
	public partial class FrmDetalhaItemComDesconto : FrmDialog
	{
		#region Field(s)

		/// <summary>
		/// Set only by the sale overload. The parameterless constructor leaves it null, and that
		/// null is what the Shown handler would pass to the loader.
		/// </summary>
		private readonly VendaVO venda;
		private PDataGridView dataGrid;

		#endregion

		#region Metodo(s) Estatico(s)

		public static void Detalhar(VendaVO venda)
		{
			// The using block disposes the form once ShowDialog returns.
			using (var frmConsultaItensComDesconto = new FrmDetalhaItemComDesconto(venda))
			{
				frmConsultaItensComDesconto.ShowDialog(Global.FrmMain);
			}
		}

		#endregion;

		public FrmDetalhaItemComDesconto()
		{
			InitializeComponent();
			InitComponent();
		}

		public FrmDetalhaItemComDesconto(VendaVO venda)
			: this()
		{
			// Assigned after this() has already run InitializeComponent and InitComponent. That
			// order is acceptable only because nothing reads venda until the Shown event.
			this.venda = venda;
		}

		private void InitComponent()
		{
			Title = "Item(s) de Venda com Desconto";
			Width = 900;
			Height = 402;

			// Builds a font from the form's own font with Regular style.
			dataGrid.Font = new Font(Font, FontStyle.Regular);

			ConfigureDataGrid();
		}

		private void ConfigureDataGrid()
		{
			dataGrid.ConfigureDefaultAttributes();

			FontSizeHelper.SetDefaultFontSize(dataGrid, FontStyle.Regular);

			// Adiciona as colunas do datagrid
			var dataVenda = new VendaItemComDescontoVW();
			// The property name taken from the expression is used as both DataPropertyName and
			// Name, so each column binds to the matching VendaItemComDescontoVW property once
			// DataSource is set.
			string colName = dataGrid.GetColumnName(() => dataVenda.ProdutoId);
			var column = new DataGridViewTextBoxColumn
			{
				DataPropertyName = colName,
				Name = colName,
				HeaderText = "Produto",
				AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells
			};
			dataGrid.Columns.Add(column);

			colName = dataGrid.GetColumnName(() => dataVenda.Ean);
			column = new DataGridViewTextBoxColumn
			{
				DataPropertyName = colName,
				Name = colName,
				HeaderText = "EAN",
				AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells
			};
			dataGrid.Columns.Add(column);

			colName = dataGrid.GetColumnName(() => dataVenda.ProdutoDescricao);
			column = new DataGridViewTextBoxColumn
			{
				DataPropertyName = colName,
				Name = colName,
				HeaderText = "Descrição",
				AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
			};
			// The only Fill column, so the description absorbs whatever width the AllCells and
			// fixed 85-pixel columns leave.
			dataGrid.Columns.Add(column);

			colName = dataGrid.GetColumnName(() => dataVenda.TipoDescricao);
			column = new DataGridViewTextBoxColumn
			{
				DataPropertyName = colName,
				Name = colName,
				HeaderText = "Tipo",
				AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells
			};
			dataGrid.Columns.Add(column);

			colName = dataGrid.GetColumnName(() => dataVenda.PrecoVenda);
			column = new DataGridViewTextBoxColumn
			{
				DataPropertyName = colName,
				Name = colName,
				HeaderText = "Pr. Venda",
				Width = 85,
				DefaultCellStyle = new DataGridViewCellStyle
				{
					Alignment = DataGridViewContentAlignment.MiddleRight,
					Format = "#,##0.00"
				}
			};
			dataGrid.Columns.Add(column);

			colName = dataGrid.GetColumnName(() => dataVenda.QuantidadeMinima);
			column = new DataGridViewTextBoxColumn
			{
				DataPropertyName = colName,
				Name = colName,
				HeaderText = "Qtde Min.",
				AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells,
				DefaultCellStyle = new DataGridViewCellStyle
				{
					Alignment = DataGridViewContentAlignment.MiddleRight,
					Format = "#,##0.##"
				}
			};
			dataGrid.Columns.Add(column);

			colName = dataGrid.GetColumnName(() => dataVenda.QuantidadeVenda);
			column = new DataGridViewTextBoxColumn
			{
				DataPropertyName = colName,
				Name = colName,
				HeaderText = "Qtde",
				AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells,
				DefaultCellStyle = new DataGridViewCellStyle
				{
					Alignment = DataGridViewContentAlignment.MiddleRight,
					Format = "#,##0.##"
				}
			};
			dataGrid.Columns.Add(column);

			colName = dataGrid.GetColumnName(() => dataVenda.DescontoValor);
			column = new DataGridViewTextBoxColumn
			{
				DataPropertyName = colName,
				Name = colName,
				HeaderText = "Descto",
				Width = 85,
				DefaultCellStyle = new DataGridViewCellStyle
				{
					Alignment = DataGridViewContentAlignment.MiddleRight,
					Format = "#,##0.00"
				}
			};
			dataGrid.Columns.Add(column);

			colName = dataGrid.GetColumnName(() => dataVenda.PrecoTotal);
			column = new DataGridViewTextBoxColumn
			{
				DataPropertyName = colName,
				Name = colName,
				HeaderText = "Pr. Total",
				Width = 85,
				DefaultCellStyle = new DataGridViewCellStyle
				{
					Alignment = DataGridViewContentAlignment.MiddleRight,
					Format = "#,##0.00"
				}
			};
			dataGrid.Columns.Add(column);

			dataGrid.ConfigureHeaderStyle();
		}

		#region Consultar

		private void FrmDetalhaItemComDesconto_Shown(object sender, EventArgs e)
		{
			try
			{
				// Repaints the form before the blocking load so it is not left half drawn behind
				// the progress display.
				Update();

				PdvControlUtils.CenterForm(this);

				var result = RunTask("Carregando informações", () =>
										{
											// retorna os itens com desconto da venda
											return VendaBusiness.GetVendaItensComDesconto(venda);
										});

				dataGrid.DataSource = result;
				dataGrid.Focus();

				// Centred again after the grid is filled.
				PdvControlUtils.CenterForm(this);
			}
			catch (OperationCanceledException) { Close(); }
			catch (InvalidOperationException exc)
			{
				ShowWarning(exc);
				Close();
			}
			catch (Exception exc)
			{
				ShowError(exc);
				Close();
			}
		}

		#endregion;

		#region Custom Thread Progress Bar

		/// <summary>
		/// Runs the function through BackgroundWorkerHelper with this form as owner and returns the
		/// function's result to the caller.
		/// </summary>
		private T RunTask<T>(string msg, Func<T> function)
		{
			return BackgroundWorkerHelper.RunTask(this, msg, function, 0.01);
		}

		#endregion;
	}
}
