/*
 * A one-row panel for one bico: a disabled box shows the bico's id and description, and a
 * two-decimal numeric box holds the Encerrante value, which the caller can read back after the
 * user edits it. The constructor with arguments fills both boxes. Encerrante always reads the
 * box's current numeric value, so what the caller gets back is what was typed, not what was passed
 * in. TxtEncerrante hands out the numeric box itself.
 */
using Veltatec.Base.Utils;
using Veltatec.Util.Lib.Windows.Controls;
using PelnoDex.PDV.Domain.Entities.Cadastro.Abastecimento;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Extensions;
using System;
using System.ComponentModel;
using PelnoDex.PDV.Business.Operacoes.Abastecimento;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Helpers;

namespace PelnoDex.PDV.Gui.UserControls
{
    public class UcAbastecimentoEncerranteLeituraManual : PanelGenerico
    {
        public static UcAbastecimentoEncerranteLeituraManual New(AbastecimentoBicoVO bico, decimal encerrante)
        {
            return new UcAbastecimentoEncerranteLeituraManual(bico, encerrante);
        }

        /// <summary>
        /// Parameterless so the designer can build the control. Docking to the top lets several of
        /// these rows stack inside one parent.
        /// </summary>
        public UcAbastecimentoEncerranteLeituraManual()
        {
            InitializeComponent();

            Dock = System.Windows.Forms.DockStyle.Top;
            FontSizeHelper.SetLargeFontSize(pnlLayout);
        }

        /// <summary>
        /// Chains to this() first so the text boxes exist before they are filled. A null bico fails
        /// while the description is being built.
        /// </summary>
        public UcAbastecimentoEncerranteLeituraManual(AbastecimentoBicoVO bico, decimal encerrante) : this()
        {
            Bico = bico;
            Encerrante = encerrante;
            txtBicoDescricao.Text = $"{AbastecimentoBusiness.GetBicoId(bico)} - {bico.Descricao.FormatString()}";
        }

        public AbastecimentoBicoVO Bico { get; private set; }

        public decimal Encerrante
        {
            // Reads the text box on every call, so it returns the current input and not the value
            // given to the constructor.
            get => GetEncerrante();
            private set => SetEncerrante(value);
        }

        public PTextBox TxtEncerrante => txtEncerrante;

        private System.ComponentModel.IContainer components = null;

        private decimal GetEncerrante()
        {
            return txtEncerrante.DecimalValue;
        }

        private void SetEncerrante(decimal value)
        {
            // Writes with pt-BR culture, so 1234.5m becomes "1234,5" in the box.
            txtEncerrante.Text = Convert.ToString(value, CultureUtils.PT_BR);
        }

        /// <summary>
        /// Leaves out base.OnLoad, so the Load event is not raised for this control.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.pnlBico = new System.Windows.Forms.TableLayoutPanel();
            this.txtEncerrante = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtBicoDescricao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblBico = new System.Windows.Forms.Label();
            this.pnlMain.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlBico.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.pnlLayout);
            this.pnlMain.Size = new System.Drawing.Size(487, 40);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 2;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.pnlBico, 1, 0);
            this.pnlLayout.Controls.Add(this.lblBico, 0, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(0, 0);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 2;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Size = new System.Drawing.Size(487, 40);
            this.pnlLayout.TabIndex = 1;
            // 
            // pnlBico
            // 
            this.pnlBico.AutoSize = true;
            this.pnlBico.ColumnCount = 2;
            this.pnlBico.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlBico.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBico.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlBico.Controls.Add(this.txtEncerrante, 1, 0);
            this.pnlBico.Controls.Add(this.txtBicoDescricao, 0, 0);
            this.pnlBico.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBico.Location = new System.Drawing.Point(65, 0);
            this.pnlBico.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBico.Name = "pnlBico";
            this.pnlBico.RowCount = 1;
            this.pnlBico.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlBico.Size = new System.Drawing.Size(422, 38);
            this.pnlBico.TabIndex = 4;
            // 
            // txtEncerrante
            // 
            this.txtEncerrante.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtEncerrante.BorderWidth = 1;
            this.txtEncerrante.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtEncerrante.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtEncerrante.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtEncerrante.DataType = Veltatec.Base.Enums.DataType.eDecimal;
            this.txtEncerrante.Decimals = 2;
            this.txtEncerrante.Dock = System.Windows.Forms.DockStyle.Right;
            this.txtEncerrante.IsEnterTab = true;
            this.txtEncerrante.Location = new System.Drawing.Point(209, 3);
            this.txtEncerrante.Name = "txtEncerrante";
            this.txtEncerrante.Size = new System.Drawing.Size(210, 32);
            this.txtEncerrante.TabIndex = 2;
            this.txtEncerrante.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtEncerrante.TextMaxLength = 0;
            // 
            // txtBicoDescricao
            // 
            this.txtBicoDescricao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtBicoDescricao.BorderWidth = 1;
            this.txtBicoDescricao.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtBicoDescricao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtBicoDescricao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtBicoDescricao.DataType = Veltatec.Base.Enums.DataType.eAlfanumerico;
            this.txtBicoDescricao.Decimals = 2;
            this.txtBicoDescricao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBicoDescricao.Enabled = false;
            this.txtBicoDescricao.IsEnterTab = true;
            this.txtBicoDescricao.Location = new System.Drawing.Point(3, 3);
            this.txtBicoDescricao.Name = "txtBicoDescricao";
            this.txtBicoDescricao.Size = new System.Drawing.Size(200, 32);
            this.txtBicoDescricao.TabIndex = 1;
            this.txtBicoDescricao.TextMaxLength = 0;
            // 
            // lblBico
            // 
            this.lblBico.AutoSize = true;
            this.lblBico.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblBico.Location = new System.Drawing.Point(3, 1);
            this.lblBico.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblBico.Name = "lblBico";
            this.lblBico.Size = new System.Drawing.Size(59, 36);
            this.lblBico.TabIndex = 1;
            this.lblBico.Text = "Bico:";
            this.lblBico.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // UcAbastecimentoEncerranteLeituraManual
            // 
            this.Margin = new System.Windows.Forms.Padding(1);
            this.Name = "UcAbastecimentoEncerranteLeituraManual";
            this.Size = new System.Drawing.Size(487, 40);
            this.pnlMain.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlBico.ResumeLayout(false);
            this.pnlBico.PerformLayout();
            this.ResumeLayout(false);

        }
        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtBicoDescricao;
        private System.Windows.Forms.Label lblBico;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtEncerrante;
        private System.Windows.Forms.TableLayoutPanel pnlBico;
        #endregion
    }
}
