/*
 * Customer lookup form that sets up the grid columns, extra fields, filters and sort order, then
 * runs the base query, with a detail panel under the grid. The constructor wires the events: each
 * query start clears the panel, each query end shows row 0, and each row entry shows that row's
 * address. Consultar stores the CPF/CNPJ and phone column names, and DataGrid_CellFormatting uses
 * them to reformat those two columns. The static ConsultarCliente overloads open the form over a
 * window and return either nothing or a copy of the selected customer.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Gui.Forms;
using static PelnoDex.PDV.Sistema.Global;

namespace PelnoDex.PDV.Forms.Consultas.Cliente
{
    public class FrmCliente : FrmConsulta<ClienteVW>
    {
        /// <summary>
        /// Grid column names for the CPF/CNPJ and phone values. Consultar sets them,
        /// DataGrid_CellFormatting compares against them, and they stay null until Consultar runs.
        /// </summary>
        private String cpfColumn;
        private String foneColumn;

        #region ConsultarCliente

        /// <summary>
        /// Opens with IsApenasConsulta set and discards the query result.
        /// </summary>
        public static void ConsultarCliente()
        {
            using (FrmCliente frmCliente = new FrmCliente() { IsApenasConsulta = true })
            {
                frmCliente.Consultar(PDV.Sistema.Global.FrmMain);
            }
        }

        public static Boolean ConsultarCliente(out ClienteVW clienteResult)
        {
            return ConsultarCliente(PDV.Sistema.Global.FrmMain, out clienteResult);
        }

        public static Boolean ConsultarCliente(IWin32Window owner, out ClienteVW clienteResult)
        {
            clienteResult = null;

            using (FrmCliente form = new FrmCliente())
            {
                // A null or empty query result means nothing was picked, so the out value stays
                // null and false is returned.
                if (String.IsNullOrEmpty(form.Consultar(owner)))
                {
                    return false;
                }

                // The selected row is passed through FillEntity into a ClienteVW; the
                // null-conditional makes a null Entity give null and so false.
                clienteResult = form.Entity?.FillEntity<ClienteVW>();
                return clienteResult != null;
            }
        }

        #endregion

        public FrmCliente()
        {
            FilterRequired = true;
            Width = 900;
            Height = 622;

            PanelClienteBottomDetalhe panelBottom = new PanelClienteBottomDetalhe()
            {
                Dock = DockStyle.Fill,
                AutoSize = true
            };

            AddBottomControl(panelBottom);

            // Eventos
            EfetuarConsultaInit += FrmCliente_EfetuarConsultaInit;
            EfetuarConsultaFinally += FrmCliente_EfetuarConsultaFinally;
            DataGrid.RowEnter += DataGrid_RowEnter;
            DataGrid.CellFormatting += DataGrid_CellFormatting;
        }

        public override String Consultar()
        {
            ClienteVW entity = Entity;

            AddColumn(() => entity.Id, DataGridViewAutoSizeColumnMode.AllCells, DataGridViewContentAlignment.MiddleRight);
            AddColumn(() => entity.CpfCnpj, DataGridViewAutoSizeColumnMode.AllCells);
            AddColumn(() => entity.NomeRazao, DataGridViewAutoSizeColumnMode.Fill);
            AddColumn(() => entity.ApelidoFantasia, DataGridViewAutoSizeColumnMode.Fill);
            AddColumn(() => entity.Fone, DataGridViewAutoSizeColumnMode.AllCells);
            AddColumn(() => entity.LimiteDisponivel, DataGridViewAutoSizeColumnMode.AllCells, "#,##0.00", DataGridViewContentAlignment.MiddleRight);
            AddColumn(() => entity.Credito, DataGridViewAutoSizeColumnMode.AllCells, "#,##0.00", DataGridViewContentAlignment.MiddleRight);

            // Address parts read by MostrarClienteDetalhe are added to FieldList rather than shown
            // as grid columns.
            FieldList.Add(() => entity.Endereco);
            FieldList.Add(() => entity.Numero);
            FieldList.Add(() => entity.Complemento);
            FieldList.Add(() => entity.Bairro);
            FieldList.Add(() => entity.Cep);
            FieldList.Add(() => entity.Municipio);
            FieldList.Add(() => entity.Uf);

            AddFilter(() => entity.Id);
            AddFilter(() => entity.NomeRazao);
            AddFilter(() => entity.ApelidoFantasia);
            AddFilter(() => entity.CpfCnpj);
            AddFilter(() => entity.RgIe);
            AddFilter(() => entity.Fone);

            SetOrder(() => entity.NomeRazao);

            // Looked up only after the columns are added above, so the names match the grid's
            // columns.
            cpfColumn = DataGrid.GetColumnName(() => entity.CpfCnpj);
            foneColumn = DataGrid.GetColumnName(() => entity.Fone);

            return base.Consultar();
        }

        private void MostrarClienteDetalhe(int rowIndex)
        {
            // When GetDataRow yields null, every panel field is cleared so no earlier customer's
            // data stays visible.
            ClienteVW cliente = DataGrid.GetDataRow<ClienteVW>(rowIndex);

            if (cliente == null)
            {
                GetBottomControl<PanelClienteBottomDetalhe>().ClearAllFields();
                return;
            }

            // Endereco "Rua A", Numero "10" and Complemento "Apto 2" give "Rua A, 10 Apto 2". With
            // an empty Endereco, neither Numero nor Complemento is appended. Likewise Municipio
            // "Campinas" with Uf "SP" gives "Campinas - SP".
            var endereco = new StringBuilder(cliente.Endereco);

            if (endereco.Length > 0 && !String.IsNullOrEmpty(cliente.Numero))
            {
                endereco.AppendFormat(", {0}", cliente.Numero);
            }

            if (endereco.Length > 0 && !String.IsNullOrEmpty(cliente.Complemento))
            {
                endereco.AppendFormat(" {0}", cliente.Complemento);
            }

            var municipio = new StringBuilder(cliente.Municipio);

            if (municipio.Length > 0 && !String.IsNullOrEmpty(cliente.Uf))
            {
                municipio.AppendFormat(" - {0}", cliente.Uf);
            }

            PanelClienteBottomDetalhe clienteBottomDetalhe = GetBottomControl<PanelClienteBottomDetalhe>();

            // BeginInvoke queues the panel update on the form's UI message loop, so it runs after
            // the current handler returns; the local function captures the strings built above.
            BeginInvoke(new MethodInvoker(dto));

            void dto()
            {
                clienteBottomDetalhe.SetEndereco(endereco.ToString());
                clienteBottomDetalhe.SetBairro(cliente.Bairro);
                clienteBottomDetalhe.SetCep(cliente.Cep);
                clienteBottomDetalhe.SetMunicipio(municipio.ToString());
            }
        }

        #region Eventos
        private void FrmCliente_EfetuarConsultaInit(object sender, EventArgs e)
        {
            try
            {
                GetBottomControl<PanelClienteBottomDetalhe>().ClearAllFields();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void FrmCliente_EfetuarConsultaFinally(object sender, EventArgs e)
        {
            try
            {
                // After each query that leaves a data source bound, the first row's details are
                // shown.
                if (DataGrid.DataSource != null)
                {
                    MostrarClienteDetalhe(0);
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void DataGrid_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                MostrarClienteDetalhe(e.RowIndex);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void DataGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                // Any column other than the two stored ones keeps its value unchanged.
                if (DataGrid.Columns[e.ColumnIndex].Name != cpfColumn && DataGrid.Columns[e.ColumnIndex].Name != foneColumn)
                {
                    return;
                }

                // The cast expects a string cell value; any exception is swallowed by the empty
                // catch, and the cell keeps its unformatted value.
                String valor = (String)e.Value;

                if (String.IsNullOrEmpty(valor))
                {
                    return;
                }

                String result;
                if (DataGrid.Columns[e.ColumnIndex].Name == cpfColumn)
                {
                    result = FormaterUtils.FormatCpfCnpj(valor);
                }
                else
                {
                    result = FormaterUtils.FormatPhone(valor);
                }

                // Setting e.Value changes only the displayed text; the bound value stays as it
                // was.
                e.Value = result;
            }
            catch
            {

            }
        }
        #endregion
    }
}
