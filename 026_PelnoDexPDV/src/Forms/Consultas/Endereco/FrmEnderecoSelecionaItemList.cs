/*
 * Shows a modal grid of a customer's addresses and hands back the row the user confirms.
 * SelecionarEndereco creates the dialog with the customer and the list, copies the owner form's
 * size and position onto it, and reads Endereco only when ShowDialog returns OK. The parameterless
 * constructor builds the four columns and wires the Shown and Confirmar handlers. The other
 * constructor chains to it and then stores the two fields, which the Shown handler reads to set
 * the title and bind the list. Confirming by button or Enter sets Endereco and DialogResult, or
 * warns and leaves the dialog open when no row is current.
 */
using System;
using System.Windows.Forms;
using Veltatec.Util.Lib.Windows.Controls;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Model.Models.Cadastros.Cliente;
using PelnoDex.PDV.Helpers;

namespace PelnoDex.PDV.Forms.Consultas.Endereco
{
    public partial class FrmEnderecoSelecionaItemList : FrmDialogConfirm
    {
        #region Campos
        private readonly ClienteVW cliente;
        private readonly System.Collections.Generic.IList<ClienteEndereco> enderecos;
        #endregion

        #region Métodos estáticos

        /// <summary>
        /// owner must be a Form, since it is cast with as and its Width, Height, Left and Top are
        /// copied straight onto the dialog so the list covers the owner exactly. Returns true only
        /// when a row was confirmed.
        /// </summary>
        public static bool SelecionarEndereco(IWin32Window owner, ClienteVW cliente,
            System.Collections.Generic.IList<ClienteEndereco> enderecos, out ClienteEndereco endereco)
        {
            endereco = null;

            using (var frmConsulta = new FrmEnderecoSelecionaItemList(cliente, enderecos))
            {
                var frm = owner as Form;
                frmConsulta.Width = frm.Width;
                frmConsulta.Height = frm.Height;
                frmConsulta.Left = frm.Left;
                frmConsulta.Top = frm.Top;
                if (frmConsulta.ShowDialog(owner) == DialogResult.OK)
                {
                    endereco = frmConsulta.Endereco;
                }
            }

            return endereco != null;
        }
        #endregion

        #region Construtores
        /// <summary>
        /// InitializeComponent must run first, because InitComponent adds columns to the dataGrid
        /// that it creates.
        /// </summary>
        public FrmEnderecoSelecionaItemList()
            : base()
        {
            this.InitializeComponent();

            this.InitComponent();
        }

        /// <summary>
        /// Chaining to this() means the columns and handlers already exist. The fields are set
        /// afterwards, which is enough because they are only read once the form is shown.
        /// </summary>
        public FrmEnderecoSelecionaItemList(ClienteVW cliente, System.Collections.Generic.IList<ClienteEndereco> enderecos)
            : this()
        {
            this.cliente = cliente;
            this.enderecos = enderecos;
        }

        private void InitComponent()
        {
            this.Title = "Lista de Endereços";

            Veltatec.Win.UI.Extensions.DataGridExtension.ConfigureDefaultAttributes(this.dataGrid);

            FontSizeHelper.SetDefaultFontSize(this.dataGrid);

            // This instance only feeds the lambdas, so that GetPropetyName can yield each property
            // name. DataPropertyName and Name both get that name, so binding a list of
            // ClienteEndereco fills the column. Endereco takes the spare width (Fill), while the
            // other three columns size to their content.
            var entity = new ClienteEndereco();
            this.dataGrid.Columns.Add(new DataGridViewTextBoxColumn()
            {
                DataPropertyName = Veltatec.Util.Lib.Utils.ReflectionUtils.GetPropetyName<ClienteEndereco>(q => entity.Endereco),
                Name = Veltatec.Util.Lib.Utils.ReflectionUtils.GetPropetyName<ClienteEndereco>(q => entity.Endereco),
                HeaderText = "Endereço",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
            });
            this.dataGrid.Columns.Add(new DataGridViewTextBoxColumn()
            {
                DataPropertyName = Veltatec.Util.Lib.Utils.ReflectionUtils.GetPropetyName<ClienteEndereco>(q => entity.Numero),
                Name = Veltatec.Util.Lib.Utils.ReflectionUtils.GetPropetyName<ClienteEndereco>(q => entity.Numero),
                HeaderText = "Número",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells
            });
            this.dataGrid.Columns.Add(new DataGridViewTextBoxColumn()
            {
                DataPropertyName = Veltatec.Util.Lib.Utils.ReflectionUtils.GetPropetyName<ClienteEndereco>(q => entity.Bairro),
                Name = Veltatec.Util.Lib.Utils.ReflectionUtils.GetPropetyName<ClienteEndereco>(q => entity.Bairro),
                HeaderText = "Bairro",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells
            });
            this.dataGrid.Columns.Add(new DataGridViewTextBoxColumn()
            {
                DataPropertyName = Veltatec.Util.Lib.Utils.ReflectionUtils.GetPropetyName<ClienteEndereco>(q => entity.Tipo),
                Name = Veltatec.Util.Lib.Utils.ReflectionUtils.GetPropetyName<ClienteEndereco>(q => entity.Tipo),
                HeaderText = "Tipo",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells
            });

            this.Shown += FrmEnderecoSelecionaItemList_Shown;
            this.BtnConfirmar.Click += BtnConfirmar_Click;
        }
        #endregion

        #region Métodos Privados

        private void FrmEnderecoSelecionaItemList_Shown(object sender, EventArgs e)
        {
            try
            {
                // A null cliente throws here and ends in ShowError, leaving the grid unbound.
                this.Title = "Lista de Endereços de '" + this.cliente.DefaultText + "'";

                // Update repaints the form with the new title before the list is bound to the
                // grid.
                this.Update();
                this.dataGrid.DataSource = enderecos;
                //coloca o foco no grid para permitir pressionar a tecla enter
                this.dataGrid.Focus();
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                // With no current row the user is warned and DialogResult stays unset, so the
                // dialog remains open.
                var rowEnd = this.dataGrid.GetCurrentDataRow<ClienteEndereco>();
                if (rowEnd == null)
                {
                    this.ShowWarning("É necessário selecionar uma linha do grid.");
                    return;
                }

                this.Endereco = rowEnd;

                // Setting DialogResult on the modal form closes it, so ShowDialog in
                // SelecionarEndereco returns OK and Endereco is read.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void DataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Return)
                {
                    // e.Handled is set so the grid does not also process this Enter keypress.
                    e.Handled = true;
                    this.BtnConfirmar_Click(this.BtnConfirmar, e);
                }
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }
        #endregion

        /// <summary>
        /// Set only by the confirm handler after a current row is found; otherwise it stays null.
        /// </summary>
        internal ClienteEndereco Endereco { get; private set; }
    }
}
