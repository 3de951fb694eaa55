/*
 * Lets the user pick a table service (atendimento) from a searchable grid, either as a single row
 * or, when a sale is given, as a list of rows with check boxes. The two static EfetuarConsulta
 * entry points build the form, run the base query dialog over the main window and convert the
 * outcome into a bool plus an out result. Consultar declares columns, filters and pre-filters
 * before delegating to the base query. When a sale is supplied, it also excludes that sale's own
 * pre-sale and its merged services from the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Veltatec.Data.Framework.Enum;
using Veltatec.Util.Lib.Windows.Controls;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;

namespace PelnoDex.PDV.Forms.Consultas.Venda
{
	public class FrmAtendimentoMesa : FrmConsulta<AtendimentoTempVW>
	{
		private readonly bool usarCheckColumn;
		private readonly VendaVO venda;

		public static bool EfetuarConsulta(out AtendimentoTempVW atendimentoResult)
		{
			// Cleared first so the out value is null on every false return.
			atendimentoResult = null;

			using (var frmAtendimentoMesa = new FrmAtendimentoMesa())
			{
				// A null or empty result from the base Consultar ends the lookup with false.
				if (String.IsNullOrEmpty(frmAtendimentoMesa.Consultar(Global.FrmMain)))
					return false;

				var atendimentoSelecionado = (AtendimentoTempVO)frmAtendimentoMesa.DataGrid.GetCurrentDataRow<AtendimentoTempVW>();
				// A missing row or a row without Id yields false. Otherwise the full record is
				// reloaded by Id from AtendimentoGourmetBusiness, and that reload must also be
				// non-null to return true.
				if (atendimentoSelecionado?.Id == null)
					return false;

				atendimentoResult = AtendimentoGourmetBusiness.GetAtendimento(atendimentoSelecionado.Id.Value);
				return atendimentoResult != null;
			}
		}

		public static bool EfetuarConsulta(VendaVO venda, out IList<AtendimentoTempVW> atendimentoResultList)
		{
			// Starts as an empty array, so callers get a non-null list even when false is
			// returned.
			atendimentoResultList = new AtendimentoTempVW[] { };

			using (var frmAtendimentoMesa = new FrmAtendimentoMesa(venda))
			{
				if (String.IsNullOrEmpty(frmAtendimentoMesa.Consultar(Global.FrmMain)))
					return false;

				// Checked rows are returned, or the highlighted row when nothing is checked.
				atendimentoResultList = frmAtendimentoMesa.GetAtendimentosSelecionados();
				return atendimentoResultList != null && atendimentoResultList.Count > 0;
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public FrmAtendimentoMesa(VendaVO venda)
			: this()
		{
			// Chains to the parameterless constructor first, then turns on the check-box column;
			// only this overload sets venda, which enables the exclusion pre-filters in Consultar.
			usarCheckColumn = true;
			this.venda = venda;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public FrmAtendimentoMesa()
		{
			usarCheckColumn = false;
			EfetuarConsultaOnFormShown = true;
			base.Width = 900;
			base.Height = 606;
		}

		public override string Consultar()
		{
			var atendimento = Entity;

			if (usarCheckColumn)
			{
				// The check-box column is added to the grid before any data column is declared.
				var checkCol = new DataGridViewCheckBoxColumn()
				{
					Name = "CheckBoxColumn",
					HeaderText = "Selecionar",
					AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader
				};

				DataGrid.Columns.Add(checkCol);
			}

			AddColumn(() => atendimento.Id, "Código", DataGridViewAutoSizeColumnMode.AllCells, DataGridViewContentAlignment.MiddleLeft);
			AddColumn(() => atendimento.DataHora, "Data", DataGridViewAutoSizeColumnMode.AllCells, "dd/MM/yyyy hh:mm:ss", DataGridViewContentAlignment.MiddleLeft);
			AddColumn(() => atendimento.Comanda.Id, "Comanda", DataGridViewAutoSizeColumnMode.AllCells, DataGridViewContentAlignment.MiddleRight);
			AddColumn(() => atendimento.Comanda.Descricao, 150, "Descição");
			AddColumn(() => atendimento.Cliente.Id, "Cliente", DataGridViewAutoSizeColumnMode.AllCells, DataGridViewContentAlignment.MiddleRight);
			AddColumn(() => atendimento.Cliente.NomeRazao, "Nome/Razão", DataGridViewAutoSizeColumnMode.Fill, DataGridViewContentAlignment.MiddleLeft);
			AddColumn(() => atendimento.ValorTotal, 80, "Total", "#,##0.00", DataGridViewContentAlignment.MiddleRight);
			AddFilter(() => atendimento.Id, "Atendimento");
			AddFilter(() => atendimento.Vendedor.Id, "Vendedor/Garçom");
			AddFilter(() => atendimento.Vendedor.Descricao, "", "VendedorDescricao");
			AddFilter(() => atendimento.Comanda.Id, "Comanda");
			AddFilter(() => atendimento.Comanda.Descricao, "", "ComandaDescricao");
			AddFilter(() => atendimento.Cliente.Id, "Cliente");
			AddFilter(() => atendimento.Cliente.NomeRazao, "");
			SetOrder(() => atendimento.Comanda.Id, OrderByEnum.ASC);
			// Delivery comandas are always filtered out, whichever constructor was used.
			AddPreFilter(() => atendimento.Comanda.IsEntrega, false, JunctionEnum.AND);

			if(venda != null)
			{
				string colName = DataGrid.GetColumnName(() => atendimento.Id);
				// Each Id pre-filter needs a distinct name. If the column name were "Id", the
				// pre-sale filter would be "Id_0" and two merged services would get "Id_1" and
				// "Id_2".
				string preFilterName = string.Format("{0}_{1}", colName, 0);
				AddPreFilter(() => atendimento.Id, venda.PreVendaId, preFilterName, OperatorEnum.DIFFERENT, JunctionEnum.AND);

				IList<double> atdMesclados = AtendimentoGourmetBusiness.GetAtendimentoMescladosIds(venda);

				for (int i = 0; i < atdMesclados.Count; i++)
				{
					// Copied into a variable declared inside the loop, so each lambda captures its
					// own id rather than a shared one.
					double id = atdMesclados[i];
					preFilterName = string.Format("{0}_{1}", colName, i + 1);

					AddPreFilter(() => atendimento.Id, id, preFilterName, OperatorEnum.DIFFERENT, JunctionEnum.AND);
				}
			}

			return base.Consultar();
		}

		internal IList<AtendimentoTempVW> GetAtendimentosSelecionados()
		{
			var atendList = DataGrid.GetCheckedRows<AtendimentoTempVW>();

			if (atendList == null || atendList.Count == 0)
			{
				// With no checked rows, an empty grid or no current row gives an empty array
				// instead of null.
				if (DataGrid.Rows.Count <= 0 || DataGrid.CurrentRow == null)
					return new AtendimentoTempVW[] { };

				AtendimentoTempVW at = DataGrid.GetCurrentDataRow<AtendimentoTempVW>();
				return new AtendimentoTempVW[] { at };
			}
			else
				return atendList;
		}
	}
}
