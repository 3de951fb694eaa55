/*
 * Lists comandas (tables) in a query grid and replaces the Situação column with a status icon.
 * When the form is shown, it first tries to pull fresh comandas in a background task. A failure
 * there is only logged, and the query then runs regardless. The cell-formatting handler reads the
 * hidden fields IsBloqueada and Estado from each row to choose the icon.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Helpers;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;

namespace PelnoDex.PDV.Forms.Consultas.Venda
{
	public class FrmMesa : FrmConsulta<ComandaVW>
	{
		public FrmMesa()
		{
			DataGrid.CellFormatting += DataGrid_CellFormatting;
			Shown += FrmMesa_Shown;
		}

		#region Eventos(s)

		private void FrmMesa_Shown(object sender, EventArgs e)
		{
			try
			{
				try
				{
					RunTask("Atualizando comandas", () => AtendimentoMesaHelper.ReceiveComandas(this));
				}
				catch (Exception exc)
				{
					// Logged as a warning rather than shown, so the grid still loads from local
					// data.
					GravarLogTask(exc, SistemaLogTipoEnum.WARNING);
				}
			}
			finally
			{
				AtualizarConsulta();
			}
		}

		#endregion

		#region Consultar

		public override string Consultar()
		{
			// Disables the base class's automatic query on Shown, so the only query comes from
			// FrmMesa_Shown after the comanda refresh.
			EfetuarConsultaOnFormShown = false;
			var comandaVW = Entity;

			AddColumnWithFilter(() => comandaVW.Id);
			AddColumnWithFilter(() => comandaVW.Descricao, DataGridViewAutoSizeColumnMode.Fill);

			// Fetched without visible columns so DataGrid_CellFormatting can read them from each
			// row.
			FieldList.Add(() => comandaVW.IsBloqueada);
			FieldList.Add(() => comandaVW.Estado);
			DataGrid.AddColumn("Situacao", "Situação", Properties.Resources.ImgRecGreenCircle);

			return base.Consultar();
		}

		private void AtualizarConsulta()
		{
			IsPodeConfirmar = true;
			EfetuarConsulta(0);
		}

		#endregion;

		#region Datagrid

		private void DataGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			try
			{
				// Skips header cells and any column other than Situacao.
				if (e.RowIndex <= -1 || DataGrid.Columns["Situacao"] == null || e.ColumnIndex != DataGrid.Columns["Situacao"].Index) return;

				// retorna o codigo que se encontra em CODIGO e verifica se essa comanda está liberada para venda ou não
				var row = DataGrid.GetDataRow<ComandaVW>(e.RowIndex);

				// altera a cor a celula
				if (row.IsBloqueada)
				{
					// celula bloqueada
					e.Value = Properties.Resources.ImgRecRedCancel;
				}
				else if (row.Estado == ComandaEstado.Aberta)
				{
					e.Value = Properties.Resources.ImgRecRedCircle;
				}
				else
				{
					// celula liberada
					e.Value = Properties.Resources.ImgRecGreenCircle;
				}

				e.FormattingApplied = true;
			}
			catch
			{
				// Marks formatting as done even on failure, leaving whatever value the cell
				// already had.
				e.FormattingApplied = true;
			}
		}

		#endregion

		private void RunTask(string msg, Action action)
		{
			BackgroundWorkerHelper.RunTask(this, msg, action, 0.01);
		}
	}
}
