/*
 * Shows the items of one sale in a grid where the user checks rows to group them, and returns the
 * chosen items. ConsultarItem creates the form for a sale, runs Consultar, which filters the items
 * by that sale's id, and collects the checked rows, or else the current row. When the serial
 * reader setting is enabled, the constructor subscribes to the shared barcode reader so that
 * scanned codes go into the search box, and it removes that subscription when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ACBrFramework.LCB;
using Veltatec.Data.Framework.Enum;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using Veltatec.Base.Utils;

namespace PelnoDex.PDV.Forms.Consultas.Venda
{
    public class FrmVendaItem : FrmConsulta<VendaItemVW>
    {
        #region [ Atributos ]

        /// <summary>
        /// Reference to the shared Global reader; set only when the serial reader setting is
        /// enabled.
        /// </summary>
        readonly ACBrLCB acbrLcb;
        /// <summary>
        /// The sale whose items are listed; Consultar reads its Id, so the form must be built with
        /// the VendaVO constructor.
        /// </summary>
        readonly VendaVO venda;

        #endregion [ Atributos ]

        #region [ Metodos ]

        public static bool ConsultarItem(VendaVO venda, out IList<VendaItemVW> itensResult)
        {
            itensResult = new VendaItemVW[0];

            using (var frmVendaItem = new FrmVendaItem(venda))
            {
                frmVendaItem.EfetuarConsultaOnFormShown = true;
                if (string.IsNullOrEmpty(frmVendaItem.Consultar(Global.FrmMain)))
                {
                    return false;
                }

                itensResult = frmVendaItem.GetVendaItensSelecionados();
                // The null-conditional makes a null list count as false.
                return itensResult?.Count > 0;
            }
        }

        #endregion [ Metodos ]

        #region [ Construtores ]

        public FrmVendaItem()
        {
        }

        public FrmVendaItem(VendaVO venda)
            : this()
        {
            this.venda = venda;

            Width = 650;

            if (AppConfig.LeitorSerial.IsHabilita)
            {
                acbrLcb = Global.AcbrLcb;
                // Global.AcbrLcb is shared beyond this form, so the handler is removed in
                // FormClosing to stop scans reaching a closed form.
                acbrLcb.OnLeCodigo += this.AcbrLcb_OnLeCodigo;

                FormClosing += FrmProduto_FormClosing;
            }
        }

        #endregion [ Construtores ]

        #region [ Sub-Rotinas ]

        private void AcbrLcb_OnLeCodigo(object sender, EventArgs e)
        {
            try
            {
                // Focuses the search box first so the scanned code lands in it.
                if (!TxtPesquisa.Focused)
                {
                    TxtPesquisa.Focus();
                }
                // Passes the reader, the search box, its KeyDown handler and the EAN validation
                // setting to the helper, which handles the scanned code.
                LeitorSerialHelper.GetLeituraWithKeyDownEvent((ACBrLCB)sender, TxtPesquisa, TxtPesquisa_KeyDown, AppConfig.LeitorSerial.ValidarEan);
            }
            catch (Exception ex)
            {
                // Reader errors are shown to the user instead of escaping the event.
                ShowError(ex);
            }
        }

        private void FrmProduto_FormClosing(object sender, FormClosingEventArgs e)
        {
            acbrLcb.OnLeCodigo -= this.AcbrLcb_OnLeCodigo;
        }

        public override string Consultar()
        {
            var __ = Entity;

            var checkColumn = new DataGridViewCheckBoxColumn
            {
                Name = "CheckBoxColumn",
                HeaderText = "Agrupar",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader
            };
            DataGrid.Columns.Add(checkColumn);

            // "000" is passed as the id column's format.
            AddColumn<object>(() => __.Id, DataGridViewAutoSizeColumnMode.ColumnHeader, "000");
            AddColumn<object>(() => __.Produto.Id, DataGridViewAutoSizeColumnMode.AllCells, DataGridViewContentAlignment.MiddleRight);
            AddColumn<object>(() => __.Ean, DataGridViewAutoSizeColumnMode.AllCells);
            AddColumn<object>(() => __.Descricao, DataGridViewAutoSizeColumnMode.Fill);
            AddColumn<object>(() => __.PrecoUnitarioLiquido, 80, "Preço", PdvFormatUtils.GetPrecoUnitarioFormat(), DataGridViewContentAlignment.MiddleRight);
            AddColumn<object>(() => __.Quantidade, DataGridViewAutoSizeColumnMode.AllCells, DataGridViewContentAlignment.MiddleRight);
            AddColumn<object>(() => __.PrecoTotalLiquido, 80, "Total", "#,##0.00", DataGridViewContentAlignment.MiddleRight);

            AddFilter<object>(() => __.Id);
            AddFilter<object>(() => __.Ean);
            AddFilter<object>(() => __.Produto.Id);
            AddFilter<object>(() => __.Descricao);

            // Items are listed in ascending id order.
            SetOrder<object>(() => __.Id, OrderByEnum.ASC);
            // Restricts the rows to the items of this sale.
            AddPreFilter(() => __.Venda.Id, venda.Id);

            // Shows the product code column only when the IsMostrarProdutoCodigoF9 setting is on.
            HabilitarDesabilitarColuna<object>(() => __.Produto.Id, AppConfig.Venda.IsMostrarProdutoCodigoF9);

            var result = base.Consultar();
            // A non-empty result is replaced by the selected entity's id formatted as an integer;
            // an empty result is returned unchanged.
            if (!result.IsEmpty())
            {
                result = ((VendaItemVO)Entity).Id.FormatInteger();
            }

            return result;
        }

        /// <summary>
        /// Checked rows win; if none are checked, the current row alone is returned; with no rows
        /// or no current row, the list is empty.
        /// </summary>
        internal IList<VendaItemVW> GetVendaItensSelecionados()
        {
            var vendaItemSelecionado = DataGrid.GetCheckedRows<VendaItemVW>();
            if (vendaItemSelecionado == null || vendaItemSelecionado.Count == 0)
            {
                if (DataGrid.Rows.Count <= 0 || DataGrid.CurrentRow == null)
                {
                    return new VendaItemVW[0];
                }
                vendaItemSelecionado = new[] { DataGrid.GetCurrentDataRow<VendaItemVW>() };
            }
            return vendaItemSelecionado;
        }
        #endregion [ Sub-Rotinas ]
    }
}
