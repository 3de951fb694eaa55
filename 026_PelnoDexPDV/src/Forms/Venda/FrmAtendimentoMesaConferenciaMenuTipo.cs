/*
 * Modal dialog that lists every value of AtendimentoMesaConferenciaTipoEnum and returns the one
 * the user picks. SelecionarConferenciaTipo opens it over the main form. The Shown handler fills
 * the list, and Enter in the list or the confirm button validates the selection, maps it back to
 * the enum and sets DialogResult to OK to close the dialog. The caller gets true only for OK,
 * together with the chosen value.
 */
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Venda
{
    public class FrmAtendimentoMesaConferenciaMenuTipo : FrmDialogConfirm
    {
        private TableLayoutPanel pnlLayout;
        private Label lblMsg;
        private ListBox listBoxOptions;

        // ----------------------------
        //  Métodos Estáticos
        // ----------------------------

        public static bool SelecionarConferenciaTipo(out AtendimentoMesaConferenciaTipoEnum atendimentoMesaConferenciaTipo)
        {
            using (FrmAtendimentoMesaConferenciaMenuTipo frm = new FrmAtendimentoMesaConferenciaMenuTipo())
            {
                // Blocks until the dialog closes.
                var result = frm.ShowDialog(Global.FrmMain);
                // Read before the form is disposed. If the dialog is cancelled, the property was
                // never assigned and holds the enum's default value.
                atendimentoMesaConferenciaTipo = frm.AtendimentoMesaConferenciaTipo;
                return result == DialogResult.OK;
            }
        }

        // ----------------------------
        //  Propriedades
        // ----------------------------

        private AtendimentoMesaConferenciaTipoEnum AtendimentoMesaConferenciaTipo { get; set; }

        // ----------------------------
        //  Construtores
        // ----------------------------

        public FrmAtendimentoMesaConferenciaMenuTipo()
        {
            // Must run first, because InitComponent uses listBoxOptions and pnlLayout, which are
            // created here.
            InitializeComponent();
            InitComponent();
        }

        private void InitComponent()
        {
            this.Title = "Tipo de Conferência";
            this.ActiveControl = listBoxOptions;
            pnlLayout.Font = new Font(this.Font.Name, FONT_SIZE_LARGE, FontStyle.Regular);
            // BtnConfirmar comes from the base dialog, so its handler is wired here and not in the
            // designer code.
            this.BtnConfirmar.Click += BtnConfirmar_Click;
        }

        // ----------------------------
        //  Métodos Protected Overrided
        // ----------------------------

        public override void OnFormKeyPress(object sender, KeyPressEventArgs e)
        {
            ControlUtils.CloseFormWhenEscapeKeyPress(this, e);
        }

        // ----------------------------
        //  Métodos
        // ----------------------------

        //   EVENTOS
        private void ListBoxOptions_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                // Handled stops further processing of the Enter key. PerformClick then runs the
                // same validation as a mouse click on the button.
                e.Handled = true;
                BtnConfirmar.PerformClick();
            }
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when nothing is selected, for example when the list is
                // empty.
                if (listBoxOptions.SelectedIndex < 0)
                {
                    ShowWarning("Selecione uma opção.");
                    listBoxOptions.Focus();
                    return;
                }
                // The cast holds because the DataSource is an array of this wrapper type.
                var _selectedAtendimentoMesaConferenciaTipo = (AtendimentoMesaConferenciaTipoDataSource)listBoxOptions.SelectedItem;
                // Id holds the enum's integer value, so this turns it back into the enum member.
                AtendimentoMesaConferenciaTipo = EnumUtils.GetEnumByValue<AtendimentoMesaConferenciaTipoEnum>(_selectedAtendimentoMesaConferenciaTipo.Id);

                // Setting DialogResult on a modal form closes it and ends ShowDialog.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void FrmAtendimentoMesaConferenciaMenuTipo_Shown(object sender, EventArgs e)
        {
            try
            {
                // Enum.GetValues returns the values sorted by underlying value, so the list
                // follows that order with one entry per value.
                var types = Enum.GetValues(typeof(AtendimentoMesaConferenciaTipoEnum));
                var dataSource = new AtendimentoMesaConferenciaTipoDataSource[types.Length];
                for (int i = 0; i < types.Length; i++)
                {
                    var tipo = (AtendimentoMesaConferenciaTipoEnum)(types.GetValue(i));

                    dataSource[i] = new AtendimentoMesaConferenciaTipoDataSource
                    {
                        Id = (int)(tipo),
                        Descricao = EnumUtils.Description(tipo)
                    };
                }

                // The list is filled only when the dialog is shown, so it stays empty before that.
                listBoxOptions.DataSource = dataSource;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Pairs an enum's integer value with its description. No DisplayMember is set, so the
        /// ListBox shows each item through ToString.
        /// </summary>
        private sealed class AtendimentoMesaConferenciaTipoDataSource
        {
            public int Id { get; set; }
            public string Descricao { get; set; }

            public override string ToString()
            {
                // Falls back to the type name when there is no description.
                return Descricao ?? base.ToString();
            }
        }

        // ---------------------------------------------------------------------------------
        // Designer
        // ---------------------------------------------------------------------------------
        #region Designer
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out two rows, the auto-sized message label on top and the list filling the
        /// remaining space.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblMsg = new System.Windows.Forms.Label();
            this.listBoxOptions = new System.Windows.Forms.ListBox();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(396, 336);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(396, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(396, 248);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 280);
            this.bottomBar.Size = new System.Drawing.Size(396, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.lblMsg, 0, 0);
            this.pnlLayout.Controls.Add(this.listBoxOptions, 0, 1);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 2;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Size = new System.Drawing.Size(376, 228);
            this.pnlLayout.TabIndex = 2;
            // 
            // lblMsg
            // 
            this.lblMsg.AutoSize = true;
            this.lblMsg.Location = new System.Drawing.Point(3, 3);
            this.lblMsg.Margin = new System.Windows.Forms.Padding(3);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(216, 26);
            this.lblMsg.TabIndex = 0;
            this.lblMsg.Text = "Selecione uma opção";
            // 
            // listBoxOptions
            // 
            this.listBoxOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxOptions.FormattingEnabled = true;
            this.listBoxOptions.ItemHeight = 26;
            this.listBoxOptions.Location = new System.Drawing.Point(3, 35);
            this.listBoxOptions.Name = "listBoxOptions";
            this.listBoxOptions.Size = new System.Drawing.Size(370, 190);
            this.listBoxOptions.TabIndex = 1;
            this.listBoxOptions.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ListBoxOptions_KeyPress);
            // 
            // FrmAtendimentoMesaConferenciaMenuTipo
            // 
            this.ClientSize = new System.Drawing.Size(398, 338);
            this.Name = "FrmAtendimentoMesaConferenciaMenuTipo";
            this.Shown += new System.EventHandler(this.FrmAtendimentoMesaConferenciaMenuTipo_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
