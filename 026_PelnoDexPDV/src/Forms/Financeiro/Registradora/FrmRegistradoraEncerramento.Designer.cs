#region Imports

using Veltatec.Base;
using Veltatec.Util.Lib.Windows.Controls;

#endregion

namespace PelnoDex.PDV.Forms.Financeiro.Registradora
{
    partial class FrmRegistradoraEncerramento
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblInfo = new System.Windows.Forms.Label();
            this.pnlValorInformado = new System.Windows.Forms.TableLayoutPanel();
            this.txtValorDiferencaTroca = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorDiferencaDeposito = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorDiferencaPix = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorDiferencaCredito = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorDiferencaBoleto = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorDiferencaVale = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorDiferencaCheque = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorDiferencaCrediario = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorDiferencaCartao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorDiferencaDinheiro = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorCalculadoTroca = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorCalculadoDeposito = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorCalculadoPix = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorCalculadoCredito = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorCalculadoBoleto = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorCalculadoVale = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorCalculadoCheque = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorCalculadoCrediario = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorCalculadoCartao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorCalculadoDinheiro = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.lblTroca = new System.Windows.Forms.Label();
            this.lblDeposito = new System.Windows.Forms.Label();
            this.lblPix = new System.Windows.Forms.Label();
            this.lblCredito = new System.Windows.Forms.Label();
            this.lblBoleto = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.txtValorInformadoDinheiro = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorInformadoCartao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorInformadoCrediario = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorInformadoCheque = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorInformadoVale = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.lblDinheiro = new System.Windows.Forms.Label();
            this.lblCartao = new System.Windows.Forms.Label();
            this.lblCrediario = new System.Windows.Forms.Label();
            this.lblCheque = new System.Windows.Forms.Label();
            this.lblVale = new System.Windows.Forms.Label();
            this.txtValorInformadoBoleto = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorInformadoCredito = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorInformadoPix = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorInformadoDeposito = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValorInformadoTroca = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblSubInfo = new System.Windows.Forms.Label();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlValorInformado.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(712, 562);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(712, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(712, 474);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 506);
            this.bottomBar.Size = new System.Drawing.Size(712, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.Controls.Add(this.lblInfo, 0, 0);
            this.pnlLayout.Controls.Add(this.pnlValorInformado, 0, 2);
            this.pnlLayout.Controls.Add(this.lblSubInfo, 0, 1);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 3;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Size = new System.Drawing.Size(692, 454);
            this.pnlLayout.TabIndex = 2;
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Location = new System.Drawing.Point(1, 1);
            this.lblInfo.Margin = new System.Windows.Forms.Padding(1, 1, 1, 10);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(38, 18);
            this.lblInfo.TabIndex = 0;
            this.lblInfo.Text = "INFO";
            // 
            // pnlValorInformado
            // 
            this.pnlValorInformado.AutoSize = true;
            this.pnlValorInformado.ColumnCount = 4;
            this.pnlValorInformado.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlValorInformado.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlValorInformado.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlValorInformado.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlValorInformado.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlValorInformado.Controls.Add(this.txtValorDiferencaTroca, 3, 11);
            this.pnlValorInformado.Controls.Add(this.txtValorDiferencaDeposito, 3, 10);
            this.pnlValorInformado.Controls.Add(this.txtValorDiferencaPix, 3, 9);
            this.pnlValorInformado.Controls.Add(this.txtValorDiferencaCredito, 3, 8);
            this.pnlValorInformado.Controls.Add(this.txtValorDiferencaBoleto, 3, 7);
            this.pnlValorInformado.Controls.Add(this.txtValorDiferencaVale, 3, 6);
            this.pnlValorInformado.Controls.Add(this.txtValorDiferencaCheque, 3, 5);
            this.pnlValorInformado.Controls.Add(this.txtValorDiferencaCrediario, 3, 4);
            this.pnlValorInformado.Controls.Add(this.txtValorDiferencaCartao, 3, 3);
            this.pnlValorInformado.Controls.Add(this.txtValorDiferencaDinheiro, 3, 2);
            this.pnlValorInformado.Controls.Add(this.txtValorCalculadoTroca, 2, 11);
            this.pnlValorInformado.Controls.Add(this.txtValorCalculadoDeposito, 2, 10);
            this.pnlValorInformado.Controls.Add(this.txtValorCalculadoPix, 2, 9);
            this.pnlValorInformado.Controls.Add(this.txtValorCalculadoCredito, 2, 8);
            this.pnlValorInformado.Controls.Add(this.txtValorCalculadoBoleto, 2, 7);
            this.pnlValorInformado.Controls.Add(this.txtValorCalculadoVale, 2, 6);
            this.pnlValorInformado.Controls.Add(this.txtValorCalculadoCheque, 2, 5);
            this.pnlValorInformado.Controls.Add(this.txtValorCalculadoCrediario, 2, 4);
            this.pnlValorInformado.Controls.Add(this.txtValorCalculadoCartao, 2, 3);
            this.pnlValorInformado.Controls.Add(this.txtValorCalculadoDinheiro, 2, 2);
            this.pnlValorInformado.Controls.Add(this.label6, 3, 1);
            this.pnlValorInformado.Controls.Add(this.lblTroca, 0, 11);
            this.pnlValorInformado.Controls.Add(this.lblDeposito, 0, 10);
            this.pnlValorInformado.Controls.Add(this.lblPix, 0, 9);
            this.pnlValorInformado.Controls.Add(this.lblCredito, 0, 8);
            this.pnlValorInformado.Controls.Add(this.lblBoleto, 0, 7);
            this.pnlValorInformado.Controls.Add(this.label7, 2, 1);
            this.pnlValorInformado.Controls.Add(this.txtValorInformadoDinheiro, 1, 2);
            this.pnlValorInformado.Controls.Add(this.txtValorInformadoCartao, 1, 3);
            this.pnlValorInformado.Controls.Add(this.txtValorInformadoCrediario, 1, 4);
            this.pnlValorInformado.Controls.Add(this.txtValorInformadoCheque, 1, 5);
            this.pnlValorInformado.Controls.Add(this.txtValorInformadoVale, 1, 6);
            this.pnlValorInformado.Controls.Add(this.label13, 1, 1);
            this.pnlValorInformado.Controls.Add(this.lblDinheiro, 0, 2);
            this.pnlValorInformado.Controls.Add(this.lblCartao, 0, 3);
            this.pnlValorInformado.Controls.Add(this.lblCrediario, 0, 4);
            this.pnlValorInformado.Controls.Add(this.lblCheque, 0, 5);
            this.pnlValorInformado.Controls.Add(this.lblVale, 0, 6);
            this.pnlValorInformado.Controls.Add(this.txtValorInformadoBoleto, 1, 7);
            this.pnlValorInformado.Controls.Add(this.txtValorInformadoCredito, 1, 8);
            this.pnlValorInformado.Controls.Add(this.txtValorInformadoPix, 1, 9);
            this.pnlValorInformado.Controls.Add(this.txtValorInformadoDeposito, 1, 10);
            this.pnlValorInformado.Controls.Add(this.txtValorInformadoTroca, 1, 11);
            this.pnlValorInformado.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlValorInformado.Location = new System.Drawing.Point(0, 58);
            this.pnlValorInformado.Margin = new System.Windows.Forms.Padding(0);
            this.pnlValorInformado.Name = "pnlValorInformado";
            this.pnlValorInformado.RowCount = 13;
            this.pnlValorInformado.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlValorInformado.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlValorInformado.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlValorInformado.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlValorInformado.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlValorInformado.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlValorInformado.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlValorInformado.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlValorInformado.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlValorInformado.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlValorInformado.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlValorInformado.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlValorInformado.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlValorInformado.Size = new System.Drawing.Size(692, 330);
            this.pnlValorInformado.TabIndex = 2;
            // 
            // txtValorDiferencaTroca
            // 
            this.txtValorDiferencaTroca.BorderColor = System.Drawing.Color.Silver;
            this.txtValorDiferencaTroca.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorDiferencaTroca.BorderWidth = 1;
            this.txtValorDiferencaTroca.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorDiferencaTroca.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorDiferencaTroca.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorDiferencaTroca.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorDiferencaTroca.Decimals = 2;
            this.txtValorDiferencaTroca.Enabled = false;
            this.txtValorDiferencaTroca.IsEnterTab = true;
            this.txtValorDiferencaTroca.IsRequired = false;
            this.txtValorDiferencaTroca.IsSelctAllOnEnter = true;
            this.txtValorDiferencaTroca.Location = new System.Drawing.Point(484, 302);
            this.txtValorDiferencaTroca.Name = "txtValorDiferencaTroca";
            this.txtValorDiferencaTroca.Size = new System.Drawing.Size(200, 25);
            this.txtValorDiferencaTroca.TabIndex = 10;
            this.txtValorDiferencaTroca.Text = "0,00";
            this.txtValorDiferencaTroca.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorDiferencaTroca.TextMaxLength = 0;
            // 
            // txtValorDiferencaDeposito
            // 
            this.txtValorDiferencaDeposito.BorderColor = System.Drawing.Color.Silver;
            this.txtValorDiferencaDeposito.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorDiferencaDeposito.BorderWidth = 1;
            this.txtValorDiferencaDeposito.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorDiferencaDeposito.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorDiferencaDeposito.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorDiferencaDeposito.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorDiferencaDeposito.Decimals = 2;
            this.txtValorDiferencaDeposito.Enabled = false;
            this.txtValorDiferencaDeposito.IsEnterTab = true;
            this.txtValorDiferencaDeposito.IsRequired = false;
            this.txtValorDiferencaDeposito.IsSelctAllOnEnter = true;
            this.txtValorDiferencaDeposito.Location = new System.Drawing.Point(484, 271);
            this.txtValorDiferencaDeposito.Name = "txtValorDiferencaDeposito";
            this.txtValorDiferencaDeposito.Size = new System.Drawing.Size(200, 25);
            this.txtValorDiferencaDeposito.TabIndex = 9;
            this.txtValorDiferencaDeposito.Text = "0,00";
            this.txtValorDiferencaDeposito.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorDiferencaDeposito.TextMaxLength = 0;
            // 
            // txtValorDiferencaPix
            // 
            this.txtValorDiferencaPix.BorderColor = System.Drawing.Color.Silver;
            this.txtValorDiferencaPix.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorDiferencaPix.BorderWidth = 1;
            this.txtValorDiferencaPix.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorDiferencaPix.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorDiferencaPix.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorDiferencaPix.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorDiferencaPix.Decimals = 2;
            this.txtValorDiferencaPix.Enabled = false;
            this.txtValorDiferencaPix.IsEnterTab = true;
            this.txtValorDiferencaPix.IsRequired = false;
            this.txtValorDiferencaPix.IsSelctAllOnEnter = true;
            this.txtValorDiferencaPix.Location = new System.Drawing.Point(484, 240);
            this.txtValorDiferencaPix.Name = "txtValorDiferencaPix";
            this.txtValorDiferencaPix.Size = new System.Drawing.Size(200, 25);
            this.txtValorDiferencaPix.TabIndex = 8;
            this.txtValorDiferencaPix.Text = "0,00";
            this.txtValorDiferencaPix.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorDiferencaPix.TextMaxLength = 0;
            // 
            // txtValorDiferencaCredito
            // 
            this.txtValorDiferencaCredito.BorderColor = System.Drawing.Color.Silver;
            this.txtValorDiferencaCredito.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorDiferencaCredito.BorderWidth = 1;
            this.txtValorDiferencaCredito.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorDiferencaCredito.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorDiferencaCredito.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorDiferencaCredito.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorDiferencaCredito.Decimals = 2;
            this.txtValorDiferencaCredito.Enabled = false;
            this.txtValorDiferencaCredito.IsEnterTab = true;
            this.txtValorDiferencaCredito.IsRequired = false;
            this.txtValorDiferencaCredito.IsSelctAllOnEnter = true;
            this.txtValorDiferencaCredito.Location = new System.Drawing.Point(484, 209);
            this.txtValorDiferencaCredito.Name = "txtValorDiferencaCredito";
            this.txtValorDiferencaCredito.Size = new System.Drawing.Size(200, 25);
            this.txtValorDiferencaCredito.TabIndex = 7;
            this.txtValorDiferencaCredito.Text = "0,00";
            this.txtValorDiferencaCredito.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorDiferencaCredito.TextMaxLength = 0;
            // 
            // txtValorDiferencaBoleto
            // 
            this.txtValorDiferencaBoleto.BorderColor = System.Drawing.Color.Silver;
            this.txtValorDiferencaBoleto.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorDiferencaBoleto.BorderWidth = 1;
            this.txtValorDiferencaBoleto.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorDiferencaBoleto.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorDiferencaBoleto.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorDiferencaBoleto.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorDiferencaBoleto.Decimals = 2;
            this.txtValorDiferencaBoleto.Enabled = false;
            this.txtValorDiferencaBoleto.IsEnterTab = true;
            this.txtValorDiferencaBoleto.IsRequired = false;
            this.txtValorDiferencaBoleto.IsSelctAllOnEnter = true;
            this.txtValorDiferencaBoleto.Location = new System.Drawing.Point(484, 178);
            this.txtValorDiferencaBoleto.Name = "txtValorDiferencaBoleto";
            this.txtValorDiferencaBoleto.Size = new System.Drawing.Size(200, 25);
            this.txtValorDiferencaBoleto.TabIndex = 6;
            this.txtValorDiferencaBoleto.Text = "0,00";
            this.txtValorDiferencaBoleto.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorDiferencaBoleto.TextMaxLength = 0;
            // 
            // txtValorDiferencaVale
            // 
            this.txtValorDiferencaVale.BorderColor = System.Drawing.Color.Silver;
            this.txtValorDiferencaVale.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorDiferencaVale.BorderWidth = 1;
            this.txtValorDiferencaVale.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorDiferencaVale.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorDiferencaVale.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorDiferencaVale.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorDiferencaVale.Decimals = 2;
            this.txtValorDiferencaVale.Enabled = false;
            this.txtValorDiferencaVale.IsEnterTab = true;
            this.txtValorDiferencaVale.IsRequired = false;
            this.txtValorDiferencaVale.IsSelctAllOnEnter = true;
            this.txtValorDiferencaVale.Location = new System.Drawing.Point(484, 147);
            this.txtValorDiferencaVale.Name = "txtValorDiferencaVale";
            this.txtValorDiferencaVale.Size = new System.Drawing.Size(200, 25);
            this.txtValorDiferencaVale.TabIndex = 5;
            this.txtValorDiferencaVale.Text = "0,00";
            this.txtValorDiferencaVale.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorDiferencaVale.TextMaxLength = 0;
            // 
            // txtValorDiferencaCheque
            // 
            this.txtValorDiferencaCheque.BorderColor = System.Drawing.Color.Silver;
            this.txtValorDiferencaCheque.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorDiferencaCheque.BorderWidth = 1;
            this.txtValorDiferencaCheque.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorDiferencaCheque.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorDiferencaCheque.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorDiferencaCheque.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorDiferencaCheque.Decimals = 2;
            this.txtValorDiferencaCheque.Enabled = false;
            this.txtValorDiferencaCheque.IsEnterTab = true;
            this.txtValorDiferencaCheque.IsRequired = false;
            this.txtValorDiferencaCheque.IsSelctAllOnEnter = true;
            this.txtValorDiferencaCheque.Location = new System.Drawing.Point(484, 116);
            this.txtValorDiferencaCheque.Name = "txtValorDiferencaCheque";
            this.txtValorDiferencaCheque.Size = new System.Drawing.Size(200, 25);
            this.txtValorDiferencaCheque.TabIndex = 4;
            this.txtValorDiferencaCheque.Text = "0,00";
            this.txtValorDiferencaCheque.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorDiferencaCheque.TextMaxLength = 0;
            // 
            // txtValorDiferencaCrediario
            // 
            this.txtValorDiferencaCrediario.BorderColor = System.Drawing.Color.Silver;
            this.txtValorDiferencaCrediario.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorDiferencaCrediario.BorderWidth = 1;
            this.txtValorDiferencaCrediario.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorDiferencaCrediario.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorDiferencaCrediario.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorDiferencaCrediario.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorDiferencaCrediario.Decimals = 2;
            this.txtValorDiferencaCrediario.Enabled = false;
            this.txtValorDiferencaCrediario.IsEnterTab = true;
            this.txtValorDiferencaCrediario.IsRequired = false;
            this.txtValorDiferencaCrediario.IsSelctAllOnEnter = true;
            this.txtValorDiferencaCrediario.Location = new System.Drawing.Point(484, 85);
            this.txtValorDiferencaCrediario.Name = "txtValorDiferencaCrediario";
            this.txtValorDiferencaCrediario.Size = new System.Drawing.Size(200, 25);
            this.txtValorDiferencaCrediario.TabIndex = 3;
            this.txtValorDiferencaCrediario.Text = "0,00";
            this.txtValorDiferencaCrediario.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorDiferencaCrediario.TextMaxLength = 0;
            // 
            // txtValorDiferencaCartao
            // 
            this.txtValorDiferencaCartao.BorderColor = System.Drawing.Color.Silver;
            this.txtValorDiferencaCartao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorDiferencaCartao.BorderWidth = 1;
            this.txtValorDiferencaCartao.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorDiferencaCartao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorDiferencaCartao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorDiferencaCartao.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorDiferencaCartao.Decimals = 2;
            this.txtValorDiferencaCartao.Enabled = false;
            this.txtValorDiferencaCartao.IsEnterTab = true;
            this.txtValorDiferencaCartao.IsRequired = false;
            this.txtValorDiferencaCartao.IsSelctAllOnEnter = true;
            this.txtValorDiferencaCartao.Location = new System.Drawing.Point(484, 54);
            this.txtValorDiferencaCartao.Name = "txtValorDiferencaCartao";
            this.txtValorDiferencaCartao.Size = new System.Drawing.Size(200, 25);
            this.txtValorDiferencaCartao.TabIndex = 2;
            this.txtValorDiferencaCartao.Text = "0,00";
            this.txtValorDiferencaCartao.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorDiferencaCartao.TextMaxLength = 0;
            // 
            // txtValorDiferencaDinheiro
            // 
            this.txtValorDiferencaDinheiro.BorderColor = System.Drawing.Color.Silver;
            this.txtValorDiferencaDinheiro.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorDiferencaDinheiro.BorderWidth = 1;
            this.txtValorDiferencaDinheiro.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorDiferencaDinheiro.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorDiferencaDinheiro.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorDiferencaDinheiro.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorDiferencaDinheiro.Decimals = 2;
            this.txtValorDiferencaDinheiro.Enabled = false;
            this.txtValorDiferencaDinheiro.IsEnterTab = true;
            this.txtValorDiferencaDinheiro.IsRequired = false;
            this.txtValorDiferencaDinheiro.IsSelctAllOnEnter = true;
            this.txtValorDiferencaDinheiro.Location = new System.Drawing.Point(484, 23);
            this.txtValorDiferencaDinheiro.Name = "txtValorDiferencaDinheiro";
            this.txtValorDiferencaDinheiro.Size = new System.Drawing.Size(200, 25);
            this.txtValorDiferencaDinheiro.TabIndex = 1;
            this.txtValorDiferencaDinheiro.Text = "0,00";
            this.txtValorDiferencaDinheiro.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorDiferencaDinheiro.TextMaxLength = 0;
            // 
            // txtValorCalculadoTroca
            // 
            this.txtValorCalculadoTroca.BorderColor = System.Drawing.Color.Silver;
            this.txtValorCalculadoTroca.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorCalculadoTroca.BorderWidth = 1;
            this.txtValorCalculadoTroca.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorCalculadoTroca.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorCalculadoTroca.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorCalculadoTroca.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorCalculadoTroca.Decimals = 2;
            this.txtValorCalculadoTroca.Enabled = false;
            this.txtValorCalculadoTroca.IsEnterTab = true;
            this.txtValorCalculadoTroca.IsRequired = false;
            this.txtValorCalculadoTroca.IsSelctAllOnEnter = true;
            this.txtValorCalculadoTroca.Location = new System.Drawing.Point(278, 302);
            this.txtValorCalculadoTroca.Name = "txtValorCalculadoTroca";
            this.txtValorCalculadoTroca.Size = new System.Drawing.Size(200, 25);
            this.txtValorCalculadoTroca.TabIndex = 10;
            this.txtValorCalculadoTroca.Text = "0,00";
            this.txtValorCalculadoTroca.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorCalculadoTroca.TextMaxLength = 0;
            // 
            // txtValorCalculadoDeposito
            // 
            this.txtValorCalculadoDeposito.BorderColor = System.Drawing.Color.Silver;
            this.txtValorCalculadoDeposito.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorCalculadoDeposito.BorderWidth = 1;
            this.txtValorCalculadoDeposito.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorCalculadoDeposito.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorCalculadoDeposito.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorCalculadoDeposito.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorCalculadoDeposito.Decimals = 2;
            this.txtValorCalculadoDeposito.Enabled = false;
            this.txtValorCalculadoDeposito.IsEnterTab = true;
            this.txtValorCalculadoDeposito.IsRequired = false;
            this.txtValorCalculadoDeposito.IsSelctAllOnEnter = true;
            this.txtValorCalculadoDeposito.Location = new System.Drawing.Point(278, 271);
            this.txtValorCalculadoDeposito.Name = "txtValorCalculadoDeposito";
            this.txtValorCalculadoDeposito.Size = new System.Drawing.Size(200, 25);
            this.txtValorCalculadoDeposito.TabIndex = 9;
            this.txtValorCalculadoDeposito.Text = "0,00";
            this.txtValorCalculadoDeposito.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorCalculadoDeposito.TextMaxLength = 0;
            // 
            // txtValorCalculadoPix
            // 
            this.txtValorCalculadoPix.BorderColor = System.Drawing.Color.Silver;
            this.txtValorCalculadoPix.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorCalculadoPix.BorderWidth = 1;
            this.txtValorCalculadoPix.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorCalculadoPix.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorCalculadoPix.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorCalculadoPix.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorCalculadoPix.Decimals = 2;
            this.txtValorCalculadoPix.Enabled = false;
            this.txtValorCalculadoPix.IsEnterTab = true;
            this.txtValorCalculadoPix.IsRequired = false;
            this.txtValorCalculadoPix.IsSelctAllOnEnter = true;
            this.txtValorCalculadoPix.Location = new System.Drawing.Point(278, 240);
            this.txtValorCalculadoPix.Name = "txtValorCalculadoPix";
            this.txtValorCalculadoPix.Size = new System.Drawing.Size(200, 25);
            this.txtValorCalculadoPix.TabIndex = 8;
            this.txtValorCalculadoPix.Text = "0,00";
            this.txtValorCalculadoPix.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorCalculadoPix.TextMaxLength = 0;
            // 
            // txtValorCalculadoCredito
            // 
            this.txtValorCalculadoCredito.BorderColor = System.Drawing.Color.Silver;
            this.txtValorCalculadoCredito.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorCalculadoCredito.BorderWidth = 1;
            this.txtValorCalculadoCredito.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorCalculadoCredito.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorCalculadoCredito.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorCalculadoCredito.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorCalculadoCredito.Decimals = 2;
            this.txtValorCalculadoCredito.Enabled = false;
            this.txtValorCalculadoCredito.IsEnterTab = true;
            this.txtValorCalculadoCredito.IsRequired = false;
            this.txtValorCalculadoCredito.IsSelctAllOnEnter = true;
            this.txtValorCalculadoCredito.Location = new System.Drawing.Point(278, 209);
            this.txtValorCalculadoCredito.Name = "txtValorCalculadoCredito";
            this.txtValorCalculadoCredito.Size = new System.Drawing.Size(200, 25);
            this.txtValorCalculadoCredito.TabIndex = 7;
            this.txtValorCalculadoCredito.Text = "0,00";
            this.txtValorCalculadoCredito.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorCalculadoCredito.TextMaxLength = 0;
            // 
            // txtValorCalculadoBoleto
            // 
            this.txtValorCalculadoBoleto.BorderColor = System.Drawing.Color.Silver;
            this.txtValorCalculadoBoleto.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorCalculadoBoleto.BorderWidth = 1;
            this.txtValorCalculadoBoleto.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorCalculadoBoleto.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorCalculadoBoleto.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorCalculadoBoleto.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorCalculadoBoleto.Decimals = 2;
            this.txtValorCalculadoBoleto.Enabled = false;
            this.txtValorCalculadoBoleto.IsEnterTab = true;
            this.txtValorCalculadoBoleto.IsRequired = false;
            this.txtValorCalculadoBoleto.IsSelctAllOnEnter = true;
            this.txtValorCalculadoBoleto.Location = new System.Drawing.Point(278, 178);
            this.txtValorCalculadoBoleto.Name = "txtValorCalculadoBoleto";
            this.txtValorCalculadoBoleto.Size = new System.Drawing.Size(200, 25);
            this.txtValorCalculadoBoleto.TabIndex = 6;
            this.txtValorCalculadoBoleto.Text = "0,00";
            this.txtValorCalculadoBoleto.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorCalculadoBoleto.TextMaxLength = 0;
            // 
            // txtValorCalculadoVale
            // 
            this.txtValorCalculadoVale.BorderColor = System.Drawing.Color.Silver;
            this.txtValorCalculadoVale.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorCalculadoVale.BorderWidth = 1;
            this.txtValorCalculadoVale.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorCalculadoVale.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorCalculadoVale.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorCalculadoVale.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorCalculadoVale.Decimals = 2;
            this.txtValorCalculadoVale.Enabled = false;
            this.txtValorCalculadoVale.IsEnterTab = true;
            this.txtValorCalculadoVale.IsRequired = false;
            this.txtValorCalculadoVale.IsSelctAllOnEnter = true;
            this.txtValorCalculadoVale.Location = new System.Drawing.Point(278, 147);
            this.txtValorCalculadoVale.Name = "txtValorCalculadoVale";
            this.txtValorCalculadoVale.Size = new System.Drawing.Size(200, 25);
            this.txtValorCalculadoVale.TabIndex = 5;
            this.txtValorCalculadoVale.Text = "0,00";
            this.txtValorCalculadoVale.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorCalculadoVale.TextMaxLength = 0;
            // 
            // txtValorCalculadoCheque
            // 
            this.txtValorCalculadoCheque.BorderColor = System.Drawing.Color.Silver;
            this.txtValorCalculadoCheque.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorCalculadoCheque.BorderWidth = 1;
            this.txtValorCalculadoCheque.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorCalculadoCheque.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorCalculadoCheque.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorCalculadoCheque.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorCalculadoCheque.Decimals = 2;
            this.txtValorCalculadoCheque.Enabled = false;
            this.txtValorCalculadoCheque.IsEnterTab = true;
            this.txtValorCalculadoCheque.IsRequired = false;
            this.txtValorCalculadoCheque.IsSelctAllOnEnter = true;
            this.txtValorCalculadoCheque.Location = new System.Drawing.Point(278, 116);
            this.txtValorCalculadoCheque.Name = "txtValorCalculadoCheque";
            this.txtValorCalculadoCheque.Size = new System.Drawing.Size(200, 25);
            this.txtValorCalculadoCheque.TabIndex = 4;
            this.txtValorCalculadoCheque.Text = "0,00";
            this.txtValorCalculadoCheque.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorCalculadoCheque.TextMaxLength = 0;
            // 
            // txtValorCalculadoCrediario
            // 
            this.txtValorCalculadoCrediario.BorderColor = System.Drawing.Color.Silver;
            this.txtValorCalculadoCrediario.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorCalculadoCrediario.BorderWidth = 1;
            this.txtValorCalculadoCrediario.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorCalculadoCrediario.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorCalculadoCrediario.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorCalculadoCrediario.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorCalculadoCrediario.Decimals = 2;
            this.txtValorCalculadoCrediario.Enabled = false;
            this.txtValorCalculadoCrediario.IsEnterTab = true;
            this.txtValorCalculadoCrediario.IsRequired = false;
            this.txtValorCalculadoCrediario.IsSelctAllOnEnter = true;
            this.txtValorCalculadoCrediario.Location = new System.Drawing.Point(278, 85);
            this.txtValorCalculadoCrediario.Name = "txtValorCalculadoCrediario";
            this.txtValorCalculadoCrediario.Size = new System.Drawing.Size(200, 25);
            this.txtValorCalculadoCrediario.TabIndex = 3;
            this.txtValorCalculadoCrediario.Text = "0,00";
            this.txtValorCalculadoCrediario.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorCalculadoCrediario.TextMaxLength = 0;
            // 
            // txtValorCalculadoCartao
            // 
            this.txtValorCalculadoCartao.BorderColor = System.Drawing.Color.Silver;
            this.txtValorCalculadoCartao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorCalculadoCartao.BorderWidth = 1;
            this.txtValorCalculadoCartao.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorCalculadoCartao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorCalculadoCartao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorCalculadoCartao.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorCalculadoCartao.Decimals = 2;
            this.txtValorCalculadoCartao.Enabled = false;
            this.txtValorCalculadoCartao.IsEnterTab = true;
            this.txtValorCalculadoCartao.IsRequired = false;
            this.txtValorCalculadoCartao.IsSelctAllOnEnter = true;
            this.txtValorCalculadoCartao.Location = new System.Drawing.Point(278, 54);
            this.txtValorCalculadoCartao.Name = "txtValorCalculadoCartao";
            this.txtValorCalculadoCartao.Size = new System.Drawing.Size(200, 25);
            this.txtValorCalculadoCartao.TabIndex = 2;
            this.txtValorCalculadoCartao.Text = "0,00";
            this.txtValorCalculadoCartao.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorCalculadoCartao.TextMaxLength = 0;
            // 
            // txtValorCalculadoDinheiro
            // 
            this.txtValorCalculadoDinheiro.BorderColor = System.Drawing.Color.Silver;
            this.txtValorCalculadoDinheiro.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorCalculadoDinheiro.BorderWidth = 1;
            this.txtValorCalculadoDinheiro.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorCalculadoDinheiro.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorCalculadoDinheiro.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorCalculadoDinheiro.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorCalculadoDinheiro.Decimals = 2;
            this.txtValorCalculadoDinheiro.Enabled = false;
            this.txtValorCalculadoDinheiro.IsEnterTab = true;
            this.txtValorCalculadoDinheiro.IsRequired = false;
            this.txtValorCalculadoDinheiro.IsSelctAllOnEnter = true;
            this.txtValorCalculadoDinheiro.Location = new System.Drawing.Point(278, 23);
            this.txtValorCalculadoDinheiro.Name = "txtValorCalculadoDinheiro";
            this.txtValorCalculadoDinheiro.Size = new System.Drawing.Size(200, 25);
            this.txtValorCalculadoDinheiro.TabIndex = 1;
            this.txtValorCalculadoDinheiro.Text = "0,00";
            this.txtValorCalculadoDinheiro.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorCalculadoDinheiro.TextMaxLength = 0;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Dock = System.Windows.Forms.DockStyle.Right;
            this.label6.Location = new System.Drawing.Point(626, 1);
            this.label6.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(63, 18);
            this.label6.TabIndex = 0;
            this.label6.Text = "Diferença";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTroca
            // 
            this.lblTroca.AutoSize = true;
            this.lblTroca.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTroca.Location = new System.Drawing.Point(3, 300);
            this.lblTroca.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblTroca.Name = "lblTroca";
            this.lblTroca.Size = new System.Drawing.Size(63, 29);
            this.lblTroca.TabIndex = 19;
            this.lblTroca.Text = "Troca:";
            this.lblTroca.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblDeposito
            // 
            this.lblDeposito.AutoSize = true;
            this.lblDeposito.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDeposito.Location = new System.Drawing.Point(3, 269);
            this.lblDeposito.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblDeposito.Name = "lblDeposito";
            this.lblDeposito.Size = new System.Drawing.Size(63, 29);
            this.lblDeposito.TabIndex = 9;
            this.lblDeposito.Text = "Depósito:";
            this.lblDeposito.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblPix
            // 
            this.lblPix.AutoSize = true;
            this.lblPix.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPix.Location = new System.Drawing.Point(3, 238);
            this.lblPix.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblPix.Name = "lblPix";
            this.lblPix.Size = new System.Drawing.Size(63, 29);
            this.lblPix.TabIndex = 8;
            this.lblPix.Text = "Pix:";
            this.lblPix.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCredito
            // 
            this.lblCredito.AutoSize = true;
            this.lblCredito.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblCredito.Location = new System.Drawing.Point(3, 207);
            this.lblCredito.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblCredito.Name = "lblCredito";
            this.lblCredito.Size = new System.Drawing.Size(63, 29);
            this.lblCredito.TabIndex = 7;
            this.lblCredito.Text = "Crédito:";
            this.lblCredito.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblBoleto
            // 
            this.lblBoleto.AutoSize = true;
            this.lblBoleto.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblBoleto.Location = new System.Drawing.Point(3, 176);
            this.lblBoleto.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblBoleto.Name = "lblBoleto";
            this.lblBoleto.Size = new System.Drawing.Size(63, 29);
            this.lblBoleto.TabIndex = 6;
            this.lblBoleto.Text = "Boleto:";
            this.lblBoleto.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Dock = System.Windows.Forms.DockStyle.Right;
            this.label7.Location = new System.Drawing.Point(382, 1);
            this.label7.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(96, 18);
            this.label7.TabIndex = 0;
            this.label7.Text = "Valor Calculado";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtValorInformadoDinheiro
            // 
            this.txtValorInformadoDinheiro.BorderColor = System.Drawing.Color.Silver;
            this.txtValorInformadoDinheiro.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorInformadoDinheiro.BorderWidth = 1;
            this.txtValorInformadoDinheiro.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorInformadoDinheiro.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorInformadoDinheiro.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorInformadoDinheiro.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorInformadoDinheiro.Decimals = 2;
            this.txtValorInformadoDinheiro.IsEnterTab = true;
            this.txtValorInformadoDinheiro.IsRequired = false;
            this.txtValorInformadoDinheiro.IsSelctAllOnEnter = true;
            this.txtValorInformadoDinheiro.Location = new System.Drawing.Point(72, 23);
            this.txtValorInformadoDinheiro.Name = "txtValorInformadoDinheiro";
            this.txtValorInformadoDinheiro.Size = new System.Drawing.Size(200, 25);
            this.txtValorInformadoDinheiro.TabIndex = 10;
            this.txtValorInformadoDinheiro.Text = "0,00";
            this.txtValorInformadoDinheiro.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorInformadoDinheiro.TextMaxLength = 0;
            this.txtValorInformadoDinheiro.TextChanged += new System.EventHandler(this.TxtDinheiroInformado_TextChanged);
            this.txtValorInformadoDinheiro.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtValorInformado_KeyDown);
            // 
            // txtValorInformadoCartao
            // 
            this.txtValorInformadoCartao.BorderColor = System.Drawing.Color.Silver;
            this.txtValorInformadoCartao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorInformadoCartao.BorderWidth = 1;
            this.txtValorInformadoCartao.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorInformadoCartao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorInformadoCartao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorInformadoCartao.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorInformadoCartao.Decimals = 2;
            this.txtValorInformadoCartao.IsEnterTab = true;
            this.txtValorInformadoCartao.IsRequired = false;
            this.txtValorInformadoCartao.IsSelctAllOnEnter = true;
            this.txtValorInformadoCartao.Location = new System.Drawing.Point(72, 54);
            this.txtValorInformadoCartao.Name = "txtValorInformadoCartao";
            this.txtValorInformadoCartao.Size = new System.Drawing.Size(200, 25);
            this.txtValorInformadoCartao.TabIndex = 11;
            this.txtValorInformadoCartao.Text = "0,00";
            this.txtValorInformadoCartao.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorInformadoCartao.TextMaxLength = 0;
            this.txtValorInformadoCartao.TextChanged += new System.EventHandler(this.TxtCartaoInformado_TextChanged);
            this.txtValorInformadoCartao.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtValorInformado_KeyDown);
            // 
            // txtValorInformadoCrediario
            // 
            this.txtValorInformadoCrediario.BorderColor = System.Drawing.Color.Silver;
            this.txtValorInformadoCrediario.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorInformadoCrediario.BorderWidth = 1;
            this.txtValorInformadoCrediario.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorInformadoCrediario.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorInformadoCrediario.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorInformadoCrediario.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorInformadoCrediario.Decimals = 2;
            this.txtValorInformadoCrediario.IsEnterTab = true;
            this.txtValorInformadoCrediario.IsRequired = false;
            this.txtValorInformadoCrediario.IsSelctAllOnEnter = true;
            this.txtValorInformadoCrediario.Location = new System.Drawing.Point(72, 85);
            this.txtValorInformadoCrediario.Name = "txtValorInformadoCrediario";
            this.txtValorInformadoCrediario.Size = new System.Drawing.Size(200, 25);
            this.txtValorInformadoCrediario.TabIndex = 12;
            this.txtValorInformadoCrediario.Text = "0,00";
            this.txtValorInformadoCrediario.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorInformadoCrediario.TextMaxLength = 0;
            this.txtValorInformadoCrediario.TextChanged += new System.EventHandler(this.TxtCrediarioInformado_TextChanged);
            this.txtValorInformadoCrediario.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtValorInformado_KeyDown);
            // 
            // txtValorInformadoCheque
            // 
            this.txtValorInformadoCheque.BorderColor = System.Drawing.Color.Silver;
            this.txtValorInformadoCheque.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorInformadoCheque.BorderWidth = 1;
            this.txtValorInformadoCheque.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorInformadoCheque.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorInformadoCheque.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorInformadoCheque.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorInformadoCheque.Decimals = 2;
            this.txtValorInformadoCheque.IsEnterTab = true;
            this.txtValorInformadoCheque.IsRequired = false;
            this.txtValorInformadoCheque.IsSelctAllOnEnter = true;
            this.txtValorInformadoCheque.Location = new System.Drawing.Point(72, 116);
            this.txtValorInformadoCheque.Name = "txtValorInformadoCheque";
            this.txtValorInformadoCheque.Size = new System.Drawing.Size(200, 25);
            this.txtValorInformadoCheque.TabIndex = 13;
            this.txtValorInformadoCheque.Text = "0,00";
            this.txtValorInformadoCheque.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorInformadoCheque.TextMaxLength = 0;
            this.txtValorInformadoCheque.TextChanged += new System.EventHandler(this.TxtChequeInformado_TextChanged);
            this.txtValorInformadoCheque.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtValorInformado_KeyDown);
            // 
            // txtValorInformadoVale
            // 
            this.txtValorInformadoVale.BorderColor = System.Drawing.Color.Silver;
            this.txtValorInformadoVale.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorInformadoVale.BorderWidth = 1;
            this.txtValorInformadoVale.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorInformadoVale.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorInformadoVale.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorInformadoVale.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorInformadoVale.Decimals = 2;
            this.txtValorInformadoVale.IsEnterTab = true;
            this.txtValorInformadoVale.IsRequired = false;
            this.txtValorInformadoVale.IsSelctAllOnEnter = true;
            this.txtValorInformadoVale.Location = new System.Drawing.Point(72, 147);
            this.txtValorInformadoVale.Name = "txtValorInformadoVale";
            this.txtValorInformadoVale.Size = new System.Drawing.Size(200, 25);
            this.txtValorInformadoVale.TabIndex = 14;
            this.txtValorInformadoVale.Text = "0,00";
            this.txtValorInformadoVale.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorInformadoVale.TextMaxLength = 0;
            this.txtValorInformadoVale.TextChanged += new System.EventHandler(this.TxtValeInformado_TextChanged);
            this.txtValorInformadoVale.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtValorInformado_KeyDown);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Dock = System.Windows.Forms.DockStyle.Right;
            this.label13.Location = new System.Drawing.Point(174, 1);
            this.label13.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(98, 18);
            this.label13.TabIndex = 0;
            this.label13.Text = "Valor Informado";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblDinheiro
            // 
            this.lblDinheiro.AutoSize = true;
            this.lblDinheiro.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDinheiro.Location = new System.Drawing.Point(3, 21);
            this.lblDinheiro.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblDinheiro.Name = "lblDinheiro";
            this.lblDinheiro.Size = new System.Drawing.Size(63, 29);
            this.lblDinheiro.TabIndex = 1;
            this.lblDinheiro.Text = "Dinheiro:";
            this.lblDinheiro.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCartao
            // 
            this.lblCartao.AutoSize = true;
            this.lblCartao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblCartao.Location = new System.Drawing.Point(3, 52);
            this.lblCartao.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblCartao.Name = "lblCartao";
            this.lblCartao.Size = new System.Drawing.Size(63, 29);
            this.lblCartao.TabIndex = 2;
            this.lblCartao.Text = "Cartão:";
            this.lblCartao.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCrediario
            // 
            this.lblCrediario.AutoSize = true;
            this.lblCrediario.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblCrediario.Location = new System.Drawing.Point(3, 83);
            this.lblCrediario.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblCrediario.Name = "lblCrediario";
            this.lblCrediario.Size = new System.Drawing.Size(63, 29);
            this.lblCrediario.TabIndex = 3;
            this.lblCrediario.Text = "Crediário:";
            this.lblCrediario.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCheque
            // 
            this.lblCheque.AutoSize = true;
            this.lblCheque.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblCheque.Location = new System.Drawing.Point(3, 114);
            this.lblCheque.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblCheque.Name = "lblCheque";
            this.lblCheque.Size = new System.Drawing.Size(63, 29);
            this.lblCheque.TabIndex = 4;
            this.lblCheque.Text = "Cheque:";
            this.lblCheque.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblVale
            // 
            this.lblVale.AutoSize = true;
            this.lblVale.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblVale.Location = new System.Drawing.Point(3, 145);
            this.lblVale.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblVale.Name = "lblVale";
            this.lblVale.Size = new System.Drawing.Size(63, 29);
            this.lblVale.TabIndex = 5;
            this.lblVale.Text = "Vale:";
            this.lblVale.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtValorInformadoBoleto
            // 
            this.txtValorInformadoBoleto.BorderColor = System.Drawing.Color.Silver;
            this.txtValorInformadoBoleto.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorInformadoBoleto.BorderWidth = 1;
            this.txtValorInformadoBoleto.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorInformadoBoleto.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorInformadoBoleto.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorInformadoBoleto.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorInformadoBoleto.Decimals = 2;
            this.txtValorInformadoBoleto.IsEnterTab = true;
            this.txtValorInformadoBoleto.IsRequired = false;
            this.txtValorInformadoBoleto.IsSelctAllOnEnter = true;
            this.txtValorInformadoBoleto.Location = new System.Drawing.Point(72, 178);
            this.txtValorInformadoBoleto.Name = "txtValorInformadoBoleto";
            this.txtValorInformadoBoleto.Size = new System.Drawing.Size(200, 25);
            this.txtValorInformadoBoleto.TabIndex = 15;
            this.txtValorInformadoBoleto.Text = "0,00";
            this.txtValorInformadoBoleto.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorInformadoBoleto.TextMaxLength = 0;
            this.txtValorInformadoBoleto.TextChanged += new System.EventHandler(this.TxtBoletoInformado_TextChanged);
            this.txtValorInformadoBoleto.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtValorInformado_KeyDown);
            // 
            // txtValorInformadoCredito
            // 
            this.txtValorInformadoCredito.BorderColor = System.Drawing.Color.Silver;
            this.txtValorInformadoCredito.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorInformadoCredito.BorderWidth = 1;
            this.txtValorInformadoCredito.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorInformadoCredito.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorInformadoCredito.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorInformadoCredito.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorInformadoCredito.Decimals = 2;
            this.txtValorInformadoCredito.IsEnterTab = true;
            this.txtValorInformadoCredito.IsRequired = false;
            this.txtValorInformadoCredito.IsSelctAllOnEnter = true;
            this.txtValorInformadoCredito.Location = new System.Drawing.Point(72, 209);
            this.txtValorInformadoCredito.Name = "txtValorInformadoCredito";
            this.txtValorInformadoCredito.Size = new System.Drawing.Size(200, 25);
            this.txtValorInformadoCredito.TabIndex = 16;
            this.txtValorInformadoCredito.Text = "0,00";
            this.txtValorInformadoCredito.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorInformadoCredito.TextMaxLength = 0;
            this.txtValorInformadoCredito.TextChanged += new System.EventHandler(this.TxtCreditoInformado_TextChanged);
            this.txtValorInformadoCredito.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtValorInformado_KeyDown);
            // 
            // txtValorInformadoPix
            // 
            this.txtValorInformadoPix.BorderColor = System.Drawing.Color.Silver;
            this.txtValorInformadoPix.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorInformadoPix.BorderWidth = 1;
            this.txtValorInformadoPix.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorInformadoPix.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorInformadoPix.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorInformadoPix.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorInformadoPix.Decimals = 2;
            this.txtValorInformadoPix.IsEnterTab = true;
            this.txtValorInformadoPix.IsRequired = false;
            this.txtValorInformadoPix.IsSelctAllOnEnter = true;
            this.txtValorInformadoPix.Location = new System.Drawing.Point(72, 240);
            this.txtValorInformadoPix.Name = "txtValorInformadoPix";
            this.txtValorInformadoPix.Size = new System.Drawing.Size(200, 25);
            this.txtValorInformadoPix.TabIndex = 17;
            this.txtValorInformadoPix.Text = "0,00";
            this.txtValorInformadoPix.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorInformadoPix.TextMaxLength = 0;
            this.txtValorInformadoPix.TextChanged += new System.EventHandler(this.TxtValorInformadoPix_TextChanged);
            this.txtValorInformadoPix.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtValorInformado_KeyDown);
            // 
            // txtValorInformadoDeposito
            // 
            this.txtValorInformadoDeposito.BorderColor = System.Drawing.Color.Silver;
            this.txtValorInformadoDeposito.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorInformadoDeposito.BorderWidth = 1;
            this.txtValorInformadoDeposito.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorInformadoDeposito.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorInformadoDeposito.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorInformadoDeposito.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorInformadoDeposito.Decimals = 2;
            this.txtValorInformadoDeposito.IsEnterTab = true;
            this.txtValorInformadoDeposito.IsRequired = false;
            this.txtValorInformadoDeposito.IsSelctAllOnEnter = true;
            this.txtValorInformadoDeposito.Location = new System.Drawing.Point(72, 271);
            this.txtValorInformadoDeposito.Name = "txtValorInformadoDeposito";
            this.txtValorInformadoDeposito.Size = new System.Drawing.Size(200, 25);
            this.txtValorInformadoDeposito.TabIndex = 18;
            this.txtValorInformadoDeposito.Text = "0,00";
            this.txtValorInformadoDeposito.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorInformadoDeposito.TextMaxLength = 0;
            this.txtValorInformadoDeposito.TextChanged += new System.EventHandler(this.TxtValorInformadoDeposito_TextChanged);
            this.txtValorInformadoDeposito.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtValorInformado_KeyDown);
            // 
            // txtValorInformadoTroca
            // 
            this.txtValorInformadoTroca.BorderColor = System.Drawing.Color.Silver;
            this.txtValorInformadoTroca.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorInformadoTroca.BorderWidth = 1;
            this.txtValorInformadoTroca.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorInformadoTroca.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorInformadoTroca.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorInformadoTroca.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValorInformadoTroca.Decimals = 2;
            this.txtValorInformadoTroca.IsEnterTab = true;
            this.txtValorInformadoTroca.IsRequired = false;
            this.txtValorInformadoTroca.IsSelctAllOnEnter = true;
            this.txtValorInformadoTroca.Location = new System.Drawing.Point(72, 302);
            this.txtValorInformadoTroca.Name = "txtValorInformadoTroca";
            this.txtValorInformadoTroca.Size = new System.Drawing.Size(200, 25);
            this.txtValorInformadoTroca.TabIndex = 20;
            this.txtValorInformadoTroca.Text = "0,00";
            this.txtValorInformadoTroca.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorInformadoTroca.TextMaxLength = 0;
            this.txtValorInformadoTroca.TextChanged += new System.EventHandler(this.TxtValorInformadoTroca_TextChanged);
            this.txtValorInformadoTroca.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtValorInformado_KeyDown);
            // 
            // lblSubInfo
            // 
            this.lblSubInfo.AutoSize = true;
            this.lblSubInfo.Location = new System.Drawing.Point(10, 30);
            this.lblSubInfo.Margin = new System.Windows.Forms.Padding(10, 1, 1, 10);
            this.lblSubInfo.Name = "lblSubInfo";
            this.lblSubInfo.Size = new System.Drawing.Size(51, 18);
            this.lblSubInfo.TabIndex = 1;
            this.lblSubInfo.Text = "Subinfo";
            this.lblSubInfo.Visible = false;
            // 
            // FrmRegistradoraEncerramento
            // 
            this.ClientSize = new System.Drawing.Size(714, 564);
            this.Name = "FrmRegistradoraEncerramento";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmRegistradoraEncerramento_FormClosing);
            this.Shown += new System.EventHandler(this.FrmRegistradoraFechamento_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlValorInformado.ResumeLayout(false);
            this.pnlValorInformado.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
