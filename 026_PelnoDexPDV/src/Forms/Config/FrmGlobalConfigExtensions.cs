/*
 * Sets properties for the TEF, biometrics, PBM, Scanntech and delivery controls, hooks their
 * change handlers, then resumes layout on the form's containers.
 */
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Config
{
partial class FrmGlobalConfig
{
    /// <summary>
    /// Finishes with ResumeLayout(false) on the containers, calling PerformLayout on most of them
    /// and ResumeLayout on the form last.
    /// </summary>
    private void InitializeComponentPart6()
    {
        #region Fields

        #region Config SiTef
        //
        // txtTefNumeroVias
        //
        this.txtTefNumeroVias.Name = "txtTefNumeroVias";
        this.txtTefNumeroVias.Size = new System.Drawing.Size(149, 23);
        this.txtTefNumeroVias.TabIndex = 7;
        this.txtTefNumeroVias.TextMaxLength = 0;
        // 
        // lblCliSiTefPorta
        // 
        this.lblCliSiTefPorta.AutoSize = true;
        this.lblCliSiTefPorta.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblCliSiTefPorta.Location = new System.Drawing.Point(3, 146);
        this.lblCliSiTefPorta.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        this.lblCliSiTefPorta.Name = "lblCliSiTefPorta";
        this.lblCliSiTefPorta.Size = new System.Drawing.Size(124, 27);
        this.lblCliSiTefPorta.TabIndex = 5;
        this.lblCliSiTefPorta.Text = "Porta do Pinpad:";
        this.lblCliSiTefPorta.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // lblCliSiTefNumeroTerminal
        // 
        this.lblCliSiTefNumeroTerminal.AutoSize = true;
        this.lblCliSiTefNumeroTerminal.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblCliSiTefNumeroTerminal.Location = new System.Drawing.Point(3, 117);
        this.lblCliSiTefNumeroTerminal.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        this.lblCliSiTefNumeroTerminal.Name = "lblCliSiTefNumeroTerminal";
        this.lblCliSiTefNumeroTerminal.Size = new System.Drawing.Size(124, 27);
        this.lblCliSiTefNumeroTerminal.TabIndex = 4;
        this.lblCliSiTefNumeroTerminal.Text = "Número do Terminal:";
        this.lblCliSiTefNumeroTerminal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // cmbTefTipo
        // 
        this.cmbTefTipo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cmbTefTipo.FormattingEnabled = true;
        this.cmbTefTipo.Location = new System.Drawing.Point(133, 3);
        this.cmbTefTipo.Name = "cmbTefTipo";
        this.cmbTefTipo.Size = new System.Drawing.Size(149, 23);
        this.cmbTefTipo.TabIndex = 6;
        this.cmbTefTipo.SelectedIndexChanged += new System.EventHandler(this.CmbTefTipo_SelectedValueChanged);
        // 
        // lbTefTipo
        // 
        this.lbTefTipo.AutoSize = true;
        this.lbTefTipo.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lbTefTipo.Location = new System.Drawing.Point(3, 1);
        this.lbTefTipo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        this.lbTefTipo.Name = "lbTefTipo";
        this.lbTefTipo.Size = new System.Drawing.Size(124, 27);
        this.lbTefTipo.TabIndex = 0;
        this.lbTefTipo.Text = "GP TEF:";
        this.lbTefTipo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // lblCliSiTefIpServidor
        // 
        this.lblCliSiTefIpServidor.AutoSize = true;
        this.lblCliSiTefIpServidor.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblCliSiTefIpServidor.Location = new System.Drawing.Point(3, 59);
        this.lblCliSiTefIpServidor.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        this.lblCliSiTefIpServidor.Name = "lblCliSiTefIpServidor";
        this.lblCliSiTefIpServidor.Size = new System.Drawing.Size(124, 27);
        this.lblCliSiTefIpServidor.TabIndex = 2;
        this.lblCliSiTefIpServidor.Text = "IP do Servidor:";
        this.lblCliSiTefIpServidor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // lblCliSiTefCodigoLoja
        // 
        this.lblCliSiTefCodigoLoja.AutoSize = true;
        this.lblCliSiTefCodigoLoja.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblCliSiTefCodigoLoja.Location = new System.Drawing.Point(3, 88);
        this.lblCliSiTefCodigoLoja.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        this.lblCliSiTefCodigoLoja.Name = "lblCliSiTefCodigoLoja";
        this.lblCliSiTefCodigoLoja.Size = new System.Drawing.Size(124, 27);
        this.lblCliSiTefCodigoLoja.TabIndex = 3;
        this.lblCliSiTefCodigoLoja.Text = "Código da Loja:";
        this.lblCliSiTefCodigoLoja.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // txtCliSiTefIpServidor
        // 
        this.txtCliSiTefIpServidor.BorderColor = System.Drawing.Color.Silver;
        this.txtCliSiTefIpServidor.BorderColorFocused = System.Drawing.Color.Silver;
        this.txtCliSiTefIpServidor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.txtCliSiTefIpServidor.BorderWidth = 1;
        this.txtCliSiTefIpServidor.ColorEnabled = System.Drawing.SystemColors.Window;
        this.txtCliSiTefIpServidor.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
        this.txtCliSiTefIpServidor.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
        this.txtCliSiTefIpServidor.DataType = Veltatec.Base.Enums.DataType.Text;
        this.txtCliSiTefIpServidor.Decimals = 2;
        this.txtCliSiTefIpServidor.IsEnterTab = true;
        this.txtCliSiTefIpServidor.IsRequired = false;
        this.txtCliSiTefIpServidor.IsSelctAllOnEnter = true;
        this.txtCliSiTefIpServidor.Location = new System.Drawing.Point(133, 61);
        this.txtCliSiTefIpServidor.Name = "txtCliSiTefIpServidor";
        this.txtCliSiTefIpServidor.Size = new System.Drawing.Size(149, 23);
        this.txtCliSiTefIpServidor.TabIndex = 8;
        this.txtCliSiTefIpServidor.TextMaxLength = 0;
        // 
        // txtCliSiTefCodigoLoja
        // 
        this.txtCliSiTefCodigoLoja.BorderColor = System.Drawing.Color.Silver;
        this.txtCliSiTefCodigoLoja.BorderColorFocused = System.Drawing.Color.Silver;
        this.txtCliSiTefCodigoLoja.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.txtCliSiTefCodigoLoja.BorderWidth = 1;
        this.txtCliSiTefCodigoLoja.ColorEnabled = System.Drawing.SystemColors.Window;
        this.txtCliSiTefCodigoLoja.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
        this.txtCliSiTefCodigoLoja.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
        this.txtCliSiTefCodigoLoja.DataType = Veltatec.Base.Enums.DataType.Text;
        this.txtCliSiTefCodigoLoja.Decimals = 2;
        this.txtCliSiTefCodigoLoja.IsEnterTab = true;
        this.txtCliSiTefCodigoLoja.IsRequired = false;
        this.txtCliSiTefCodigoLoja.IsSelctAllOnEnter = true;
        this.txtCliSiTefCodigoLoja.Location = new System.Drawing.Point(133, 90);
        this.txtCliSiTefCodigoLoja.Name = "txtCliSiTefCodigoLoja";
        this.txtCliSiTefCodigoLoja.Size = new System.Drawing.Size(149, 23);
        this.txtCliSiTefCodigoLoja.TabIndex = 9;
        this.txtCliSiTefCodigoLoja.TextMaxLength = 0;
        // 
        // txtCliSiTefNumeroTerminal
        // 
        this.txtCliSiTefNumeroTerminal.BorderColor = System.Drawing.Color.Silver;
        this.txtCliSiTefNumeroTerminal.BorderColorFocused = System.Drawing.Color.Silver;
        this.txtCliSiTefNumeroTerminal.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.txtCliSiTefNumeroTerminal.BorderWidth = 1;
        this.txtCliSiTefNumeroTerminal.ColorEnabled = System.Drawing.SystemColors.Window;
        this.txtCliSiTefNumeroTerminal.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
        this.txtCliSiTefNumeroTerminal.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
        this.txtCliSiTefNumeroTerminal.DataType = Veltatec.Base.Enums.DataType.Text;
        this.txtCliSiTefNumeroTerminal.Decimals = 2;
        this.txtCliSiTefNumeroTerminal.IsEnterTab = true;
        this.txtCliSiTefNumeroTerminal.IsRequired = false;
        this.txtCliSiTefNumeroTerminal.IsSelctAllOnEnter = true;
        this.txtCliSiTefNumeroTerminal.Location = new System.Drawing.Point(133, 119);
        this.txtCliSiTefNumeroTerminal.Name = "txtCliSiTefNumeroTerminal";
        this.txtCliSiTefNumeroTerminal.Size = new System.Drawing.Size(149, 23);
        this.txtCliSiTefNumeroTerminal.TabIndex = 10;
        this.txtCliSiTefNumeroTerminal.TextMaxLength = 0;
        // 
        // cmbCliSiTefPinPadPorta
        // 
        this.cmbCliSiTefPinPadPorta.FormattingEnabled = true;
        this.cmbCliSiTefPinPadPorta.Location = new System.Drawing.Point(133, 148);
        this.cmbCliSiTefPinPadPorta.Name = "cmbCliSiTefPinPadPorta";
        this.cmbCliSiTefPinPadPorta.Size = new System.Drawing.Size(149, 23);
        this.cmbCliSiTefPinPadPorta.TabIndex = 11;
        // 
        // lblTefNumeroVias
        // 
        this.lblTefNumeroVias.AutoSize = true;
        this.lblTefNumeroVias.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblTefNumeroVias.Location = new System.Drawing.Point(3, 30);
        this.lblTefNumeroVias.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        this.lblTefNumeroVias.Name = "lblTefNumeroVias";
        this.lblTefNumeroVias.Size = new System.Drawing.Size(124, 27);
        this.lblTefNumeroVias.TabIndex = 1;
        this.lblTefNumeroVias.Text = "Número de Vias:";
        this.lblTefNumeroVias.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // chkCliSiTefQrCodeNaTela
        // 
        this.chkCliSiTefQrCodeNaTela.AutoSize = true;
        this.chkCliSiTefQrCodeNaTela.Location = new System.Drawing.Point(133, 177);
        this.chkCliSiTefQrCodeNaTela.Name = "chkCliSiTefQrCodeNaTela";
        this.chkCliSiTefQrCodeNaTela.Size = new System.Drawing.Size(166, 19);
        this.chkCliSiTefQrCodeNaTela.TabIndex = 12;
        this.chkCliSiTefQrCodeNaTela.Text = "Mostrar QR Code na Tela";
        this.chkCliSiTefQrCodeNaTela.UseVisualStyleBackColor = true;
        // 
        // chkCliSiTefColetarCpfPinpad
        // 
        this.chkCliSiTefColetarCpfPinpad.AutoSize = true;
        this.chkCliSiTefColetarCpfPinpad.Location = new System.Drawing.Point(133, 202);
        this.chkCliSiTefColetarCpfPinpad.Name = "chkCliSiTefColetarCpfPinpad";
        this.chkCliSiTefColetarCpfPinpad.Size = new System.Drawing.Size(207, 19);
        this.chkCliSiTefColetarCpfPinpad.TabIndex = 13;
        this.chkCliSiTefColetarCpfPinpad.Text = "Coletar CPF (na Nota) no Pinpad";
        this.chkCliSiTefColetarCpfPinpad.UseVisualStyleBackColor = true;
        // 
        // chkCliSiTefVerificarPinpad
        // 
        this.chkCliSiTefVerificarPinpad.AutoSize = true;
        this.chkCliSiTefVerificarPinpad.Location = new System.Drawing.Point(133, 227);
        this.chkCliSiTefVerificarPinpad.Name = "chkCliSiTefVerificarPinpad";
        this.chkCliSiTefVerificarPinpad.Size = new System.Drawing.Size(302, 19);
        this.chkCliSiTefVerificarPinpad.TabIndex = 14;
        this.chkCliSiTefVerificarPinpad.Text = "Verificar conexão com o Pinpad nos pagamentos";
        this.chkCliSiTefVerificarPinpad.UseVisualStyleBackColor = true;


        #endregion

        //
        // groupBiometria
        //
        this.groupBiometria.AutoSize = true;
        this.groupBiometria.Controls.Add(this.chkBiometriaHabilitar);
        this.groupBiometria.Dock = System.Windows.Forms.DockStyle.Top;
        this.groupBiometria.Location = new System.Drawing.Point(563, 232);
        this.groupBiometria.Margin = new System.Windows.Forms.Padding(1, 1, 1, 10);
        this.groupBiometria.MinimumSize = new System.Drawing.Size(0, 80);
        this.groupBiometria.Name = "groupBiometria";
        this.groupBiometria.Padding = new System.Windows.Forms.Padding(10);
        this.groupBiometria.Size = new System.Drawing.Size(341, 80);
        this.groupBiometria.TabIndex = 4;
        this.groupBiometria.TabStop = false;
        this.groupBiometria.Text = "Biometria";
        // 
        // chkBiometriaHabilitar
        // 
        this.chkBiometriaHabilitar.AutoSize = true;
        this.chkBiometriaHabilitar.Dock = System.Windows.Forms.DockStyle.Top;
        this.chkBiometriaHabilitar.Location = new System.Drawing.Point(10, 26);
        this.chkBiometriaHabilitar.Name = "chkBiometriaHabilitar";
        this.chkBiometriaHabilitar.Size = new System.Drawing.Size(321, 19);
        this.chkBiometriaHabilitar.TabIndex = 0;
        this.chkBiometriaHabilitar.Text = "Habilitar";
        this.chkBiometriaHabilitar.UseVisualStyleBackColor = true;

        #region tabPBMs
        //
        // tabPBMs
        //
        this.tabPBMs.Controls.Add(this.pnlPBMs);
        this.tabPBMs.Location = new System.Drawing.Point(4, 38);
        this.tabPBMs.Margin = new System.Windows.Forms.Padding(0);
        this.tabPBMs.Name = "tabPBMs";
        this.tabPBMs.Padding = new System.Windows.Forms.Padding(10);
        this.tabPBMs.Size = new System.Drawing.Size(925, 621);
        this.tabPBMs.TabIndex = 8;
        this.tabPBMs.Text = "PBMs";
        this.tabPBMs.UseVisualStyleBackColor = true;
        // 
        // pnlPBMs
        // 
        this.pnlPBMs.ColumnCount = 1;
        this.pnlPBMs.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.pnlPBMs.Controls.Add(this.groupEPharma, 0, 0);
        this.pnlPBMs.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pnlPBMs.Location = new System.Drawing.Point(10, 10);
        this.pnlPBMs.Margin = new System.Windows.Forms.Padding(0);
        this.pnlPBMs.Name = "pnlPBMs";
        this.pnlPBMs.RowCount = 2;
        this.pnlPBMs.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlPBMs.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.pnlPBMs.Size = new System.Drawing.Size(905, 601);
        this.pnlPBMs.TabIndex = 0;
        // 
        // groupEPharma
        // 
        this.groupEPharma.AutoSize = true;
        this.groupEPharma.Controls.Add(this.pnlEPharma);
        this.groupEPharma.Dock = System.Windows.Forms.DockStyle.Top;
        this.groupEPharma.Location = new System.Drawing.Point(1, 1);
        this.groupEPharma.Margin = new System.Windows.Forms.Padding(1, 1, 1, 10);
        this.groupEPharma.Name = "groupEPharma";
        this.groupEPharma.Padding = new System.Windows.Forms.Padding(10);
        this.groupEPharma.Size = new System.Drawing.Size(903, 231);
        this.groupEPharma.TabIndex = 0;
        this.groupEPharma.TabStop = false;
        this.groupEPharma.Text = "E-Pharma";
        // 
        // pnlEPharma
        // 
        this.pnlEPharma.AutoSize = true;
        this.pnlEPharma.ColumnCount = 2;
        this.pnlEPharma.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.pnlEPharma.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.pnlEPharma.Controls.Add(this.txtEpharmaFtpLogin, 1, 5);
        this.pnlEPharma.Controls.Add(this.txtEpharmaFtpImagens, 1, 4);
        this.pnlEPharma.Controls.Add(this.txtEpharmaUrlProducao, 1, 3);
        this.pnlEPharma.Controls.Add(this.lblEpharmaFtpLogin, 0, 5);
        this.pnlEPharma.Controls.Add(this.lblEpharmaFtpImagens, 0, 4);
        this.pnlEPharma.Controls.Add(this.chkEpharmaHabilitar, 0, 0);
        this.pnlEPharma.Controls.Add(this.lblEpharmaUrlProducao, 0, 3);
        this.pnlEPharma.Controls.Add(this.lblEpharmaUrlHomologacao, 0, 2);
        this.pnlEPharma.Controls.Add(this.lblEpharmaAmbiente, 0, 1);
        this.pnlEPharma.Controls.Add(this.pnlEpharmaAmbiente, 1, 1);
        this.pnlEPharma.Controls.Add(this.txtEpharmaUrlHomologacao, 1, 2);
        this.pnlEPharma.Controls.Add(this.lblEpharmaFtpSenha, 0, 6);
        this.pnlEPharma.Controls.Add(this.txtEpharmaFtpSenha, 1, 6);
        this.pnlEPharma.Dock = System.Windows.Forms.DockStyle.Top;
        this.pnlEPharma.Location = new System.Drawing.Point(10, 26);
        this.pnlEPharma.Margin = new System.Windows.Forms.Padding(0);
        this.pnlEPharma.Name = "pnlEPharma";
        this.pnlEPharma.RowCount = 8;
        this.pnlEPharma.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlEPharma.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlEPharma.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlEPharma.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlEPharma.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlEPharma.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlEPharma.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlEPharma.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.pnlEPharma.Size = new System.Drawing.Size(883, 195);
        this.pnlEPharma.TabIndex = 0;
        // 
        // txtEpharmaFtpLogin
        // 
        this.txtEpharmaFtpLogin.BorderColor = System.Drawing.Color.Silver;
        this.txtEpharmaFtpLogin.BorderColorFocused = System.Drawing.Color.Silver;
        this.txtEpharmaFtpLogin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.txtEpharmaFtpLogin.BorderWidth = 1;
        this.txtEpharmaFtpLogin.ColorEnabled = System.Drawing.SystemColors.Window;
        this.txtEpharmaFtpLogin.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
        this.txtEpharmaFtpLogin.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
        this.txtEpharmaFtpLogin.DataType = Veltatec.Base.Enums.DataType.Text;
        this.txtEpharmaFtpLogin.Decimals = 2;
        this.txtEpharmaFtpLogin.IsEnterTab = true;
        this.txtEpharmaFtpLogin.IsRequired = false;
        this.txtEpharmaFtpLogin.IsSelctAllOnEnter = true;
        this.txtEpharmaFtpLogin.Location = new System.Drawing.Point(122, 140);
        this.txtEpharmaFtpLogin.Name = "txtEpharmaFtpLogin";
        this.txtEpharmaFtpLogin.Size = new System.Drawing.Size(203, 23);
        this.txtEpharmaFtpLogin.TabIndex = 17;
        this.txtEpharmaFtpLogin.TextMaxLength = 0;
        // 
        // txtEpharmaFtpImagens
        // 
        this.txtEpharmaFtpImagens.BorderColor = System.Drawing.Color.Silver;
        this.txtEpharmaFtpImagens.BorderColorFocused = System.Drawing.Color.Silver;
        this.txtEpharmaFtpImagens.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.txtEpharmaFtpImagens.BorderWidth = 1;
        this.txtEpharmaFtpImagens.ColorEnabled = System.Drawing.SystemColors.Window;
        this.txtEpharmaFtpImagens.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
        this.txtEpharmaFtpImagens.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
        this.txtEpharmaFtpImagens.DataType = Veltatec.Base.Enums.DataType.Text;
        this.txtEpharmaFtpImagens.Decimals = 2;
        this.txtEpharmaFtpImagens.IsEnterTab = true;
        this.txtEpharmaFtpImagens.IsRequired = false;
        this.txtEpharmaFtpImagens.IsSelctAllOnEnter = true;
        this.txtEpharmaFtpImagens.Location = new System.Drawing.Point(122, 111);
        this.txtEpharmaFtpImagens.Name = "txtEpharmaFtpImagens";
        this.txtEpharmaFtpImagens.Size = new System.Drawing.Size(603, 23);
        this.txtEpharmaFtpImagens.TabIndex = 16;
        this.txtEpharmaFtpImagens.TextMaxLength = 0;
        // 
        // txtEpharmaUrlProducao
        // 
        this.txtEpharmaUrlProducao.BorderColor = System.Drawing.Color.Silver;
        this.txtEpharmaUrlProducao.BorderColorFocused = System.Drawing.Color.Silver;
        this.txtEpharmaUrlProducao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.txtEpharmaUrlProducao.BorderWidth = 1;
        this.txtEpharmaUrlProducao.ColorEnabled = System.Drawing.SystemColors.Window;
        this.txtEpharmaUrlProducao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
        this.txtEpharmaUrlProducao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
        this.txtEpharmaUrlProducao.DataType = Veltatec.Base.Enums.DataType.Text;
        this.txtEpharmaUrlProducao.Decimals = 2;
        this.txtEpharmaUrlProducao.IsEnterTab = true;
        this.txtEpharmaUrlProducao.IsRequired = false;
        this.txtEpharmaUrlProducao.IsSelctAllOnEnter = true;
        this.txtEpharmaUrlProducao.Location = new System.Drawing.Point(122, 82);
        this.txtEpharmaUrlProducao.Name = "txtEpharmaUrlProducao";
        this.txtEpharmaUrlProducao.Size = new System.Drawing.Size(603, 23);
        this.txtEpharmaUrlProducao.TabIndex = 15;
        this.txtEpharmaUrlProducao.TextMaxLength = 0;
        // 
        // lblEpharmaFtpLogin
        // 
        this.lblEpharmaFtpLogin.AutoSize = true;
        this.lblEpharmaFtpLogin.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblEpharmaFtpLogin.Location = new System.Drawing.Point(3, 138);
        this.lblEpharmaFtpLogin.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        this.lblEpharmaFtpLogin.Name = "lblEpharmaFtpLogin";
        this.lblEpharmaFtpLogin.Size = new System.Drawing.Size(113, 27);
        this.lblEpharmaFtpLogin.TabIndex = 8;
        this.lblEpharmaFtpLogin.Text = "FTP login:";
        this.lblEpharmaFtpLogin.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // lblEpharmaFtpImagens
        // 
        this.lblEpharmaFtpImagens.AutoSize = true;
        this.lblEpharmaFtpImagens.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblEpharmaFtpImagens.Location = new System.Drawing.Point(3, 109);
        this.lblEpharmaFtpImagens.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        this.lblEpharmaFtpImagens.Name = "lblEpharmaFtpImagens";
        this.lblEpharmaFtpImagens.Size = new System.Drawing.Size(113, 27);
        this.lblEpharmaFtpImagens.TabIndex = 7;
        this.lblEpharmaFtpImagens.Text = "FTP imagens:";
        this.lblEpharmaFtpImagens.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // chkEpharmaHabilitar
        // 
        this.chkEpharmaHabilitar.AutoSize = true;
        this.chkEpharmaHabilitar.Location = new System.Drawing.Point(3, 3);
        this.chkEpharmaHabilitar.Name = "chkEpharmaHabilitar";
        this.chkEpharmaHabilitar.Size = new System.Drawing.Size(73, 19);
        this.chkEpharmaHabilitar.TabIndex = 0;
        this.chkEpharmaHabilitar.Text = "Habilitar";
        this.chkEpharmaHabilitar.UseVisualStyleBackColor = true;
        this.chkEpharmaHabilitar.CheckedChanged += new System.EventHandler(this.ChkEpharmaHabilitar_CheckedChanged);
        // 
        // lblEpharmaUrlProducao
        // 
        this.lblEpharmaUrlProducao.AutoSize = true;
        this.lblEpharmaUrlProducao.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblEpharmaUrlProducao.Location = new System.Drawing.Point(3, 80);
        this.lblEpharmaUrlProducao.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        this.lblEpharmaUrlProducao.Name = "lblEpharmaUrlProducao";
        this.lblEpharmaUrlProducao.Size = new System.Drawing.Size(113, 27);
        this.lblEpharmaUrlProducao.TabIndex = 6;
        this.lblEpharmaUrlProducao.Text = "URL produção:";
        this.lblEpharmaUrlProducao.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // lblEpharmaUrlHomologacao
        // 
        this.lblEpharmaUrlHomologacao.AutoSize = true;
        this.lblEpharmaUrlHomologacao.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblEpharmaUrlHomologacao.Location = new System.Drawing.Point(3, 51);
        this.lblEpharmaUrlHomologacao.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        this.lblEpharmaUrlHomologacao.Name = "lblEpharmaUrlHomologacao";
        this.lblEpharmaUrlHomologacao.Size = new System.Drawing.Size(113, 27);
        this.lblEpharmaUrlHomologacao.TabIndex = 5;
        this.lblEpharmaUrlHomologacao.Text = "URL homologação:";
        this.lblEpharmaUrlHomologacao.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // lblEpharmaAmbiente
        // 
        this.lblEpharmaAmbiente.AutoSize = true;
        this.lblEpharmaAmbiente.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblEpharmaAmbiente.Location = new System.Drawing.Point(3, 26);
        this.lblEpharmaAmbiente.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        this.lblEpharmaAmbiente.Name = "lblEpharmaAmbiente";
        this.lblEpharmaAmbiente.Size = new System.Drawing.Size(113, 23);
        this.lblEpharmaAmbiente.TabIndex = 1;
        this.lblEpharmaAmbiente.Text = "Ambiente:";
        this.lblEpharmaAmbiente.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // pnlEpharmaAmbiente
        // 
        this.pnlEpharmaAmbiente.AutoSize = true;
        this.pnlEpharmaAmbiente.Controls.Add(this.radioEpharmaHomologacao);
        this.pnlEpharmaAmbiente.Controls.Add(this.radioEpharmaProducao);
        this.pnlEpharmaAmbiente.Dock = System.Windows.Forms.DockStyle.Top;
        this.pnlEpharmaAmbiente.Location = new System.Drawing.Point(119, 25);
        this.pnlEpharmaAmbiente.Margin = new System.Windows.Forms.Padding(0);
        this.pnlEpharmaAmbiente.Name = "pnlEpharmaAmbiente";
        this.pnlEpharmaAmbiente.Size = new System.Drawing.Size(764, 25);
        this.pnlEpharmaAmbiente.TabIndex = 10;
        // 
        // radioEpharmaHomologacao
        // 
        this.radioEpharmaHomologacao.AutoSize = true;
        this.radioEpharmaHomologacao.Checked = true;
        this.radioEpharmaHomologacao.Location = new System.Drawing.Point(3, 3);
        this.radioEpharmaHomologacao.Name = "radioEpharmaHomologacao";
        this.radioEpharmaHomologacao.Size = new System.Drawing.Size(104, 19);
        this.radioEpharmaHomologacao.TabIndex = 0;
        this.radioEpharmaHomologacao.TabStop = true;
        this.radioEpharmaHomologacao.Text = "Homologação";
        this.radioEpharmaHomologacao.UseVisualStyleBackColor = true;
        // 
        // radioEpharmaProducao
        // 
        this.radioEpharmaProducao.AutoSize = true;
        this.radioEpharmaProducao.Location = new System.Drawing.Point(113, 3);
        this.radioEpharmaProducao.Name = "radioEpharmaProducao";
        this.radioEpharmaProducao.Size = new System.Drawing.Size(79, 19);
        this.radioEpharmaProducao.TabIndex = 1;
        this.radioEpharmaProducao.Text = "Produção";
        this.radioEpharmaProducao.UseVisualStyleBackColor = true;
        // 
        // txtEpharmaUrlHomologacao
        // 
        this.txtEpharmaUrlHomologacao.BorderColor = System.Drawing.Color.Silver;
        this.txtEpharmaUrlHomologacao.BorderColorFocused = System.Drawing.Color.Silver;
        this.txtEpharmaUrlHomologacao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.txtEpharmaUrlHomologacao.BorderWidth = 1;
        this.txtEpharmaUrlHomologacao.ColorEnabled = System.Drawing.SystemColors.Window;
        this.txtEpharmaUrlHomologacao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
        this.txtEpharmaUrlHomologacao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
        this.txtEpharmaUrlHomologacao.DataType = Veltatec.Base.Enums.DataType.Text;
        this.txtEpharmaUrlHomologacao.Decimals = 2;
        this.txtEpharmaUrlHomologacao.IsEnterTab = true;
        this.txtEpharmaUrlHomologacao.IsRequired = false;
        this.txtEpharmaUrlHomologacao.IsSelctAllOnEnter = true;
        this.txtEpharmaUrlHomologacao.Location = new System.Drawing.Point(122, 53);
        this.txtEpharmaUrlHomologacao.Name = "txtEpharmaUrlHomologacao";
        this.txtEpharmaUrlHomologacao.Size = new System.Drawing.Size(603, 23);
        this.txtEpharmaUrlHomologacao.TabIndex = 14;
        this.txtEpharmaUrlHomologacao.TextMaxLength = 0;
        // 
        // lblEpharmaFtpSenha
        // 
        this.lblEpharmaFtpSenha.AutoSize = true;
        this.lblEpharmaFtpSenha.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblEpharmaFtpSenha.Location = new System.Drawing.Point(3, 167);
        this.lblEpharmaFtpSenha.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        this.lblEpharmaFtpSenha.Name = "lblEpharmaFtpSenha";
        this.lblEpharmaFtpSenha.Size = new System.Drawing.Size(113, 27);
        this.lblEpharmaFtpSenha.TabIndex = 9;
        this.lblEpharmaFtpSenha.Text = "FTP senha:";
        this.lblEpharmaFtpSenha.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // txtEpharmaFtpSenha
        // 
        this.txtEpharmaFtpSenha.BorderColor = System.Drawing.Color.Silver;
        this.txtEpharmaFtpSenha.BorderColorFocused = System.Drawing.Color.Silver;
        this.txtEpharmaFtpSenha.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.txtEpharmaFtpSenha.BorderWidth = 1;
        this.txtEpharmaFtpSenha.ColorEnabled = System.Drawing.SystemColors.Window;
        this.txtEpharmaFtpSenha.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
        this.txtEpharmaFtpSenha.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
        this.txtEpharmaFtpSenha.DataType = Veltatec.Base.Enums.DataType.Text;
        this.txtEpharmaFtpSenha.Decimals = 2;
        this.txtEpharmaFtpSenha.IsEnterTab = true;
        this.txtEpharmaFtpSenha.IsRequired = false;
        this.txtEpharmaFtpSenha.IsSelctAllOnEnter = true;
        this.txtEpharmaFtpSenha.Location = new System.Drawing.Point(122, 169);
        this.txtEpharmaFtpSenha.Name = "txtEpharmaFtpSenha";
        this.txtEpharmaFtpSenha.PasswordChar = '*';
        this.txtEpharmaFtpSenha.Size = new System.Drawing.Size(203, 23);
        this.txtEpharmaFtpSenha.TabIndex = 18;
        this.txtEpharmaFtpSenha.TextMaxLength = 0;

        #endregion

        #region tabScanntech
        //
        //  tabScanntech
        //
        this.tabScanntech.Controls.Add(this.pnlScanntech);
        this.tabScanntech.Location = new System.Drawing.Point(4, 38);
        this.tabScanntech.Margin = new System.Windows.Forms.Padding(0);
        this.tabScanntech.Name = "tabScanntech";
        this.tabScanntech.Padding = new System.Windows.Forms.Padding(10);
        this.tabScanntech.Size = new System.Drawing.Size(925, 621);
        this.tabScanntech.TabIndex = 17;
        this.tabScanntech.Text = "Scanntech";
        this.tabScanntech.UseVisualStyleBackColor = true;
        //
        // pnlScanntech
        //
        this.pnlScanntech.ColumnCount = 2;
        this.pnlScanntech.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.pnlScanntech.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.pnlScanntech.Controls.Add(this.txtScanntechCaixaId, 1, 1);
        this.pnlScanntech.Controls.Add(this.lblScanntechCaixaId, 0, 1);
        this.pnlScanntech.Controls.Add(this.chkScanntechHabilitar, 0, 0);
        this.pnlScanntech.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pnlScanntech.Location = new System.Drawing.Point(10, 10);
        this.pnlScanntech.Margin = new System.Windows.Forms.Padding(0);
        this.pnlScanntech.Name = "pnlScanntech";
        this.pnlScanntech.RowCount = 3;
        this.pnlScanntech.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlScanntech.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlScanntech.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.pnlScanntech.Size = new System.Drawing.Size(905, 601);
        this.pnlScanntech.TabIndex = 0;

        // txtScanntechCaixaId
        // 
        this.txtScanntechCaixaId.BorderColor = System.Drawing.Color.Silver;
        this.txtScanntechCaixaId.BorderColorFocused = System.Drawing.Color.Silver;
        this.txtScanntechCaixaId.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.txtScanntechCaixaId.BorderWidth = 1;
        this.txtScanntechCaixaId.ColorEnabled = System.Drawing.SystemColors.Window;
        this.txtScanntechCaixaId.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
        this.txtScanntechCaixaId.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
        this.txtScanntechCaixaId.DataType = Veltatec.Base.Enums.DataType.Numerical;
        this.txtScanntechCaixaId.Decimals = 2;
        this.txtScanntechCaixaId.Dock = System.Windows.Forms.DockStyle.Left;
        this.txtScanntechCaixaId.IsEnterTab = true;
        this.txtScanntechCaixaId.IsRequired = false;
        this.txtScanntechCaixaId.IsSelctAllOnEnter = true;
        this.txtScanntechCaixaId.Location = new System.Drawing.Point(82, 28);
        this.txtScanntechCaixaId.Name = "txtScanntechCaixaId";
        this.txtScanntechCaixaId.Size = new System.Drawing.Size(160, 23);
        this.txtScanntechCaixaId.TabIndex = 7;
        this.txtScanntechCaixaId.TextMaxLength = 0;
        // 
        //  lblScanntechCaixaId
        // 
        this.lblScanntechCaixaId.AutoSize = true;
        this.lblScanntechCaixaId.Dock = System.Windows.Forms.DockStyle.Right;
        this.lblScanntechCaixaId.Location = new System.Drawing.Point(3, 26);
        this.lblScanntechCaixaId.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        this.lblScanntechCaixaId.Name = "lblScanntechCaixaId";
        this.lblScanntechCaixaId.Size = new System.Drawing.Size(73, 27);
        this.lblScanntechCaixaId.TabIndex = 2;
        this.lblScanntechCaixaId.Text = "ID do caixa:";
        this.lblScanntechCaixaId.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // chkScanntechHabilitar
        // 
        this.chkScanntechHabilitar.AutoSize = true;
        this.chkScanntechHabilitar.Location = new System.Drawing.Point(3, 3);
        this.chkScanntechHabilitar.Name = "chkScanntechHabilitar";
        this.chkScanntechHabilitar.Size = new System.Drawing.Size(73, 19);
        this.chkScanntechHabilitar.TabIndex = 3;
        this.chkScanntechHabilitar.Text = "Habilitar";
        this.chkScanntechHabilitar.UseVisualStyleBackColor = true;
        this.chkScanntechHabilitar.CheckedChanged += new System.EventHandler(this.ChkScanntechHabilitar_CheckedChanged);
        #endregion


        #region tabDelivery

        //
        //  tabDelivery
        // 
        this.tabDelivery.Controls.Add(this.pnlDelivery);
        this.tabDelivery.Location = new System.Drawing.Point(4, 38);
        this.tabDelivery.Margin = new System.Windows.Forms.Padding(0);
        this.tabDelivery.Name = "tabDelivery";
        this.tabDelivery.Padding = new System.Windows.Forms.Padding(10);
        this.tabDelivery.Size = new System.Drawing.Size(925, 621);
        this.tabDelivery.TabIndex = 19;
        this.tabDelivery.Text = "Delivery";
        this.tabDelivery.UseVisualStyleBackColor = true;
        // 
        // pnlDelivery
        // 
        this.pnlDelivery.ColumnCount = 1;
        this.pnlDelivery.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.pnlDelivery.Controls.Add(this.groupZeDelivery, 0, 0);
        this.pnlDelivery.Controls.Add(this.groupVipCommerce, 0, 1);
        this.pnlDelivery.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pnlDelivery.Location = new System.Drawing.Point(10, 10);
        this.pnlDelivery.Margin = new System.Windows.Forms.Padding(0);
        this.pnlDelivery.Name = "pnlDelivery";
        this.pnlDelivery.RowCount = 3;
        this.pnlDelivery.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlDelivery.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlDelivery.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.pnlDelivery.Size = new System.Drawing.Size(905, 601);
        this.pnlDelivery.TabIndex = 1;
        // 
        // groupZeDelivery
        // 
        this.groupZeDelivery.AutoSize = true;
        this.groupZeDelivery.Controls.Add(this.pnlZeDelivery);
        this.groupZeDelivery.Dock = System.Windows.Forms.DockStyle.Top;
        this.groupZeDelivery.Location = new System.Drawing.Point(1, 1);
        this.groupZeDelivery.Margin = new System.Windows.Forms.Padding(1, 1, 1, 10);
        this.groupZeDelivery.Name = "groupZeDelivery";
        this.groupZeDelivery.Padding = new System.Windows.Forms.Padding(10);
        this.groupZeDelivery.Size = new System.Drawing.Size(903, 148);
        this.groupZeDelivery.TabIndex = 0;
        this.groupZeDelivery.TabStop = false;
        this.groupZeDelivery.Text = "Zé Delivery";
        // 
        // pnlZeDelivery
        // 
        this.pnlZeDelivery.AutoSize = true;
        this.pnlZeDelivery.ColumnCount = 2;
        this.pnlZeDelivery.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.pnlZeDelivery.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.pnlZeDelivery.Controls.Add(this.chkZeDeliveryHabilitar, 0, 0);
        this.pnlZeDelivery.Controls.Add(this.lblZeDeliveryTempoAtualizarPedidos, 0, 1);
        this.pnlZeDelivery.Controls.Add(this.txtZeDeliveryTempoAtualizarPedidos, 1, 1);
        this.pnlZeDelivery.Controls.Add(this.lblZeDeliveryImpressora, 0, 3);
        this.pnlZeDelivery.Controls.Add(this.cmbZeDeliveryImpressora, 1, 3);
        this.pnlZeDelivery.Controls.Add(this.lblZeDeliveryQtdeViasPedido, 0, 2);
        this.pnlZeDelivery.Controls.Add(this.txtZeDeliveryQtdeViasPedido, 1, 2);
        this.pnlZeDelivery.Dock = System.Windows.Forms.DockStyle.Top;
        this.pnlZeDelivery.Location = new System.Drawing.Point(10, 26);
        this.pnlZeDelivery.Margin = new System.Windows.Forms.Padding(0);
        this.pnlZeDelivery.Name = "pnlZeDelivery";
        this.pnlZeDelivery.RowCount = 4;
        this.pnlZeDelivery.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlZeDelivery.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlZeDelivery.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlZeDelivery.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlZeDelivery.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.pnlZeDelivery.Size = new System.Drawing.Size(883, 112);
        this.pnlZeDelivery.TabIndex = 0;
        // 
        // chkZeDeliveryHabilitar
        // 
        this.chkZeDeliveryHabilitar.AutoSize = true;
        this.chkZeDeliveryHabilitar.Location = new System.Drawing.Point(3, 3);
        this.chkZeDeliveryHabilitar.Name = "chkZeDeliveryHabilitar";
        this.chkZeDeliveryHabilitar.Size = new System.Drawing.Size(73, 19);
        this.chkZeDeliveryHabilitar.TabIndex = 0;
        this.chkZeDeliveryHabilitar.Text = "Habilitar";
        this.chkZeDeliveryHabilitar.UseVisualStyleBackColor = true;
        this.chkZeDeliveryHabilitar.CheckedChanged += new System.EventHandler(this.ChkZeDeliveryHabilitar_CheckedChanged);
        // 
        // lblZeDeliveryTempoAtualizarPedidos
        // 
        this.lblZeDeliveryTempoAtualizarPedidos.AutoSize = true;
        this.lblZeDeliveryTempoAtualizarPedidos.Dock = System.Windows.Forms.DockStyle.Right;
        this.lblZeDeliveryTempoAtualizarPedidos.Location = new System.Drawing.Point(3, 26);
        this.lblZeDeliveryTempoAtualizarPedidos.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        this.lblZeDeliveryTempoAtualizarPedidos.Name = "lblZeDeliveryTempoAtualizarPedidos";
        this.lblZeDeliveryTempoAtualizarPedidos.Size = new System.Drawing.Size(181, 27);
        this.lblZeDeliveryTempoAtualizarPedidos.TabIndex = 2;
        this.lblZeDeliveryTempoAtualizarPedidos.Text = "Segundos p/ atualizar pedidos:";
        this.lblZeDeliveryTempoAtualizarPedidos.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // txtZeDeliveryTempoAtualizarPedidos
        // 
        this.txtZeDeliveryTempoAtualizarPedidos.BorderColor = System.Drawing.Color.Silver;
        this.txtZeDeliveryTempoAtualizarPedidos.BorderColorFocused = System.Drawing.Color.Silver;
        this.txtZeDeliveryTempoAtualizarPedidos.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.txtZeDeliveryTempoAtualizarPedidos.BorderWidth = 1;
        this.txtZeDeliveryTempoAtualizarPedidos.ColorEnabled = System.Drawing.SystemColors.Window;
        this.txtZeDeliveryTempoAtualizarPedidos.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
        this.txtZeDeliveryTempoAtualizarPedidos.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
        this.txtZeDeliveryTempoAtualizarPedidos.DataType = Veltatec.Base.Enums.DataType.Numerical;
        this.txtZeDeliveryTempoAtualizarPedidos.Decimals = 2;
        this.txtZeDeliveryTempoAtualizarPedidos.IsEnterTab = true;
        this.txtZeDeliveryTempoAtualizarPedidos.IsRequired = false;
        this.txtZeDeliveryTempoAtualizarPedidos.IsSelctAllOnEnter = true;
        this.txtZeDeliveryTempoAtualizarPedidos.Location = new System.Drawing.Point(190, 28);
        this.txtZeDeliveryTempoAtualizarPedidos.Name = "txtZeDeliveryTempoAtualizarPedidos";
        this.txtZeDeliveryTempoAtualizarPedidos.Size = new System.Drawing.Size(160, 23);
        this.txtZeDeliveryTempoAtualizarPedidos.TabIndex = 5;
        this.txtZeDeliveryTempoAtualizarPedidos.TextMaxLength = 0;
        // 
        // lblZeDeliveryImpressora
        // 
        this.lblZeDeliveryImpressora.AutoSize = true;
        this.lblZeDeliveryImpressora.Dock = System.Windows.Forms.DockStyle.Right;
        this.lblZeDeliveryImpressora.Location = new System.Drawing.Point(109, 84);
        this.lblZeDeliveryImpressora.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        this.lblZeDeliveryImpressora.Name = "lblZeDeliveryImpressora";
        this.lblZeDeliveryImpressora.Size = new System.Drawing.Size(75, 27);
        this.lblZeDeliveryImpressora.TabIndex = 4;
        this.lblZeDeliveryImpressora.Text = "Impressora:";
        this.lblZeDeliveryImpressora.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // cmbZeDeliveryImpressora
        // 
        this.cmbZeDeliveryImpressora.FormattingEnabled = true;
        this.cmbZeDeliveryImpressora.Location = new System.Drawing.Point(190, 86);
        this.cmbZeDeliveryImpressora.Name = "cmbZeDeliveryImpressora";
        this.cmbZeDeliveryImpressora.Size = new System.Drawing.Size(410, 23);
        this.cmbZeDeliveryImpressora.TabIndex = 7;
        // 
        // lblZeDeliveryQtdeViasPedido
        // 
        this.lblZeDeliveryQtdeViasPedido.AutoSize = true;
        this.lblZeDeliveryQtdeViasPedido.Dock = System.Windows.Forms.DockStyle.Right;
        this.lblZeDeliveryQtdeViasPedido.Location = new System.Drawing.Point(10, 55);
        this.lblZeDeliveryQtdeViasPedido.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        this.lblZeDeliveryQtdeViasPedido.Name = "lblZeDeliveryQtdeViasPedido";
        this.lblZeDeliveryQtdeViasPedido.Size = new System.Drawing.Size(174, 27);
        this.lblZeDeliveryQtdeViasPedido.TabIndex = 3;
        this.lblZeDeliveryQtdeViasPedido.Text = "Quantidade de vias p/ pedido:";
        this.lblZeDeliveryQtdeViasPedido.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // txtZeDeliveryQtdeViasPedido
        // 
        this.txtZeDeliveryQtdeViasPedido.BorderColor = System.Drawing.Color.Silver;
        this.txtZeDeliveryQtdeViasPedido.BorderColorFocused = System.Drawing.Color.Silver;
        this.txtZeDeliveryQtdeViasPedido.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.txtZeDeliveryQtdeViasPedido.BorderWidth = 1;
        this.txtZeDeliveryQtdeViasPedido.ColorEnabled = System.Drawing.SystemColors.Window;
        this.txtZeDeliveryQtdeViasPedido.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
        this.txtZeDeliveryQtdeViasPedido.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
        this.txtZeDeliveryQtdeViasPedido.DataType = Veltatec.Base.Enums.DataType.Numerical;
        this.txtZeDeliveryQtdeViasPedido.Decimals = 2;
        this.txtZeDeliveryQtdeViasPedido.IsEnterTab = true;
        this.txtZeDeliveryQtdeViasPedido.IsRequired = false;
        this.txtZeDeliveryQtdeViasPedido.IsSelctAllOnEnter = true;
        this.txtZeDeliveryQtdeViasPedido.Location = new System.Drawing.Point(190, 57);
        this.txtZeDeliveryQtdeViasPedido.Name = "txtZeDeliveryQtdeViasPedido";
        this.txtZeDeliveryQtdeViasPedido.Size = new System.Drawing.Size(160, 23);
        this.txtZeDeliveryQtdeViasPedido.TabIndex = 6;
        this.txtZeDeliveryQtdeViasPedido.TextMaxLength = 0;
        // 
        // groupVipCommerce
        // 
        this.groupVipCommerce.AutoSize = true;
        this.groupVipCommerce.Controls.Add(this.pnlVipCommerce);
        this.groupVipCommerce.Dock = System.Windows.Forms.DockStyle.Top;
        this.groupVipCommerce.Location = new System.Drawing.Point(1, 160);
        this.groupVipCommerce.Margin = new System.Windows.Forms.Padding(1, 1, 1, 10);
        this.groupVipCommerce.Name = "groupVipCommerce";
        this.groupVipCommerce.Padding = new System.Windows.Forms.Padding(10);
        this.groupVipCommerce.Size = new System.Drawing.Size(903, 90);
        this.groupVipCommerce.TabIndex = 1;
        this.groupVipCommerce.TabStop = false;
        this.groupVipCommerce.Text = "Vip Commerce";
        // 
        // pnlVipCommerce
        // 
        this.pnlVipCommerce.AutoSize = true;
        this.pnlVipCommerce.ColumnCount = 2;
        this.pnlVipCommerce.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.pnlVipCommerce.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.pnlVipCommerce.Controls.Add(this.chkVipCommerceHabilitar, 0, 0);
        this.pnlVipCommerce.Controls.Add(this.lblVipCommerceTempoAtualizarPedidos, 0, 1);
        this.pnlVipCommerce.Controls.Add(this.txtVipCommerceTempoAtualizarPedidos, 1, 1);
        this.pnlVipCommerce.Dock = System.Windows.Forms.DockStyle.Top;
        this.pnlVipCommerce.Location = new System.Drawing.Point(10, 26);
        this.pnlVipCommerce.Name = "pnlVipCommerce";
        this.pnlVipCommerce.RowCount = 2;
        this.pnlVipCommerce.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlVipCommerce.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlVipCommerce.Size = new System.Drawing.Size(883, 54);
        this.pnlVipCommerce.TabIndex = 0;
        // 
        // chkVipCommerceHabilitar
        // 
        this.chkVipCommerceHabilitar.AutoSize = true;
        this.chkVipCommerceHabilitar.Location = new System.Drawing.Point(3, 3);
        this.chkVipCommerceHabilitar.Name = "chkVipCommerceHabilitar";
        this.chkVipCommerceHabilitar.Size = new System.Drawing.Size(73, 19);
        this.chkVipCommerceHabilitar.TabIndex = 1;
        this.chkVipCommerceHabilitar.Text = "Habilitar";
        this.chkVipCommerceHabilitar.UseVisualStyleBackColor = true;
        this.chkVipCommerceHabilitar.CheckedChanged += new System.EventHandler(this.ChkVipCommerceHabilitar_CheckedChanged);
        // 
        // lblVipCommerceTempoAtualizarPedidos
        // 
        this.lblVipCommerceTempoAtualizarPedidos.AutoSize = true;
        this.lblVipCommerceTempoAtualizarPedidos.Dock = System.Windows.Forms.DockStyle.Right;
        this.lblVipCommerceTempoAtualizarPedidos.Location = new System.Drawing.Point(3, 26);
        this.lblVipCommerceTempoAtualizarPedidos.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        this.lblVipCommerceTempoAtualizarPedidos.Name = "lblVipCommerceTempoAtualizarPedidos";
        this.lblVipCommerceTempoAtualizarPedidos.Size = new System.Drawing.Size(181, 27);
        this.lblVipCommerceTempoAtualizarPedidos.TabIndex = 3;
        this.lblVipCommerceTempoAtualizarPedidos.Text = "Segundos p/ atualizar pedidos:";
        this.lblVipCommerceTempoAtualizarPedidos.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // txtVipCommerceTempoAtualizarPedidos
        // 
        this.txtVipCommerceTempoAtualizarPedidos.BorderColor = System.Drawing.Color.Silver;
        this.txtVipCommerceTempoAtualizarPedidos.BorderColorFocused = System.Drawing.Color.Silver;
        this.txtVipCommerceTempoAtualizarPedidos.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.txtVipCommerceTempoAtualizarPedidos.BorderWidth = 1;
        this.txtVipCommerceTempoAtualizarPedidos.ColorEnabled = System.Drawing.SystemColors.Window;
        this.txtVipCommerceTempoAtualizarPedidos.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
        this.txtVipCommerceTempoAtualizarPedidos.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
        this.txtVipCommerceTempoAtualizarPedidos.DataType = Veltatec.Base.Enums.DataType.Numerical;
        this.txtVipCommerceTempoAtualizarPedidos.Decimals = 2;
        this.txtVipCommerceTempoAtualizarPedidos.IsEnterTab = true;
        this.txtVipCommerceTempoAtualizarPedidos.IsRequired = false;
        this.txtVipCommerceTempoAtualizarPedidos.IsSelctAllOnEnter = true;
        this.txtVipCommerceTempoAtualizarPedidos.Location = new System.Drawing.Point(190, 28);
        this.txtVipCommerceTempoAtualizarPedidos.Name = "txtVipCommerceTempoAtualizarPedidos";
        this.txtVipCommerceTempoAtualizarPedidos.Size = new System.Drawing.Size(160, 23);
        this.txtVipCommerceTempoAtualizarPedidos.TabIndex = 6;
        this.txtVipCommerceTempoAtualizarPedidos.TextMaxLength = 0;

        #endregion

        #endregion

        #region Form

        this.Name = "FrmGlobalConfig";
        this.ClientSize = new System.Drawing.Size(980, 773);
        this.FormClosing += FrmGlobalConfig_FormClosing;
        this.Shown += FrmGlobalConfig_Shown;

        this.pnlMain.ResumeLayout(false);
        this.pnlMain.PerformLayout();
        this.pnlContent.ResumeLayout(false);
        this.tabMain.ResumeLayout(false);
        this.tabSistema.ResumeLayout(false);
        this.pnlSistema.ResumeLayout(false);
        this.pnlSistema.PerformLayout();
        this.tabDados.ResumeLayout(false);
        this.pnlDados.ResumeLayout(false);
        this.pnlDados.PerformLayout();
        this.pnlSincroniaDados.ResumeLayout(false);
        this.pnlSincroniaDados.PerformLayout();
        this.groupSincroniaHorarios.ResumeLayout(false);
        this.groupSincroniaHorarios.PerformLayout();
        this.pnlSincroniaHorarios.ResumeLayout(false);
        this.pnlSincroniaHorarios.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.txtToleranciaMinimaEntreHorarios)).EndInit();
        this.groupSincroniaCategoriaTabelas.ResumeLayout(false);
        this.groupWS.ResumeLayout(false);
        this.groupWS.PerformLayout();
        this.pnlWebService.ResumeLayout(false);
        this.pnlWebService.PerformLayout();
        this.tableLayoutPanel5.ResumeLayout(false);
        this.tableLayoutPanel5.PerformLayout();
        this.groupBD.ResumeLayout(false);
        this.pnlBD.ResumeLayout(false);
        this.pnlBD.PerformLayout();
        this.flowLayoutPanel2.ResumeLayout(false);
        this.groupConfigGestor.ResumeLayout(false);
        this.groupConfigGestor.PerformLayout();
        this.tableLayoutPanel1.ResumeLayout(false);
        this.tableLayoutPanel1.PerformLayout();
        this.flowLayoutPanel7.ResumeLayout(false);
        this.flowLayoutPanel7.PerformLayout();
        this.tabVenda.ResumeLayout(false);
        this.pnlVenda.ResumeLayout(false);
        this.pnlVenda.PerformLayout();
        this.pnlVendaMostrarPainelImpressoes.ResumeLayout(false);
        this.pnlVendaMostrarPainelImpressoes.PerformLayout();
        this.pnlVendaIdentificarVendedor.ResumeLayout(false);
        this.pnlVendaIdentificarVendedor.PerformLayout();
        this.pnlVendaIdentificarConsumidor.ResumeLayout(false);
        this.pnlVendaIdentificarConsumidor.PerformLayout();
        this.pnlVendaImprimirTitulosAbertoDplVenda.ResumeLayout(false);
        this.pnlVendaImprimirTitulosAbertoDplVenda.PerformLayout();
        this.tableLayoutPanel2.ResumeLayout(false);
        this.tableLayoutPanel2.PerformLayout();
        this.pnlVendaHabilitarConsultaF9.ResumeLayout(false);
        this.pnlVendaHabilitarConsultaF9.PerformLayout();
        this.pnlVendaIdentificarCanalVenda.ResumeLayout(false);
        this.pnlVendaIdentificarCanalVenda.PerformLayout();
        this.tabPreVenda.ResumeLayout(false);
        this.pnlPreVenda.ResumeLayout(false);
        this.pnlPreVenda.PerformLayout();
        this.pnlPreVendaPermiteAlterarItem.ResumeLayout(false);
        this.pnlPreVendaPermiteAlterarItem.PerformLayout();
        this.pnlPreVendaPermiteMesclar.ResumeLayout(false);
        this.pnlPreVendaPermiteMesclar.PerformLayout();
        this.pnlPreVendaPermiteAlterarVendedor.ResumeLayout(false);
        this.pnlPreVendaPermiteAlterarVendedor.PerformLayout();
        this.pnlPreVendaPermiteAlterarFaturamento.ResumeLayout(false);
        this.pnlPreVendaPermiteAlterarFaturamento.PerformLayout();
        this.pnlPreVendaPermiteRetornarBalcao.ResumeLayout(false);
        this.pnlPreVendaPermiteRetornarBalcao.PerformLayout();
        this.tabPosto.ResumeLayout(false);
        this.pnlPosto.ResumeLayout(false);
        this.pnlPosto.PerformLayout();
        this.pnlAbastecimentoPermiteAterarEncerrante.ResumeLayout(false);
        this.pnlAbastecimentoPermiteAterarEncerrante.PerformLayout();
        this.tabRestaurante.ResumeLayout(false);
        this.pnlRestaurante.ResumeLayout(false);
        this.pnlRestaurante.PerformLayout();
        this.pnlRestauranteGrupo.ResumeLayout(false);
        this.pnlRestauranteGrupo.PerformLayout();
        this.tabNFCe.ResumeLayout(false);
        this.pnlNFCe.ResumeLayout(false);
        this.pnlNFCe.PerformLayout();
        this.flowLayoutPanel5.ResumeLayout(false);
        this.flowLayoutPanel5.PerformLayout();
        this.pnlNfceCertificado.ResumeLayout(false);
        this.pnlNfceCertificado.PerformLayout();
        this.pnlNfceObterUltimoNumero.ResumeLayout(false);
        this.pnlNfceObterUltimoNumero.PerformLayout();
        this.pnlNfceCertificadoPin.ResumeLayout(false);
        this.pnlNfceCertificadoPin.PerformLayout();
        this.flowLayoutPanel8.ResumeLayout(false);
        this.flowLayoutPanel8.PerformLayout();
        this.flowLayoutPanel1.ResumeLayout(false);
        this.flowLayoutPanel1.PerformLayout();
        this.pnlNfceImpressora.ResumeLayout(false);
        this.pnlNfceImpressora.PerformLayout();
        this.tabFinanceiro.ResumeLayout(false);
        this.pnlFinanceiro.ResumeLayout(false);
        this.pnlFinanceiro.PerformLayout();
        this.pnlFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora.ResumeLayout(false);
        this.pnlFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora.PerformLayout();
        this.gbRegistradoras.ResumeLayout(false);
        this.gbRegistradoras.PerformLayout();
        this.tableLayoutPanel4.ResumeLayout(false);
        this.pnlFinanceiroQtdeViasReciboDpl.ResumeLayout(false);
        this.pnlFinanceiroQtdeViasReciboDpl.PerformLayout();
        this.tabDispositivos.ResumeLayout(false);
        this.pnlDispositivos.ResumeLayout(false);
        this.pnlDispositivos.PerformLayout();
        this.groupLeitorSerial.ResumeLayout(false);
        this.pnlLeitorSerial.ResumeLayout(false);
        this.pnlLeitorSerial.PerformLayout();
        this.groupBalanca.ResumeLayout(false);
        this.pnlBalanca.ResumeLayout(false);
        this.pnlBalanca.PerformLayout();
        this.groupGavetaDinheiro.ResumeLayout(false);
        this.pnlGavetaDinheiro.ResumeLayout(false);
        this.pnlGavetaDinheiro.PerformLayout();
        this.groupTEF.ResumeLayout(false);
        this.groupTEF.PerformLayout();
        this.pnlTef.ResumeLayout(false);
        this.pnlTef.PerformLayout();
        this.groupBiometria.ResumeLayout(false);
        this.groupBiometria.PerformLayout();
        this.tabPBMs.ResumeLayout(false);
        this.pnlPBMs.ResumeLayout(false);
        this.pnlPBMs.PerformLayout();
        this.groupEPharma.ResumeLayout(false);
        this.groupEPharma.PerformLayout();
        this.pnlEPharma.ResumeLayout(false);
        this.pnlEPharma.PerformLayout();
        this.pnlEpharmaAmbiente.ResumeLayout(false);
        this.pnlEpharmaAmbiente.PerformLayout();
        tabScanntech.ResumeLayout(false);
        pnlScanntech.ResumeLayout(false);
        pnlScanntech.PerformLayout();
        this.tabDelivery.ResumeLayout(false);
        this.pnlDelivery.ResumeLayout(false);
        this.pnlDelivery.PerformLayout();
        this.groupZeDelivery.ResumeLayout(false);
        this.groupZeDelivery.PerformLayout();
        this.pnlZeDelivery.ResumeLayout(false);
        this.pnlZeDelivery.PerformLayout();
        this.groupVipCommerce.ResumeLayout(false);
        this.groupVipCommerce.PerformLayout();
        this.pnlVipCommerce.ResumeLayout(false);
        this.pnlVipCommerce.PerformLayout();
        this.ResumeLayout(false);
        #endregion
    }
}
}
