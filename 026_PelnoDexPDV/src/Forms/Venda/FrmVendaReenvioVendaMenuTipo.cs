/*
 * Modal list dialog, built on FrmSelecionaOpcao, that lets the user pick one VendaReenvioTipo
 * value. SelecionarTipoReenvio creates the form, shows it over Global.FrmMain and reads the
 * selected item only when the dialog closes with OK. The list itself is filled from the enum when
 * the form is first shown.
 */
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using System;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Venda
{
    public class FrmVendaReenvioVendaMenuTipo : FrmSelecionaOpcao
    {
        private VendaReenvioTipo TipoReenvio
        {
            get { return GetSelectedItem<VendaReenvioTipo>(); }
        }

        public static bool SelecionarTipoReenvio(out VendaReenvioTipo? tipoReenvio)
        {
            tipoReenvio = default;

            using (var frm = new FrmVendaReenvioVendaMenuTipo())
            {
                if (frm.ShowDialog(Global.FrmMain) == DialogResult.OK)
                {
                    tipoReenvio = frm.TipoReenvio;
                }
            }

            // Because tipoReenvio is nullable, default here is null, so this is true exactly when
            // OK was returned and a value was read, even if that value is the enum's zero member.
            return tipoReenvio != default;
        }

        private System.ComponentModel.IContainer components = null;

        public FrmVendaReenvioVendaMenuTipo()
        {
            InitializeComponent();
            this.Title = "Tipo de Reenvio";
            this.BtnCancelarText = "Cancelar";
        }

        private void FrmVendaReenvioVendaMenuTipo_Shown(object sender, EventArgs e)
        {
            try
            {
                // Any error while filling the list is shown to the user rather than escaping the
                // Shown handler.
                PopulateListBox<VendaReenvioTipo>();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            this.ClientSize = new System.Drawing.Size(398, 338);
            this.Name = "FrmVendaReenvioVendaMenuTipo";
            this.Shown += new System.EventHandler(this.FrmVendaReenvioVendaMenuTipo_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
