/*
 * Shows a modal list from which the user picks one string and returns it through an out parameter.
 * The static helpers build the form with a title and message, show it with ShowDialog, and read
 * SelectedItem only when the result is OK. The list is filled when the form is shown. Confirming,
 * by button or by Enter, needs a selected index before it sets OK and closes.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PelnoDex.PDV.Gui.Forms;
using System;
using PelnoDex.PDV.Helpers;

namespace PelnoDex.PDV.Forms.Epharma {

    public partial class FrmEpharmaSelecionaItem : FrmDialogConfirm {
        /// <summary>
        /// Stays null when the parameterless constructor is used, so the list then gets no data.
        /// </summary>
        private readonly IList<string> itens;

        public static bool SelecionarPaciente(IWin32Window owner, IList<string> pacientes, out string pacienteResult) {
            return SelecionarItem(owner, "Seleção de Beneficíario", "Selecione o beneficiário de acordo com nome informado na receita médica ou cartão.", pacientes, out pacienteResult);
        }

        public static bool SelecionarConvenio(IWin32Window owner, IList<string> convenios, out string convenioResult) {
            return SelecionarItem(owner, "Seleção de Convênio", "Seleciona o convênio desejado.", convenios, out convenioResult);
        }

        public static bool SelecionarItem(IWin32Window owner, string title, string textoInformativo, IList<string> itens, out string itemResult) {
            // Set up front so that any close other than OK returns false with a null result.
            itemResult = null;
            using (var frm = new FrmEpharmaSelecionaItem(title, textoInformativo, itens)) {
                var result = frm.ShowDialog(owner);
                if (result != DialogResult.OK) return false;
                itemResult = frm.SelectedItem;
                return true;
            }
        }

        /// <summary>
        /// Converts the bound list entry back to text after the dialog closes.
        /// </summary>
        internal string SelectedItem => Convert.ToString(listBoxOptions.SelectedItem);

        private System.ComponentModel.IContainer components = null;

        public FrmEpharmaSelecionaItem() {
            InitializeComponent();
            InitComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the controls exist before the title and
        /// message are set.
        /// </summary>
        public FrmEpharmaSelecionaItem(string title, string textoInformativo, IList<string> itens) : this() {
            this.itens = itens;
            this.Title = title;
            lblMsg.Text = textoInformativo;
        }

        private void InitComponent() {
            FontSizeHelper.SetLargeFontSize(pnlLayout, System.Drawing.FontStyle.Regular);
            BtnConfirmar.Click += BtnConfirmar_Click;
        }

        private void FrmEpharmaSelecionaPaciente_Shown(object sender, EventArgs e) {
            try {
                // Repaints the form before binding, so the dialog appears drawn while the list
                // loads.
                Update();

                listBoxOptions.DataSource = itens;
                listBoxOptions.Focus();
            } catch (Exception ex) {
                ShowError(ex);
            }
        }

        private void BtnConfirmar_Click(object sender, EventArgs e) {
            try {
                // SelectedIndex is -1 when nothing is chosen, for example with an empty list, and
                // the warning keeps the dialog open.
                if (listBoxOptions.SelectedIndex < 0) {
                    ShowWarning("Selecione uma opção.");
                    listBoxOptions.Focus();
                    return;
                }

                DialogResult = DialogResult.OK;
                Close();
            } catch (Exception ex) {
                ShowError(ex);
            }
        }

        private void ListBoxOptions_KeyDown(object sender, KeyEventArgs e) {
            if(e.KeyCode == Keys.Return) {
                // Marks the Return key as handled, then runs the same checks as the confirm
                // button.
                e.Handled = true;
                BtnConfirmar_Click(sender, e);
            }
        }

    }
}
