/*
 * Modal picker that lists PdvParametro entries and returns the position of the one the user
 * chooses. SelecionaConfiguracao builds the form with the list and shows it. The Shown handler
 * turns each entry into a text line and binds the lines to the list box. Confirm, by button or by
 * Return in the list, requires a selection before it sets DialogResult to OK. That closes the
 * dialog, and the caller then reads SelectedItem before the form is disposed.
 */
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Data;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Models.Cadastros.Empresa;
using PelnoDex.PDV.Properties;
using PelnoDex.PDV.Utils;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Config
{
    public partial class FrmSelecionaConfigGestor : FrmDialogConfirm
    {
        /// <summary>
        /// The order of these entries defines the indexes returned as the selection.
        /// </summary>
        private readonly IList<PdvParametro> pdvParametroList;

        public static bool SelecionaConfiguracao(IWin32Window owner, IList<PdvParametro> pdvParametroList, out int? selectedItem)
        {
            // Starts as null and stays null unless the dialog closes with OK; the index is read
            // inside the using block, before disposal.
            selectedItem = null;

            using (FrmSelecionaConfigGestor frmSelecionaConfigGestor = new FrmSelecionaConfigGestor(pdvParametroList))
            {
                DialogResult result = frmSelecionaConfigGestor.ShowDialog(owner);

                bool isValid = result == DialogResult.OK;

                if (isValid)
                {
                    selectedItem = frmSelecionaConfigGestor.SelectedItem;
                }

                return isValid;
            }
        }

        /// <summary>
        /// This is a position in the list, not the PdvParametro Id: options[i] comes from
        /// pdvParametroList[i], so the caller indexes its own list with it. The value is -1 when
        /// nothing is selected.
        /// </summary>
        internal int SelectedItem => listBoxOptions.SelectedIndex;

        public FrmSelecionaConfigGestor()
        {
            InitializeComponent();
            InitComponent();
        }

        public FrmSelecionaConfigGestor(IList<PdvParametro> pdvParametroList) : this()
        {
            this.pdvParametroList = pdvParametroList;
        }

        private void InitComponent()
        {
            Title = "Configuração (Sistema Gestor)";

            ActiveControl = listBoxOptions;
            pnlLayout.SetLargeFontSize();

            pnlLayout.SetAutoSizeModelWhithAllParents();

            BtnConfirmar.Click += this.BtnConfirmar_Click;
        }

        private void FrmSelecionaConfigGestor_Shown(object sender, EventArgs e)
        {
            try
            {
                // Repaints the form before the list is built.
                Update();

                string[] options = new string[pdvParametroList.Count];
                for (int i = 0; i < pdvParametroList.Count; i++)
                {
                    PdvParametro item = pdvParametroList[i];
                    // For example, Id 3 with Descricao "Caixa" gives "3 - Nome: Caixa - IP: "
                    // followed by its Ip.
                    options[i] = $"{item.Id} - Nome: {item.Descricao} - IP: {item.Ip}";
                }

                listBoxOptions.DataSource = options;
            }
            catch (Exception e2)
            {
                ShowError(e2);
            }
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                // Keeps the dialog open until an entry is chosen, so OK always comes with a valid
                // index.
                if (listBoxOptions.SelectedIndex < 0)
                {
                    ShowWarning("Selecione uma configuração.");
                    listBoxOptions.Focus();
                    return;
                }

                // Setting DialogResult on a modal form closes it, which ends ShowDialog with OK.
                DialogResult = DialogResult.OK;
            }
            catch (Exception e2)
            {
                ShowError(e2);
            }
        }

        private void ListBoxOptions_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Marking the key as handled stops the list box from also processing Return; the
                // confirm logic is then reused, including its selection check.
                e.Handled = true;
                BtnConfirmar_Click(sender, e);
            }
        }
    }
}
