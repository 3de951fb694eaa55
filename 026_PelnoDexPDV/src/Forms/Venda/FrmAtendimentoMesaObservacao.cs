/*
 * Shows a modal confirm dialog that collects a multiline observation text, pre-filled from an
 * AtendimentoTempVO's Observacoes. The static InformaObservacao builds the dialog, shows it over
 * an owner window and passes the typed text back through an out parameter when the user confirms.
 * Confirming first runs the PdvControlUtils.IsEmpty check on the text box, and pressing Return in
 * the box goes through that same confirm path.
 */
namespace PelnoDex.PDV.Forms.Venda;

using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public class FrmAtendimentoMesaObservacao : FrmDialogConfirm {
    #region Components
    private IContainer components = null;
    TableLayoutPanel pnlLayout;
    #endregion

    #region Construtors
    public FrmAtendimentoMesaObservacao() {
        InitializeComponent();
        InitComponent();
    }

    public FrmAtendimentoMesaObservacao(string observacao) : this() {
        txtObservacao.Text = observacao;
    }
    #endregion

    #region Properties
    private string Observacao => txtObservacao.Text;
    #endregion

    #region InitComponent
    void InitComponent() {
        Title = "Atendimento";
        ActiveControl = txtObservacao;
        pnlLayout.Font = new Font(Font.Name, FONT_SIZE_LARGE, FontStyle.Regular);
        // Wired here so the dialog closes only through the emptiness check in BtnConfirmar_Click.
        BtnConfirmar.Click += BtnConfirmar_Click;
    }
    #endregion

    #region Componentes

    private Veltatec.Util.Lib.Windows.Controls.PMemoBox txtObservacao;
    private Label lblObservacao;

    #endregion

    #region Methods    
    public static bool InformaObservacao(AtendimentoTempVO atendimento, out string observacaoResult) => InformaObservacao(Global.FrmMain, atendimento, out observacaoResult);
    public static bool InformaObservacao(IWin32Window owner, AtendimentoTempVO atendimento, out string observacaoResult) {
        observacaoResult = null;
        // A null atendimento opens the dialog with no starting text.
        using (var frm = new FrmAtendimentoMesaObservacao(atendimento?.Observacoes)) {
            if (frm.ShowDialog(owner) == DialogResult.OK)
                observacaoResult = frm.Observacao;
            // On cancel observacaoResult stays null, so the method returns false.
            return !string.IsNullOrEmpty(observacaoResult);
        }
    }
    #endregion

    #region Events
    void BtnConfirmar_Click(object sender, EventArgs e) {
        try {
            // When IsEmpty reports true, DialogResult is left unset and the dialog stays open.
            if (PdvControlUtils.IsEmpty(txtObservacao, lblObservacao))
                return;
            // Setting DialogResult ends ShowDialog in InformaObservacao, which then reads
            // Observacao.
            DialogResult = DialogResult.OK;
        }
        catch (Exception ex) {
            ShowError(ex);
        }
    }

    void TxtObservacao_KeyDown(object sender, KeyEventArgs e) {
        try {
            if (e.KeyCode == Keys.Return) {
                e.Handled = true;
                // Return goes through the confirm button, so its validation runs exactly as a
                // mouse click would.
                BtnConfirmar.PerformClick();
            }
        }
        catch (Exception ex) {
            ShowError(ex);
        }
    }
    #endregion

    #region Dispose
    protected override void Dispose(bool disposing) {
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    #endregion

    #region InitializeComponent
    private void InitializeComponent() {
        this.pnlLayout = new TableLayoutPanel();
        this.lblObservacao = new Label();
        this.txtObservacao = new Veltatec.Util.Lib.Windows.Controls.PMemoBox();
        this.pnlMain.SuspendLayout();
        this.pnlContent.SuspendLayout();
        this.pnlLayout.SuspendLayout();
        this.SuspendLayout();
        this.pnlMain.Size = new System.Drawing.Size(583, 243);
        this.titleBar.Size = new System.Drawing.Size(583, 32);
        this.pnlContent.Controls.Add(this.pnlLayout);
        this.pnlContent.Size = new System.Drawing.Size(583, 155);
        this.bottomBar.Location = new System.Drawing.Point(0, 187);
        this.bottomBar.Size = new System.Drawing.Size(583, 56);
        this.pnlLayout.ColumnCount = 2;
        this.pnlLayout.ColumnStyles.Add(new ColumnStyle());
        this.pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        this.pnlLayout.Controls.Add(this.lblObservacao, 0, 0);
        this.pnlLayout.Controls.Add(this.txtObservacao, 1, 0);
        this.pnlLayout.Dock = DockStyle.Fill;
        this.pnlLayout.Location = new Point(10, 10);
        this.pnlLayout.Margin = new Padding(0);
        this.pnlLayout.Name = "pnlLayout";
        this.pnlLayout.Padding = new Padding(0, 10, 0, 10);
        this.pnlLayout.RowCount = 1;
        this.pnlLayout.RowStyles.Add(new RowStyle());
        this.pnlLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
        this.pnlLayout.Size = new Size(563, 135);
        this.pnlLayout.TabIndex = 0;
        // 
        // lblObservacao
        // 
        this.lblObservacao.AutoSize = true;
        this.lblObservacao.Location = new Point(3, 11);
        this.lblObservacao.Margin = new Padding(3, 1, 3, 1);
        this.lblObservacao.Name = "lblObservacao";
        this.lblObservacao.Size = new Size(80, 18);
        this.lblObservacao.TabIndex = 0;
        this.lblObservacao.Text = "Observação:";
        this.lblObservacao.TextAlign = ContentAlignment.TopRight;
        // 
        // txtObservacao
        // 
        this.txtObservacao.BorderColor = System.Drawing.Color.Silver;
        this.txtObservacao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.txtObservacao.BorderWidth = 1;
        this.txtObservacao.ColorEnabled = System.Drawing.SystemColors.Window;
        this.txtObservacao.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
        this.txtObservacao.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
        this.txtObservacao.Dock = System.Windows.Forms.DockStyle.Fill;
        this.txtObservacao.IsRequired = false;
        this.txtObservacao.Location = new Point(89, 13);
        this.txtObservacao.Multiline = true;
        this.txtObservacao.Name = "txtObservacao";
        this.txtObservacao.Size = new Size(471, 112);
        this.txtObservacao.TabIndex = 1;
        this.txtObservacao.TextMaxLength = 0;
        this.txtObservacao.KeyDown += TxtObservacao_KeyDown;
        // 
        // FrmAtendimentoMesaObservacao
        // 
        this.ClientSize = new Size(585, 245);
        this.Name = "FrmAtendimentoMesaObservacao";
        this.pnlMain.ResumeLayout(false);
        this.pnlMain.PerformLayout();
        this.pnlContent.ResumeLayout(false);
        this.pnlLayout.ResumeLayout(false);
        this.pnlLayout.PerformLayout();
        this.ResumeLayout(false);
    }
    #endregion
}
