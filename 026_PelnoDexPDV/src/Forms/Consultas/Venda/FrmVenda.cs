/*
 * Lets the user pick sales from a searchable grid, either several at once for NFe emission or a
 * single one for cancellation, reprinting, resending to the management system or cloning items.
 * Each static entry point builds a FrmVenda for one query mode, shows it through Consultar and
 * reads the chosen rows back before the form is disposed. The mode, fixed at construction, decides
 * in Consultar whether a checkbox column is added and which pre-filters restrict the rows.
 * Consultar also records the database names of the state, NF number and type columns, which the
 * CellFormatting handler compares against to turn raw values into readable text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Forms.Consultas.Venda
{
    public class FrmVenda : FrmConsulta<VendaVO>
    {
        #region [ Atributos ]

        /// <summary>
        /// Database column names read in Consultar; the CellFormatting handler compares grid column
        /// names against them, so they are empty until Consultar has run.
        /// </summary>
        string estadoColumnName;
        string numeroNfColumnName;
        string tipoColumnName;

        /// <summary>
        /// Query mode set only by the parameterised constructor; the parameterless constructor
        /// leaves it at the enum's default value.
        /// </summary>
        readonly VendaTipoConsultaEnum tipoConsulta;

        #endregion [ Atributos ]

        #region [ Metodos ]

        public static bool EfetuarConsultaParaEmissaoNFe(out IList<double> vendaIdListResult)
        {
            // Shows the form with the main window as owner.
            return EfetuarConsultaParaEmissaoNFe(PDV.Sistema.Global.FrmMain, out vendaIdListResult);
        }

        public static bool EfetuarConsultaParaEmissaoNFe(IWin32Window owner, out IList<double> vendaIdListResult)
        {
            // Starts as an empty array so the out value is never null, even when the dialog is
            // cancelled.
            vendaIdListResult = new double[0];

            using (var frmVenda = new FrmVenda(VendaTipoConsultaEnum.EmissaoNFe))
            {
                // A null or empty result from Consultar is treated as no selection, and false is
                // returned.
                if (string.IsNullOrEmpty(frmVenda.Consultar(owner)))
                {
                    return false;
                }

                // Read inside the using block because the grid is disposed with the form.
                vendaIdListResult = frmVenda.GetSelectedIds();
            }

            // True only when at least one id came back: checked rows, or else the current row.
            return vendaIdListResult.Count > 0;
        }

        public static bool EfetuarConsultaParaCancelamento(out double? vendaIdResult)
        {
            return EfetuarConsulta(VendaTipoConsultaEnum.Cancelamento, out vendaIdResult);
        }

        public static bool EfetuarConsultaParaReimpressao(out double? vendaIdResult)
        {
            return EfetuarConsulta(VendaTipoConsultaEnum.Padrao, out vendaIdResult);
        }

        public static bool EfetuarConsultaParaReenvioSistemsaGestor(out double? vendaIdResult)
        {
            return EfetuarConsulta(VendaTipoConsultaEnum.ReenvioSistemaGestor, out vendaIdResult);
        }

        public static bool EfetuarConsultaParaClonarItens(out double? vendaIdResult)
        {
            return EfetuarConsulta(VendaTipoConsultaEnum.ClonarItens, out vendaIdResult);
        }

        /// <summary>
        /// Shared path for the single-selection modes: the id of the grid's current row becomes the
        /// result. The return value follows whether Consultar returned null, not whether an id was
        /// found, so an empty result returns true with vendaIdResult still null.
        /// </summary>
        static bool EfetuarConsulta(VendaTipoConsultaEnum tipoConsulta, out double? vendaIdResult)
        {
            vendaIdResult = null;
            using (var frmVenda = new FrmVenda(tipoConsulta))
            {
                var result = frmVenda.Consultar(PDV.Sistema.Global.FrmMain);
                if (!string.IsNullOrEmpty(result))
                {
                    var venda = frmVenda.DataGrid.GetCurrentDataRow<VendaVO>();
                    if (venda != null)
                    {
                        vendaIdResult = venda.Id;
                    }
                }
                return result != null;
            }
        }
        #endregion [ Metodos ]

        #region [ Construtores ]

        public FrmVenda()
        {
            // Makes the form run its query as soon as it is shown.
            EfetuarConsultaOnFormShown = true;
            Width = 900;
            Height = 606;

            // Hooked once here; the handler only acts after Consultar has filled the column name
            // fields.
            DataGrid.CellFormatting += DataGrid_CellFormatting;
        }

        public FrmVenda(VendaTipoConsultaEnum tipoConsulta)
            : this()
        {
            this.tipoConsulta = tipoConsulta;
        }

        #endregion [ Construtores ]

        #region [ Sub-Rotinas ]

        public override string Consultar()
        {
            // Captures Entity in a local so the lambdas below can name its properties for each
            // column, filter and order.
            var __ = Entity;

            // Only NFe emission gets a checkbox column, so only that mode lets several sales be
            // selected; GetSelectedIds reads these checks.
            if (tipoConsulta == VendaTipoConsultaEnum.EmissaoNFe)
            {
                // Add CheckBox Column
                var checkColumn = new DataGridViewCheckBoxColumn
                {
                    Name = "CheckBoxColumn",
                    HeaderText = "Selecionar",
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader
                };
                DataGrid.Columns.Add(checkColumn);
            }
            AddColumn<object>(() => __.Id, "Venda", DataGridViewAutoSizeColumnMode.AllCells, DataGridViewContentAlignment.MiddleRight);
            AddColumn<object>(() => __.Tipo, "Tipo", DataGridViewAutoSizeColumnMode.ColumnHeader, DataGridViewContentAlignment.MiddleLeft);
            AddColumn<object>(() => __.DataHora, "Data", DataGridViewAutoSizeColumnMode.AllCells, "dd/MM/yyyy HH:mm:ss", DataGridViewContentAlignment.MiddleLeft);
            AddColumn<object>(() => __.Cliente.Id, 70, "Cliente", DataGridViewContentAlignment.MiddleRight);
            AddColumn<object>(() => __.Cliente.NomeRazao, "Nome/Razão", DataGridViewAutoSizeColumnMode.Fill, DataGridViewContentAlignment.MiddleLeft);
            AddColumn<object>(() => __.Operador.Id, 70, "Operador", DataGridViewContentAlignment.MiddleRight);
            AddColumn<object>(() => __.Operador.Nome, 110, "Nome");
            AddColumn<object>(() => __.ValorTotal, 80, "Total", "#,##0.00", DataGridViewContentAlignment.MiddleRight);
            AddColumn<object>(() => __.Estado, 60, "Estado", DataGridViewContentAlignment.MiddleLeft);
            AddColumn<object>(() => __.NumeroNf, 75, "Nr. NF");

            AddFilter<object>(() => __.Id, "Venda");
            AddFilter<object>(() => __.Cliente.Id, "Cliente");
            // The empty caption together with columnName gives the client name filter its own
            // column name, separate from the client id filter above.
            AddFilter<object>(() => __.Cliente.NomeRazao, "", columnName: "ClienteNome");
            AddFilter<object>(() => __.Operador.Id, "Operador");
            AddFilter<object>(() => __.Operador.Nome, "", columnName: "OperadorNome");
            // The delivery order filter appears only when the ZeDelivery setting is enabled.
            if (PDV.Config.AppConfig.ZeDelivery.IsHabilita)
            {
                AddFilter<object>(() => __.DeliveryPedidoId, "Pedido Zé Delivery");
            }

            // Modelo and Serie are added to the field list without a visible column, so that the
            // NF number formatting can read them from each row.
            FieldList.Add(() => __.Modelo);
            FieldList.Add(() => __.Serie);

            AddFilter<object>(() => __.NumeroNf, "Nr. NF");

            // Newest sales first, by descending id.
            SetOrder<object>(() => __.Id, Veltatec.Data.Framework.Enum.OrderByEnum.DESC);
            // Reprint and cancellation hide sales that are open, cancelled, pending completion,
            // waiting to send or resend NFe, or abandoned, and also generated pre-sales.
            // EmissaoNFe gets no pre-filter.
            if (tipoConsulta == VendaTipoConsultaEnum.Padrao || tipoConsulta == VendaTipoConsultaEnum.Cancelamento)
            {
                AddPreFilter(() => __.Estado, VendaEstadoEnum.Aberta, "Aberta", Veltatec.Data.Framework.Enum.OperatorEnum.NotEqualTo);
                AddPreFilter(() => __.Estado, VendaEstadoEnum.Cancelada, "Cancelada", Veltatec.Data.Framework.Enum.OperatorEnum.NotEqualTo);
                AddPreFilter(() => __.Estado, VendaEstadoEnum.PendenteConclusao, "PendenteConclusao", Veltatec.Data.Framework.Enum.OperatorEnum.NotEqualTo);
                AddPreFilter(() => __.Estado, VendaEstadoEnum.EnviarNFe, "EnviarNFe", Veltatec.Data.Framework.Enum.OperatorEnum.NotEqualTo);
                AddPreFilter(() => __.Estado, VendaEstadoEnum.ReEnviar, "ReEnviar", Veltatec.Data.Framework.Enum.OperatorEnum.NotEqualTo);
                AddPreFilter(() => __.Estado, VendaEstadoEnum.Abandonada, "Abandonada", Veltatec.Data.Framework.Enum.OperatorEnum.NotEqualTo);
                AddPreFilter(() => __.Tipo, VendaTipoEnum.PreVendaGerada, "PreVendaGerada", Veltatec.Data.Framework.Enum.OperatorEnum.NotEqualTo);
            }
            else if (tipoConsulta == VendaTipoConsultaEnum.ReenvioSistemaGestor)
            {
                // Resending to the management system filters on the Enviada state with the default
                // operator, unlike the NotEqualTo exclusions above.
                AddPreFilter(() => __.Estado, VendaEstadoEnum.Enviada, "Enviada");
            }
            else if (tipoConsulta == VendaTipoConsultaEnum.ClonarItens)
            {
                // Cloning items excludes only open sales and those pending completion.
                AddPreFilter(() => __.Estado, VendaEstadoEnum.Aberta, "Aberta", Veltatec.Data.Framework.Enum.OperatorEnum.NotEqualTo);
                AddPreFilter(() => __.Estado, VendaEstadoEnum.PendenteConclusao, "PendenteConclusao", Veltatec.Data.Framework.Enum.OperatorEnum.NotEqualTo);
            }

            // Set before base.Consultar so the names are ready when the loaded rows are formatted.
            estadoColumnName = Veltatec.Data.Framework.Util.ManagedEntityUtils.GetColumnAttribute(() => __.Estado).Name;
            numeroNfColumnName = Veltatec.Data.Framework.Util.ManagedEntityUtils.GetColumnAttribute(() => __.NumeroNf).Name;
            tipoColumnName = Veltatec.Data.Framework.Util.ManagedEntityUtils.GetColumnAttribute(() => __.Tipo).Name;

            return base.Consultar();
        }

        /// <summary>
        /// Replaces raw values in the state, type and NF number columns with display text; every
        /// other column is left unchanged.
        /// </summary>
        private void DataGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Keeps the original value so that it can be restored if a cast or lookup throws.
            var value = e.Value;
            try
            {
                if (!Veltatec.Base.Utils.CollectionUtils.In(DataGrid.Columns[e.ColumnIndex].Name, estadoColumnName, numeroNfColumnName, tipoColumnName))
                {
                    return;
                }

                var venda = DataGrid.GetDataRow<VendaVO>(e.RowIndex);
                if (venda == null)
                {
                    return;
                }

                // Checar a coluna atual
                if (DataGrid.Columns[e.ColumnIndex].Name == estadoColumnName)
                {
                    // Cast to the state enum and shown by its description.
                    e.Value = ((VendaEstadoEnum)e.Value).Description();
                }
                else if (DataGrid.Columns[e.ColumnIndex].Name == tipoColumnName)
                {
                    e.Value = GetTipo((VendaTipoEnum)e.Value);
                }
                else if ((venda.Modelo == "55" || venda.Modelo == "65") && venda.NumeroNf != null)
                {
                    e.Value = string.Format("{0} ({1} {2})", venda.NumeroNf, venda.Modelo, venda.Serie);
                }
            }
            catch
            {
                // Any failure leaves the cell showing its unformatted value.
                e.Value = value;
            }
        }

        /// <summary>
        /// Short labels for pre-sale, generated pre-sale, gourmet service and service order; any
        /// other type falls back to its enum description.
        /// </summary>
        string GetTipo(VendaTipoEnum tipo)
        {
            switch (tipo)
            {
                case VendaTipoEnum.PreVenda:
                    return "PV";
                case VendaTipoEnum.PreVendaGerada:
                    return "PV Emitida";
                case VendaTipoEnum.AtendimentoGourmet:
                    return "At. Gourmet";
                case VendaTipoEnum.OrdemServico:
                    return "OS";
                default:
                    return tipo.Description();
            }
        }

        /// <summary>
        /// Checked rows take priority; with none checked the current row is used alone; with no
        /// rows or no current row the result is empty. Ids are read through Id.Value.
        /// </summary>
        IList<double> GetSelectedIds()
        {
            var vendaSelecionadas = DataGrid.GetCheckedRows<VendaVO>();

            if (vendaSelecionadas == null || vendaSelecionadas.Count == 0)
            {
                if (DataGrid.Rows.Count > 0 && DataGrid.CurrentRow != null)
                {
                    var venda = DataGrid.GetCurrentDataRow<VendaVO>();
                    return new[] { venda.Id.Value };
                }
                else
                {
                    return new double[0];
                }
            }

            return vendaSelecionadas.Select(p => p.Id.Value).ToArray();
        }

        #endregion [ Sub-Rotinas ]
    }
}
