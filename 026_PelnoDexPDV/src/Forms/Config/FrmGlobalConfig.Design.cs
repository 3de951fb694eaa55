/*
 * Sets position, size, caption and event handlers for the financial and device settings controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Config
{
    public partial class FrmGlobalConfig
    {
        #region Inicializa Componentes

        /// <summary>
        /// Only configures controls, so each one must already be constructed before this runs.
        /// </summary>
        private void InitializeComponentPart5()
        {
            this.cmbNfceImpressoraFormularioContinuo.Dock = System.Windows.Forms.DockStyle.Left;
            this.cmbNfceImpressoraFormularioContinuo.Location = new System.Drawing.Point(419, 3);
            this.cmbNfceImpressoraFormularioContinuo.Name = "cmbNfceImpressoraFormularioContinuo";
            this.cmbNfceImpressoraFormularioContinuo.Size = new System.Drawing.Size(191, 23);
            this.cmbNfceImpressoraFormularioContinuo.TabIndex = 1;
            this.cmbNfceImpressoraFormularioContinuo.Text = "Permite impressão contínua?";
            this.cmbNfceImpressoraFormularioContinuo.UseVisualStyleBackColor = true;
            //
            // chkNfceGerarOperacaoEntregaDomicilio
            //
            this.chkNfceGerarOperacaoEntregaDomicilio.AutoSize = true;
            this.chkNfceGerarOperacaoEntregaDomicilio.Location = new System.Drawing.Point(188, 327);
            this.chkNfceGerarOperacaoEntregaDomicilio.Name = "chkNfceGerarOperacaoEntregaDomicilio";
            this.chkNfceGerarOperacaoEntregaDomicilio.Size = new System.Drawing.Size(310, 19);
            this.chkNfceGerarOperacaoEntregaDomicilio.TabIndex = 20;
            this.chkNfceGerarOperacaoEntregaDomicilio.Text = "Gerar NFC-e em operação com entrega a domicílio";
            this.chkNfceGerarOperacaoEntregaDomicilio.UseVisualStyleBackColor = true;
            // 
            // tabFinanceiro
            // 
            this.tabFinanceiro.Controls.Add(this.pnlFinanceiro);
            this.tabFinanceiro.Location = new System.Drawing.Point(4, 38);
            this.tabFinanceiro.Margin = new System.Windows.Forms.Padding(0);
            this.tabFinanceiro.Name = "tabFinanceiro";
            this.tabFinanceiro.Padding = new System.Windows.Forms.Padding(10);
            this.tabFinanceiro.Size = new System.Drawing.Size(925, 621);
            this.tabFinanceiro.TabIndex = 12;
            this.tabFinanceiro.Text = "Financeiro";
            this.tabFinanceiro.UseVisualStyleBackColor = true;
            // 
            // pnlFinanceiro
            // 
            this.pnlFinanceiro.ColumnCount = 2;
            this.pnlFinanceiro.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlFinanceiro.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlFinanceiro.Controls.Add(this.label4, 0, 0);
            this.pnlFinanceiro.Controls.Add(this.txtFinanceiroLimiteMinimoEfetuarSangria, 1, 0);
            this.pnlFinanceiro.Controls.Add(this.pnlFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora, 1, 13);
            this.pnlFinanceiro.Controls.Add(this.chkFinanceiroNaoAplicarRegrasEmCheque, 1, 10);
            this.pnlFinanceiro.Controls.Add(this.chkFinanceiroRecebimentoImprimirDplRefatura, 1, 5);
            this.pnlFinanceiro.Controls.Add(this.chkFinanceiroRecebimentoImprimirTitulosAbertoAposBaixa, 1, 4);
            this.pnlFinanceiro.Controls.Add(this.chkFinanceiroRecebimentoHabilita, 1, 2);
            this.pnlFinanceiro.Controls.Add(this.label5, 0, 1);
            this.pnlFinanceiro.Controls.Add(this.txtFinanceiroQtdeViasSangriaSuprimento, 1, 1);
            this.pnlFinanceiro.Controls.Add(this.chkFinanceiroNaoImprimirMovRegistradoraConferenciaCega, 1, 11);
            this.pnlFinanceiro.Controls.Add(this.gbRegistradoras, 0, 15);
            this.pnlFinanceiro.Controls.Add(this.chkFinanceiroImprimirTotaisVendaMovRegistradora, 1, 12);
            this.pnlFinanceiro.Controls.Add(this.chkFinanceiroRecebimentoRequerSenhaSuperBaixaDpl, 1, 7);
            this.pnlFinanceiro.Controls.Add(this.pnlFinanceiroQtdeViasReciboDpl, 1, 3);
            this.pnlFinanceiro.Controls.Add(this.chkFinanceiroRecebimentoIncluirDplRefaturaMovimentacaoRegistradora, 1, 6);
            this.pnlFinanceiro.Controls.Add(this.chkFinanceiroRecebimentoConfirmarImpressaoRecibo, 1, 8);
            this.pnlFinanceiro.Controls.Add(this.chkFinanceiroPermitirVisualizacaoMovRegistradora, 1, 14);
            this.pnlFinanceiro.Controls.Add(this.chkFinanceiroRecebimentoPermitirVisualizacaoRecibo, 1, 9);
            this.pnlFinanceiro.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFinanceiro.Location = new System.Drawing.Point(10, 10);
            this.pnlFinanceiro.Margin = new System.Windows.Forms.Padding(0);
            this.pnlFinanceiro.Name = "pnlFinanceiro";
            this.pnlFinanceiro.RowCount = 17;
            this.pnlFinanceiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlFinanceiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlFinanceiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlFinanceiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlFinanceiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlFinanceiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlFinanceiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlFinanceiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlFinanceiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlFinanceiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlFinanceiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlFinanceiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlFinanceiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlFinanceiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlFinanceiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlFinanceiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlFinanceiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlFinanceiro.Size = new System.Drawing.Size(905, 601);
            this.pnlFinanceiro.TabIndex = 0;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Dock = System.Windows.Forms.DockStyle.Right;
            this.label4.Location = new System.Drawing.Point(20, 1);
            this.label4.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(230, 27);
            this.label4.TabIndex = 0;
            this.label4.Text = "Limite mín. efetuar sangria em dinheiro:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtFinanceiroLimiteMinimoEfetuarSangria
            // 
            this.txtFinanceiroLimiteMinimoEfetuarSangria.BorderColor = System.Drawing.Color.Silver;
            this.txtFinanceiroLimiteMinimoEfetuarSangria.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtFinanceiroLimiteMinimoEfetuarSangria.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtFinanceiroLimiteMinimoEfetuarSangria.BorderWidth = 1;
            this.txtFinanceiroLimiteMinimoEfetuarSangria.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtFinanceiroLimiteMinimoEfetuarSangria.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtFinanceiroLimiteMinimoEfetuarSangria.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtFinanceiroLimiteMinimoEfetuarSangria.DataType = Veltatec.Base.Enums.DataType.Currency;
            this.txtFinanceiroLimiteMinimoEfetuarSangria.Decimals = 2;
            this.txtFinanceiroLimiteMinimoEfetuarSangria.IsEnterTab = true;
            this.txtFinanceiroLimiteMinimoEfetuarSangria.IsRequired = false;
            this.txtFinanceiroLimiteMinimoEfetuarSangria.IsSelctAllOnEnter = true;
            this.txtFinanceiroLimiteMinimoEfetuarSangria.Location = new System.Drawing.Point(256, 3);
            this.txtFinanceiroLimiteMinimoEfetuarSangria.Name = "txtFinanceiroLimiteMinimoEfetuarSangria";
            this.txtFinanceiroLimiteMinimoEfetuarSangria.Size = new System.Drawing.Size(160, 23);
            this.txtFinanceiroLimiteMinimoEfetuarSangria.TabIndex = 2;
            this.txtFinanceiroLimiteMinimoEfetuarSangria.Text = "0,00";
            this.txtFinanceiroLimiteMinimoEfetuarSangria.TextMaxLength = 0;
            // 
            // pnlFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora
            // 
            this.pnlFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora.AutoSize = true;
            this.pnlFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora.Controls.Add(this.chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora);
            this.pnlFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora.Controls.Add(this.chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradoraTotais);
            this.pnlFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora.Location = new System.Drawing.Point(253, 337);
            this.pnlFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora.Margin = new System.Windows.Forms.Padding(0);
            this.pnlFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora.Name = "pnlFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora";
            this.pnlFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora.Size = new System.Drawing.Size(596, 25);
            this.pnlFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora.TabIndex = 15;
            // 
            // chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora
            // 
            this.chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora.AutoSize = true;
            this.chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora.Location = new System.Drawing.Point(3, 3);
            this.chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora.Name = "chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora";
            this.chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora.Size = new System.Drawing.Size(457, 19);
            this.chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora.TabIndex = 0;
            this.chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora.Text = "Imprimir abastecimento(s) por frentista(s) na movimentação da registradora";
            this.chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora.UseVisualStyleBackColor = true;
            this.chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora.CheckedChanged += new System.EventHandler(this.ChkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora_CheckedChanged);
            this.chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora.EnabledChanged += new System.EventHandler(this.ChkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora_EnabledChanged);
            // 
            // chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradoraTotais
            // 
            this.chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradoraTotais.AutoSize = true;
            this.chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradoraTotais.Location = new System.Drawing.Point(466, 3);
            this.chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradoraTotais.Name = "chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradoraTotais";
            this.chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradoraTotais.Size = new System.Drawing.Size(127, 19);
            this.chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradoraTotais.TabIndex = 1;
            this.chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradoraTotais.Text = "Apenas valor total";
            this.chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradoraTotais.UseVisualStyleBackColor = true;
            // 
            // chkFinanceiroNaoAplicarRegrasEmCheque
            // 
            this.chkFinanceiroNaoAplicarRegrasEmCheque.AutoSize = true;
            this.chkFinanceiroNaoAplicarRegrasEmCheque.Location = new System.Drawing.Point(256, 265);
            this.chkFinanceiroNaoAplicarRegrasEmCheque.Name = "chkFinanceiroNaoAplicarRegrasEmCheque";
            this.chkFinanceiroNaoAplicarRegrasEmCheque.Size = new System.Drawing.Size(370, 19);
            this.chkFinanceiroNaoAplicarRegrasEmCheque.TabIndex = 12;
            this.chkFinanceiroNaoAplicarRegrasEmCheque.Text = "Não aplicar regra(s) financeira(s) em operações com cheque";
            this.chkFinanceiroNaoAplicarRegrasEmCheque.UseVisualStyleBackColor = true;
            // 
            // chkFinanceiroRecebimentoImprimirDplRefatura
            // 
            this.chkFinanceiroRecebimentoImprimirDplRefatura.AutoSize = true;
            this.chkFinanceiroRecebimentoImprimirDplRefatura.Location = new System.Drawing.Point(276, 140);
            this.chkFinanceiroRecebimentoImprimirDplRefatura.Margin = new System.Windows.Forms.Padding(23, 3, 3, 3);
            this.chkFinanceiroRecebimentoImprimirDplRefatura.Name = "chkFinanceiroRecebimentoImprimirDplRefatura";
            this.chkFinanceiroRecebimentoImprimirDplRefatura.Size = new System.Drawing.Size(184, 19);
            this.chkFinanceiroRecebimentoImprimirDplRefatura.TabIndex = 7;
            this.chkFinanceiroRecebimentoImprimirDplRefatura.Text = "Imprimir DPL refaturamento";
            this.chkFinanceiroRecebimentoImprimirDplRefatura.UseVisualStyleBackColor = true;
            // 
            // chkFinanceiroRecebimentoImprimirTitulosAbertoAposBaixa
            // 
            this.chkFinanceiroRecebimentoImprimirTitulosAbertoAposBaixa.AutoSize = true;
            this.chkFinanceiroRecebimentoImprimirTitulosAbertoAposBaixa.Location = new System.Drawing.Point(276, 115);
            this.chkFinanceiroRecebimentoImprimirTitulosAbertoAposBaixa.Margin = new System.Windows.Forms.Padding(23, 3, 3, 3);
            this.chkFinanceiroRecebimentoImprimirTitulosAbertoAposBaixa.Name = "chkFinanceiroRecebimentoImprimirTitulosAbertoAposBaixa";
            this.chkFinanceiroRecebimentoImprimirTitulosAbertoAposBaixa.Size = new System.Drawing.Size(244, 19);
            this.chkFinanceiroRecebimentoImprimirTitulosAbertoAposBaixa.TabIndex = 6;
            this.chkFinanceiroRecebimentoImprimirTitulosAbertoAposBaixa.Text = "Imprimir título(s) em aberto após baixa";
            this.chkFinanceiroRecebimentoImprimirTitulosAbertoAposBaixa.UseVisualStyleBackColor = true;
            // 
            // chkFinanceiroRecebimentoHabilita
            // 
            this.chkFinanceiroRecebimentoHabilita.AutoSize = true;
            this.chkFinanceiroRecebimentoHabilita.Location = new System.Drawing.Point(256, 61);
            this.chkFinanceiroRecebimentoHabilita.Name = "chkFinanceiroRecebimentoHabilita";
            this.chkFinanceiroRecebimentoHabilita.Size = new System.Drawing.Size(202, 19);
            this.chkFinanceiroRecebimentoHabilita.TabIndex = 4;
            this.chkFinanceiroRecebimentoHabilita.Text = "Habilitar Recebimento Título(s)";
            this.chkFinanceiroRecebimentoHabilita.UseVisualStyleBackColor = true;
            this.chkFinanceiroRecebimentoHabilita.CheckedChanged += new System.EventHandler(this.ChkFinanceiroRecebimentoHabilita_CheckedChanged);
            this.chkFinanceiroRecebimentoHabilita.EnabledChanged += new System.EventHandler(this.ChkFinanceiroRecebimentoHabilita_EnabledChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Dock = System.Windows.Forms.DockStyle.Right;
            this.label5.Location = new System.Drawing.Point(3, 30);
            this.label5.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(247, 27);
            this.label5.TabIndex = 1;
            this.label5.Text = "Quantidade de vias p/ sangria/suprimento:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtFinanceiroQtdeViasSangriaSuprimento
            // 
            this.txtFinanceiroQtdeViasSangriaSuprimento.BorderColor = System.Drawing.Color.Silver;
            this.txtFinanceiroQtdeViasSangriaSuprimento.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtFinanceiroQtdeViasSangriaSuprimento.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtFinanceiroQtdeViasSangriaSuprimento.BorderWidth = 1;
            this.txtFinanceiroQtdeViasSangriaSuprimento.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtFinanceiroQtdeViasSangriaSuprimento.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtFinanceiroQtdeViasSangriaSuprimento.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtFinanceiroQtdeViasSangriaSuprimento.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtFinanceiroQtdeViasSangriaSuprimento.Decimals = 2;
            this.txtFinanceiroQtdeViasSangriaSuprimento.IsEnterTab = true;
            this.txtFinanceiroQtdeViasSangriaSuprimento.IsRequired = false;
            this.txtFinanceiroQtdeViasSangriaSuprimento.IsSelctAllOnEnter = true;
            this.txtFinanceiroQtdeViasSangriaSuprimento.Location = new System.Drawing.Point(256, 32);
            this.txtFinanceiroQtdeViasSangriaSuprimento.Name = "txtFinanceiroQtdeViasSangriaSuprimento";
            this.txtFinanceiroQtdeViasSangriaSuprimento.Size = new System.Drawing.Size(160, 23);
            this.txtFinanceiroQtdeViasSangriaSuprimento.TabIndex = 3;
            this.txtFinanceiroQtdeViasSangriaSuprimento.TextMaxLength = 0;
            // 
            // chkFinanceiroNaoImprimirMovRegistradoraConferenciaCega
            // 
            this.chkFinanceiroNaoImprimirMovRegistradoraConferenciaCega.AutoSize = true;
            this.chkFinanceiroNaoImprimirMovRegistradoraConferenciaCega.Location = new System.Drawing.Point(256, 290);
            this.chkFinanceiroNaoImprimirMovRegistradoraConferenciaCega.Name = "chkFinanceiroNaoImprimirMovRegistradoraConferenciaCega";
            this.chkFinanceiroNaoImprimirMovRegistradoraConferenciaCega.Size = new System.Drawing.Size(491, 19);
            this.chkFinanceiroNaoImprimirMovRegistradoraConferenciaCega.TabIndex = 13;
            this.chkFinanceiroNaoImprimirMovRegistradoraConferenciaCega.Text = "Não imprimir movimentação da registradora no encerramento da conferência cega";
            this.chkFinanceiroNaoImprimirMovRegistradoraConferenciaCega.UseVisualStyleBackColor = true;
            // 
            // gbRegistradoras
            // 
            this.gbRegistradoras.AutoSize = true;
            this.pnlFinanceiro.SetColumnSpan(this.gbRegistradoras, 2);
            this.gbRegistradoras.Controls.Add(this.tableLayoutPanel4);
            this.gbRegistradoras.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbRegistradoras.Location = new System.Drawing.Point(1, 388);
            this.gbRegistradoras.Margin = new System.Windows.Forms.Padding(1);
            this.gbRegistradoras.Name = "gbRegistradoras";
            this.gbRegistradoras.Padding = new System.Windows.Forms.Padding(10);
            this.gbRegistradoras.Size = new System.Drawing.Size(903, 172);
            this.gbRegistradoras.TabIndex = 17;
            this.gbRegistradoras.TabStop = false;
            this.gbRegistradoras.Text = "Registradoras autorizadas";
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.AutoSize = true;
            this.tableLayoutPanel4.ColumnCount = 2;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.Controls.Add(this.chkListRegistradoras, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.btnObterRegistradoras, 1, 1);
            this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel4.Location = new System.Drawing.Point(10, 26);
            this.tableLayoutPanel4.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 2;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel4.Size = new System.Drawing.Size(883, 136);
            this.tableLayoutPanel4.TabIndex = 3;
            // 
            // chkListRegistradoras
            // 
            this.chkListRegistradoras.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tableLayoutPanel4.SetColumnSpan(this.chkListRegistradoras, 2);
            this.chkListRegistradoras.ColumnWidth = 200;
            this.chkListRegistradoras.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkListRegistradoras.FormattingEnabled = true;
            this.chkListRegistradoras.Location = new System.Drawing.Point(1, 1);
            this.chkListRegistradoras.Margin = new System.Windows.Forms.Padding(1);
            this.chkListRegistradoras.MultiColumn = true;
            this.chkListRegistradoras.Name = "chkListRegistradoras";
            this.chkListRegistradoras.Size = new System.Drawing.Size(881, 85);
            this.chkListRegistradoras.TabIndex = 1;
            // 
            // btnObterRegistradoras
            // 
            this.btnObterRegistradoras.BackColor = System.Drawing.Color.White;
            this.btnObterRegistradoras.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnObterRegistradoras.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnObterRegistradoras.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnObterRegistradoras.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(250, 175, 175);
            this.btnObterRegistradoras.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnObterRegistradoras.ForeColor = System.Drawing.Color.Black;
            this.btnObterRegistradoras.Location = new System.Drawing.Point(731, 97);
            this.btnObterRegistradoras.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.btnObterRegistradoras.Name = "btnObterRegistradoras";
            this.btnObterRegistradoras.Size = new System.Drawing.Size(149, 36);
            this.btnObterRegistradoras.TabIndex = 7;
            this.btnObterRegistradoras.Text = "Atualizar";
            this.btnObterRegistradoras.UseVisualStyleBackColor = false;
            this.btnObterRegistradoras.Click += new System.EventHandler(this.BtnObterRegistradoras_Click);
            // 
            // chkFinanceiroImprimirTotaisVendaMovRegistradora
            // 
            this.chkFinanceiroImprimirTotaisVendaMovRegistradora.AutoSize = true;
            this.chkFinanceiroImprimirTotaisVendaMovRegistradora.Location = new System.Drawing.Point(256, 315);
            this.chkFinanceiroImprimirTotaisVendaMovRegistradora.Name = "chkFinanceiroImprimirTotaisVendaMovRegistradora";
            this.chkFinanceiroImprimirTotaisVendaMovRegistradora.Size = new System.Drawing.Size(424, 19);
            this.chkFinanceiroImprimirTotaisVendaMovRegistradora.TabIndex = 14;
            this.chkFinanceiroImprimirTotaisVendaMovRegistradora.Text = "Imprimir totais de item(s) vendido(s) na movimentação da registradora";
            this.chkFinanceiroImprimirTotaisVendaMovRegistradora.UseVisualStyleBackColor = true;
            // 
            // chkFinanceiroRecebimentoRequerSenhaSuperBaixaDpl
            // 
            this.chkFinanceiroRecebimentoRequerSenhaSuperBaixaDpl.AutoSize = true;
            this.chkFinanceiroRecebimentoRequerSenhaSuperBaixaDpl.Location = new System.Drawing.Point(276, 190);
            this.chkFinanceiroRecebimentoRequerSenhaSuperBaixaDpl.Margin = new System.Windows.Forms.Padding(23, 3, 3, 3);
            this.chkFinanceiroRecebimentoRequerSenhaSuperBaixaDpl.Name = "chkFinanceiroRecebimentoRequerSenhaSuperBaixaDpl";
            this.chkFinanceiroRecebimentoRequerSenhaSuperBaixaDpl.Size = new System.Drawing.Size(335, 19);
            this.chkFinanceiroRecebimentoRequerSenhaSuperBaixaDpl.TabIndex = 9;
            this.chkFinanceiroRecebimentoRequerSenhaSuperBaixaDpl.Text = "Requer senha de supervisor no ato da baixa de título(s)";
            this.chkFinanceiroRecebimentoRequerSenhaSuperBaixaDpl.UseVisualStyleBackColor = true;
            // 
            // pnlFinanceiroQtdeViasReciboDpl
            // 
            this.pnlFinanceiroQtdeViasReciboDpl.AutoSize = true;
            this.pnlFinanceiroQtdeViasReciboDpl.Controls.Add(this.label1);
            this.pnlFinanceiroQtdeViasReciboDpl.Controls.Add(this.txtFinanceiroQtdeViasReciboBaixaDpl);
            this.pnlFinanceiroQtdeViasReciboDpl.Location = new System.Drawing.Point(276, 83);
            this.pnlFinanceiroQtdeViasReciboDpl.Margin = new System.Windows.Forms.Padding(23, 0, 0, 0);
            this.pnlFinanceiroQtdeViasReciboDpl.Name = "pnlFinanceiroQtdeViasReciboDpl";
            this.pnlFinanceiroQtdeViasReciboDpl.Size = new System.Drawing.Size(341, 29);
            this.pnlFinanceiroQtdeViasReciboDpl.TabIndex = 5;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Right;
            this.label1.Location = new System.Drawing.Point(1, 1);
            this.label1.Margin = new System.Windows.Forms.Padding(1, 1, 3, 1);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(171, 27);
            this.label1.TabIndex = 2;
            this.label1.Text = "Quantidade de vias p/ recibo:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtFinanceiroQtdeViasReciboBaixaDpl
            // 
            this.txtFinanceiroQtdeViasReciboBaixaDpl.BorderColor = System.Drawing.Color.Silver;
            this.txtFinanceiroQtdeViasReciboBaixaDpl.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtFinanceiroQtdeViasReciboBaixaDpl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtFinanceiroQtdeViasReciboBaixaDpl.BorderWidth = 1;
            this.txtFinanceiroQtdeViasReciboBaixaDpl.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtFinanceiroQtdeViasReciboBaixaDpl.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtFinanceiroQtdeViasReciboBaixaDpl.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtFinanceiroQtdeViasReciboBaixaDpl.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtFinanceiroQtdeViasReciboBaixaDpl.Decimals = 2;
            this.txtFinanceiroQtdeViasReciboBaixaDpl.IsEnterTab = true;
            this.txtFinanceiroQtdeViasReciboBaixaDpl.IsRequired = false;
            this.txtFinanceiroQtdeViasReciboBaixaDpl.IsSelctAllOnEnter = true;
            this.txtFinanceiroQtdeViasReciboBaixaDpl.Location = new System.Drawing.Point(178, 3);
            this.txtFinanceiroQtdeViasReciboBaixaDpl.Name = "txtFinanceiroQtdeViasReciboBaixaDpl";
            this.txtFinanceiroQtdeViasReciboBaixaDpl.Size = new System.Drawing.Size(160, 23);
            this.txtFinanceiroQtdeViasReciboBaixaDpl.TabIndex = 4;
            this.txtFinanceiroQtdeViasReciboBaixaDpl.TextMaxLength = 0;
            // 
            // chkFinanceiroRecebimentoIncluirDplRefaturaMovimentacaoRegistradora
            // 
            this.chkFinanceiroRecebimentoIncluirDplRefaturaMovimentacaoRegistradora.AutoSize = true;
            this.chkFinanceiroRecebimentoIncluirDplRefaturaMovimentacaoRegistradora.Location = new System.Drawing.Point(276, 165);
            this.chkFinanceiroRecebimentoIncluirDplRefaturaMovimentacaoRegistradora.Margin = new System.Windows.Forms.Padding(23, 3, 3, 3);
            this.chkFinanceiroRecebimentoIncluirDplRefaturaMovimentacaoRegistradora.Name = "chkFinanceiroRecebimentoIncluirDplRefaturaMovimentacaoRegistradora";
            this.chkFinanceiroRecebimentoIncluirDplRefaturaMovimentacaoRegistradora.Size = new System.Drawing.Size(364, 19);
            this.chkFinanceiroRecebimentoIncluirDplRefaturaMovimentacaoRegistradora.TabIndex = 8;
            this.chkFinanceiroRecebimentoIncluirDplRefaturaMovimentacaoRegistradora.Text = "Inlcuir DPL refaturamento na movimentação da registradora";
            this.chkFinanceiroRecebimentoIncluirDplRefaturaMovimentacaoRegistradora.UseVisualStyleBackColor = true;
            // 
            // chkFinanceiroRecebimentoConfirmarImpressaoRecibo
            // 
            this.chkFinanceiroRecebimentoConfirmarImpressaoRecibo.AutoSize = true;
            this.chkFinanceiroRecebimentoConfirmarImpressaoRecibo.Location = new System.Drawing.Point(276, 215);
            this.chkFinanceiroRecebimentoConfirmarImpressaoRecibo.Margin = new System.Windows.Forms.Padding(23, 3, 3, 3);
            this.chkFinanceiroRecebimentoConfirmarImpressaoRecibo.Name = "chkFinanceiroRecebimentoConfirmarImpressaoRecibo";
            this.chkFinanceiroRecebimentoConfirmarImpressaoRecibo.Size = new System.Drawing.Size(199, 19);
            this.chkFinanceiroRecebimentoConfirmarImpressaoRecibo.TabIndex = 10;
            this.chkFinanceiroRecebimentoConfirmarImpressaoRecibo.Text = "Confirmar impressão do recibo";
            this.chkFinanceiroRecebimentoConfirmarImpressaoRecibo.UseVisualStyleBackColor = true;
            // 
            // chkFinanceiroPermitirVisualizacaoMovRegistradora
            // 
            this.chkFinanceiroPermitirVisualizacaoMovRegistradora.AutoSize = true;
            this.chkFinanceiroPermitirVisualizacaoMovRegistradora.Location = new System.Drawing.Point(256, 365);
            this.chkFinanceiroPermitirVisualizacaoMovRegistradora.Name = "chkFinanceiroPermitirVisualizacaoMovRegistradora";
            this.chkFinanceiroPermitirVisualizacaoMovRegistradora.Size = new System.Drawing.Size(339, 19);
            this.chkFinanceiroPermitirVisualizacaoMovRegistradora.TabIndex = 16;
            this.chkFinanceiroPermitirVisualizacaoMovRegistradora.Text = "Permitir visualização da Movimentação da Reigstradora";
            this.chkFinanceiroPermitirVisualizacaoMovRegistradora.UseVisualStyleBackColor = true;
            // 
            // chkFinanceiroRecebimentoPermitirVisualizacaoRecibo
            // 
            this.chkFinanceiroRecebimentoPermitirVisualizacaoRecibo.AutoSize = true;
            this.chkFinanceiroRecebimentoPermitirVisualizacaoRecibo.Location = new System.Drawing.Point(276, 240);
            this.chkFinanceiroRecebimentoPermitirVisualizacaoRecibo.Margin = new System.Windows.Forms.Padding(23, 3, 3, 3);
            this.chkFinanceiroRecebimentoPermitirVisualizacaoRecibo.Name = "chkFinanceiroRecebimentoPermitirVisualizacaoRecibo";
            this.chkFinanceiroRecebimentoPermitirVisualizacaoRecibo.Size = new System.Drawing.Size(198, 19);
            this.chkFinanceiroRecebimentoPermitirVisualizacaoRecibo.TabIndex = 11;
            this.chkFinanceiroRecebimentoPermitirVisualizacaoRecibo.Text = "Permitir visualização do recibo";
            this.chkFinanceiroRecebimentoPermitirVisualizacaoRecibo.UseVisualStyleBackColor = true;
            // 
            // tabDispositivos
            // 
            this.tabDispositivos.Controls.Add(this.pnlDispositivos);
            this.tabDispositivos.Location = new System.Drawing.Point(4, 38);
            this.tabDispositivos.Margin = new System.Windows.Forms.Padding(0);
            this.tabDispositivos.Name = "tabDispositivos";
            this.tabDispositivos.Padding = new System.Windows.Forms.Padding(10);
            this.tabDispositivos.Size = new System.Drawing.Size(925, 621);
            this.tabDispositivos.TabIndex = 16;
            this.tabDispositivos.Text = "Dispositivos";
            this.tabDispositivos.UseVisualStyleBackColor = true;
            // 
            // pnlDispositivos
            // 
            this.pnlDispositivos.ColumnCount = 3;
            this.pnlDispositivos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlDispositivos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlDispositivos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlDispositivos.Controls.Add(this.groupLeitorSerial, 0, 0);
            this.pnlDispositivos.Controls.Add(this.groupBalanca, 1, 0);
            this.pnlDispositivos.Controls.Add(this.groupGavetaDinheiro, 2, 0);
            this.pnlDispositivos.Controls.Add(this.groupTEF, 0, 1);
            this.pnlDispositivos.Controls.Add(this.groupBiometria, 2, 1);
            this.pnlDispositivos.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDispositivos.Location = new System.Drawing.Point(10, 10);
            this.pnlDispositivos.Margin = new System.Windows.Forms.Padding(0);
            this.pnlDispositivos.Name = "pnlDispositivos";
            this.pnlDispositivos.RowCount = 3;
            this.pnlDispositivos.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlDispositivos.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlDispositivos.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlDispositivos.Size = new System.Drawing.Size(905, 601);
            this.pnlDispositivos.TabIndex = 0;
            // 
            // groupLeitorSerial
            // 
            this.groupLeitorSerial.Controls.Add(this.pnlLeitorSerial);
            this.groupLeitorSerial.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupLeitorSerial.Location = new System.Drawing.Point(1, 1);
            this.groupLeitorSerial.Margin = new System.Windows.Forms.Padding(1, 1, 10, 10);
            this.groupLeitorSerial.Name = "groupLeitorSerial";
            this.groupLeitorSerial.Padding = new System.Windows.Forms.Padding(10);
            this.groupLeitorSerial.Size = new System.Drawing.Size(270, 220);
            this.groupLeitorSerial.TabIndex = 0;
            this.groupLeitorSerial.TabStop = false;
            this.groupLeitorSerial.Text = "Leitor Serial (Código de Barras)";
            // 
            // pnlLeitorSerial
            // 
            this.pnlLeitorSerial.ColumnCount = 2;
            this.pnlLeitorSerial.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLeitorSerial.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLeitorSerial.Controls.Add(this.cmbLeitorSerialVelocidadePorta, 1, 2);
            this.pnlLeitorSerial.Controls.Add(this.cmbLeitorSerialPorta, 1, 1);
            this.pnlLeitorSerial.Controls.Add(this.label19, 0, 1);
            this.pnlLeitorSerial.Controls.Add(this.label20, 0, 2);
            this.pnlLeitorSerial.Controls.Add(this.chkLeitorSerialHabilitar, 0, 0);
            this.pnlLeitorSerial.Controls.Add(this.btnTestarLeitor, 1, 5);
            this.pnlLeitorSerial.Controls.Add(this.chkLeitorSerialValidaEan, 1, 3);
            this.pnlLeitorSerial.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLeitorSerial.Location = new System.Drawing.Point(10, 26);
            this.pnlLeitorSerial.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLeitorSerial.Name = "pnlLeitorSerial";
            this.pnlLeitorSerial.RowCount = 6;
            this.pnlLeitorSerial.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLeitorSerial.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLeitorSerial.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLeitorSerial.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLeitorSerial.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLeitorSerial.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLeitorSerial.Size = new System.Drawing.Size(250, 184);
            this.pnlLeitorSerial.TabIndex = 1;
            // 
            // cmbLeitorSerialVelocidadePorta
            // 
            this.cmbLeitorSerialVelocidadePorta.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbLeitorSerialVelocidadePorta.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLeitorSerialVelocidadePorta.FormattingEnabled = true;
            this.cmbLeitorSerialVelocidadePorta.Location = new System.Drawing.Point(82, 57);
            this.cmbLeitorSerialVelocidadePorta.Name = "cmbLeitorSerialVelocidadePorta";
            this.cmbLeitorSerialVelocidadePorta.Size = new System.Drawing.Size(165, 23);
            this.cmbLeitorSerialVelocidadePorta.TabIndex = 4;
            // 
            // cmbLeitorSerialPorta
            // 
            this.cmbLeitorSerialPorta.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbLeitorSerialPorta.FormattingEnabled = true;
            this.cmbLeitorSerialPorta.Location = new System.Drawing.Point(82, 28);
            this.cmbLeitorSerialPorta.Name = "cmbLeitorSerialPorta";
            this.cmbLeitorSerialPorta.Size = new System.Drawing.Size(165, 23);
            this.cmbLeitorSerialPorta.TabIndex = 3;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label19.Location = new System.Drawing.Point(3, 26);
            this.label19.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(73, 27);
            this.label19.TabIndex = 0;
            this.label19.Text = "Porta:";
            this.label19.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label20.Location = new System.Drawing.Point(3, 55);
            this.label20.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(73, 27);
            this.label20.TabIndex = 1;
            this.label20.Text = "Velocidade:";
            this.label20.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // chkLeitorSerialHabilitar
            // 
            this.chkLeitorSerialHabilitar.AutoSize = true;
            this.pnlLeitorSerial.SetColumnSpan(this.chkLeitorSerialHabilitar, 2);
            this.chkLeitorSerialHabilitar.Location = new System.Drawing.Point(3, 3);
            this.chkLeitorSerialHabilitar.Name = "chkLeitorSerialHabilitar";
            this.chkLeitorSerialHabilitar.Size = new System.Drawing.Size(73, 19);
            this.chkLeitorSerialHabilitar.TabIndex = 2;
            this.chkLeitorSerialHabilitar.Text = "Habilitar";
            this.chkLeitorSerialHabilitar.UseVisualStyleBackColor = true;
            // 
            // btnTestarLeitor
            // 
            this.btnTestarLeitor.BackColor = System.Drawing.Color.White;
            this.btnTestarLeitor.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnTestarLeitor.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnTestarLeitor.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnTestarLeitor.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnTestarLeitor.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(250, 175, 175);
            this.btnTestarLeitor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnTestarLeitor.ForeColor = System.Drawing.Color.Black;
            this.btnTestarLeitor.Location = new System.Drawing.Point(108, 145);
            this.btnTestarLeitor.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.btnTestarLeitor.Name = "btnTestarLeitor";
            this.btnTestarLeitor.Size = new System.Drawing.Size(139, 36);
            this.btnTestarLeitor.TabIndex = 6;
            this.btnTestarLeitor.Text = "Testar Leitor";
            this.btnTestarLeitor.UseVisualStyleBackColor = false;
            this.btnTestarLeitor.Click += new System.EventHandler(this.BtnTestarLeitor_Click);
            // 
            // chkLeitorSerialValidaEan
            // 
            this.chkLeitorSerialValidaEan.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.chkLeitorSerialValidaEan.AutoSize = true;
            this.chkLeitorSerialValidaEan.Location = new System.Drawing.Point(82, 93);
            this.chkLeitorSerialValidaEan.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.chkLeitorSerialValidaEan.Name = "chkLeitorSerialValidaEan";
            this.chkLeitorSerialValidaEan.Size = new System.Drawing.Size(165, 19);
            this.chkLeitorSerialValidaEan.TabIndex = 5;
            this.chkLeitorSerialValidaEan.Text = "Validar EAN";
            this.chkLeitorSerialValidaEan.UseVisualStyleBackColor = true;
            // 
            // groupBalanca
            // 
            this.groupBalanca.Controls.Add(this.pnlBalanca);
            this.groupBalanca.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBalanca.Location = new System.Drawing.Point(282, 1);
            this.groupBalanca.Margin = new System.Windows.Forms.Padding(1, 1, 10, 10);
            this.groupBalanca.Name = "groupBalanca";
            this.groupBalanca.Padding = new System.Windows.Forms.Padding(10);
            this.groupBalanca.Size = new System.Drawing.Size(270, 220);
            this.groupBalanca.TabIndex = 1;
            this.groupBalanca.TabStop = false;
            this.groupBalanca.Text = "Balança de Check-Out";
            // 
            // pnlBalanca
            // 
            this.pnlBalanca.ColumnCount = 2;
            this.pnlBalanca.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBalanca.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlBalanca.Controls.Add(this.cmbBalancaVelocidadePorta, 1, 2);
            this.pnlBalanca.Controls.Add(this.cmbBalancaPorta, 1, 1);
            this.pnlBalanca.Controls.Add(this.cmbBalancaModelo, 1, 0);
            this.pnlBalanca.Controls.Add(this.label16, 0, 0);
            this.pnlBalanca.Controls.Add(this.label17, 0, 1);
            this.pnlBalanca.Controls.Add(this.label18, 0, 2);
            this.pnlBalanca.Controls.Add(this.btnTestarBalanca, 1, 5);
            this.pnlBalanca.Controls.Add(this.chkBalancaObterPesoAutomaticamente, 1, 3);
            this.pnlBalanca.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBalanca.Location = new System.Drawing.Point(10, 26);
            this.pnlBalanca.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBalanca.Name = "pnlBalanca";
            this.pnlBalanca.RowCount = 6;
            this.pnlBalanca.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlBalanca.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlBalanca.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlBalanca.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlBalanca.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlBalanca.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlBalanca.Size = new System.Drawing.Size(250, 184);
            this.pnlBalanca.TabIndex = 2;
            // 
            // cmbBalancaVelocidadePorta
            // 
            this.cmbBalancaVelocidadePorta.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbBalancaVelocidadePorta.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBalancaVelocidadePorta.FormattingEnabled = true;
            this.cmbBalancaVelocidadePorta.Location = new System.Drawing.Point(82, 61);
            this.cmbBalancaVelocidadePorta.Name = "cmbBalancaVelocidadePorta";
            this.cmbBalancaVelocidadePorta.Size = new System.Drawing.Size(165, 23);
            this.cmbBalancaVelocidadePorta.TabIndex = 5;
            // 
            // cmbBalancaPorta
            // 
            this.cmbBalancaPorta.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbBalancaPorta.FormattingEnabled = true;
            this.cmbBalancaPorta.Location = new System.Drawing.Point(82, 32);
            this.cmbBalancaPorta.Name = "cmbBalancaPorta";
            this.cmbBalancaPorta.Size = new System.Drawing.Size(165, 23);
            this.cmbBalancaPorta.TabIndex = 4;
            // 
            // cmbBalancaModelo
            // 
            this.cmbBalancaModelo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbBalancaModelo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBalancaModelo.FormattingEnabled = true;
            this.cmbBalancaModelo.Location = new System.Drawing.Point(82, 3);
            this.cmbBalancaModelo.Name = "cmbBalancaModelo";
            this.cmbBalancaModelo.Size = new System.Drawing.Size(165, 23);
            this.cmbBalancaModelo.TabIndex = 3;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label16.Location = new System.Drawing.Point(3, 1);
            this.label16.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(73, 27);
            this.label16.TabIndex = 0;
            this.label16.Text = "Modelo:";
            this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label17.Location = new System.Drawing.Point(3, 30);
            this.label17.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(73, 27);
            this.label17.TabIndex = 1;
            this.label17.Text = "Porta:";
            this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label18.Location = new System.Drawing.Point(3, 59);
            this.label18.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(73, 27);
            this.label18.TabIndex = 2;
            this.label18.Text = "Velocidade:";
            this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnTestarBalanca
            // 
            this.btnTestarBalanca.BackColor = System.Drawing.Color.White;
            this.btnTestarBalanca.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnTestarBalanca.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnTestarBalanca.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnTestarBalanca.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnTestarBalanca.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(250, 175, 175);
            this.btnTestarBalanca.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnTestarBalanca.ForeColor = System.Drawing.Color.Black;
            this.btnTestarBalanca.Location = new System.Drawing.Point(108, 145);
            this.btnTestarBalanca.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.btnTestarBalanca.Name = "btnTestarBalanca";
            this.btnTestarBalanca.Size = new System.Drawing.Size(139, 36);
            this.btnTestarBalanca.TabIndex = 7;
            this.btnTestarBalanca.Text = "Testar Balança";
            this.btnTestarBalanca.UseVisualStyleBackColor = false;
            this.btnTestarBalanca.Click += new System.EventHandler(this.BtnTestarBalanca_Click);
            // 
            // chkBalancaObterPesoAutomaticamente
            // 
            this.chkBalancaObterPesoAutomaticamente.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.chkBalancaObterPesoAutomaticamente.AutoSize = true;
            this.chkBalancaObterPesoAutomaticamente.Location = new System.Drawing.Point(82, 97);
            this.chkBalancaObterPesoAutomaticamente.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.chkBalancaObterPesoAutomaticamente.Name = "chkBalancaObterPesoAutomaticamente";
            this.chkBalancaObterPesoAutomaticamente.Size = new System.Drawing.Size(165, 19);
            this.chkBalancaObterPesoAutomaticamente.TabIndex = 6;
            this.chkBalancaObterPesoAutomaticamente.Text = "Obter peso automatic.";
            this.chkBalancaObterPesoAutomaticamente.UseVisualStyleBackColor = true;
            // 
            // groupGavetaDinheiro
            // 
            this.groupGavetaDinheiro.Controls.Add(this.pnlGavetaDinheiro);
            this.groupGavetaDinheiro.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupGavetaDinheiro.Location = new System.Drawing.Point(563, 1);
            this.groupGavetaDinheiro.Margin = new System.Windows.Forms.Padding(1, 1, 1, 10);
            this.groupGavetaDinheiro.Name = "groupGavetaDinheiro";
            this.groupGavetaDinheiro.Padding = new System.Windows.Forms.Padding(10);
            this.groupGavetaDinheiro.Size = new System.Drawing.Size(341, 220);
            this.groupGavetaDinheiro.TabIndex = 2;
            this.groupGavetaDinheiro.TabStop = false;
            this.groupGavetaDinheiro.Text = "Gaveta de Dinheiro";
            // 
            // pnlGavetaDinheiro
            // 
            this.pnlGavetaDinheiro.ColumnCount = 2;
            this.pnlGavetaDinheiro.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlGavetaDinheiro.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlGavetaDinheiro.Controls.Add(this.label12, 0, 0);
            this.pnlGavetaDinheiro.Controls.Add(this.cmbGavetaTipoComunicacao, 1, 1);
            this.pnlGavetaDinheiro.Controls.Add(this.label33, 0, 1);
            this.pnlGavetaDinheiro.Controls.Add(this.txtGavetaComando, 1, 3);
            this.pnlGavetaDinheiro.Controls.Add(this.label15, 0, 3);
            this.pnlGavetaDinheiro.Controls.Add(this.cmbGavetaTipoImpressora, 1, 0);
            this.pnlGavetaDinheiro.Controls.Add(this.label40, 0, 2);
            this.pnlGavetaDinheiro.Controls.Add(this.cmbGavetaPorta, 1, 2);
            this.pnlGavetaDinheiro.Controls.Add(this.chkGavetaComandaAbertura, 1, 4);
            this.pnlGavetaDinheiro.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlGavetaDinheiro.Location = new System.Drawing.Point(10, 26);
            this.pnlGavetaDinheiro.Margin = new System.Windows.Forms.Padding(0);
            this.pnlGavetaDinheiro.Name = "pnlGavetaDinheiro";
            this.pnlGavetaDinheiro.RowCount = 6;
            this.pnlGavetaDinheiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlGavetaDinheiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlGavetaDinheiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlGavetaDinheiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlGavetaDinheiro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlGavetaDinheiro.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlGavetaDinheiro.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlGavetaDinheiro.Size = new System.Drawing.Size(321, 184);
            this.pnlGavetaDinheiro.TabIndex = 2;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label12.Location = new System.Drawing.Point(3, 1);
            this.label12.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(122, 27);
            this.label12.TabIndex = 0;
            this.label12.Text = "Impressora/Modelo:";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbGavetaTipoComunicacao
            // 
            this.cmbGavetaTipoComunicacao.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbGavetaTipoComunicacao.FormattingEnabled = true;
            this.cmbGavetaTipoComunicacao.Location = new System.Drawing.Point(131, 32);
            this.cmbGavetaTipoComunicacao.Name = "cmbGavetaTipoComunicacao";
            this.cmbGavetaTipoComunicacao.Size = new System.Drawing.Size(149, 23);
            this.cmbGavetaTipoComunicacao.TabIndex = 5;
            this.cmbGavetaTipoComunicacao.SelectedIndexChanged += new System.EventHandler(this.CmbGavetaTipoComunicacao_SelectedIndexChanged);
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label33.Location = new System.Drawing.Point(3, 30);
            this.label33.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(122, 27);
            this.label33.TabIndex = 1;
            this.label33.Text = "Comumicação:";
            this.label33.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtGavetaComando
            // 
            this.txtGavetaComando.BorderColor = System.Drawing.Color.Silver;
            this.txtGavetaComando.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtGavetaComando.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtGavetaComando.BorderWidth = 1;
            this.txtGavetaComando.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtGavetaComando.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtGavetaComando.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtGavetaComando.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtGavetaComando.Decimals = 2;
            this.txtGavetaComando.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtGavetaComando.IsEnterTab = true;
            this.txtGavetaComando.IsRequired = false;
            this.txtGavetaComando.IsSelctAllOnEnter = true;
            this.txtGavetaComando.Location = new System.Drawing.Point(131, 90);
            this.txtGavetaComando.Name = "txtGavetaComando";
            this.txtGavetaComando.Size = new System.Drawing.Size(187, 23);
            this.txtGavetaComando.TabIndex = 7;
            this.txtGavetaComando.TextMaxLength = 0;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label15.Location = new System.Drawing.Point(3, 88);
            this.label15.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(122, 27);
            this.label15.TabIndex = 3;
            this.label15.Text = "Comando:";
            this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbGavetaTipoImpressora
            // 
            this.cmbGavetaTipoImpressora.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbGavetaTipoImpressora.FormattingEnabled = true;
            this.cmbGavetaTipoImpressora.Location = new System.Drawing.Point(131, 3);
            this.cmbGavetaTipoImpressora.Name = "cmbGavetaTipoImpressora";
            this.cmbGavetaTipoImpressora.Size = new System.Drawing.Size(149, 23);
            this.cmbGavetaTipoImpressora.TabIndex = 4;
            this.cmbGavetaTipoImpressora.SelectedIndexChanged += new System.EventHandler(this.CmbGavetaTipoImpressora_SelectedIndexChanged);
            // 
            // label40
            // 
            this.label40.AutoSize = true;
            this.label40.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label40.Location = new System.Drawing.Point(3, 59);
            this.label40.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label40.Name = "label40";
            this.label40.Size = new System.Drawing.Size(122, 27);
            this.label40.TabIndex = 2;
            this.label40.Text = "Porta:";
            this.label40.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbGavetaPorta
            // 
            this.cmbGavetaPorta.FormattingEnabled = true;
            this.cmbGavetaPorta.Location = new System.Drawing.Point(131, 61);
            this.cmbGavetaPorta.Name = "cmbGavetaPorta";
            this.cmbGavetaPorta.Size = new System.Drawing.Size(149, 23);
            this.cmbGavetaPorta.TabIndex = 6;
            // 
            // chkGavetaComandaAbertura
            // 
            this.chkGavetaComandaAbertura.AutoSize = true;
            this.chkGavetaComandaAbertura.Location = new System.Drawing.Point(131, 119);
            this.chkGavetaComandaAbertura.Name = "chkGavetaComandaAbertura";
            this.chkGavetaComandaAbertura.Size = new System.Drawing.Size(175, 19);
            this.chkGavetaComandaAbertura.TabIndex = 8;
            this.chkGavetaComandaAbertura.Text = "Abrir gav. no final da venda";
            this.chkGavetaComandaAbertura.UseVisualStyleBackColor = true;
            // 
            // groupTEF
            // 
            this.groupTEF.AutoSize = true;
            this.pnlDispositivos.SetColumnSpan(this.groupTEF, 2);
            this.groupTEF.Controls.Add(this.pnlTef);
            this.groupTEF.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupTEF.Location = new System.Drawing.Point(1, 232);
            this.groupTEF.Margin = new System.Windows.Forms.Padding(1, 1, 10, 10);
            this.groupTEF.MinimumSize = new System.Drawing.Size(0, 100);
            this.groupTEF.Name = "groupTEF";
            this.groupTEF.Padding = new System.Windows.Forms.Padding(10);
            this.pnlDispositivos.SetRowSpan(this.groupTEF, 2);
            this.groupTEF.Size = new System.Drawing.Size(551, 285);
            this.groupTEF.TabIndex = 3;
            this.groupTEF.TabStop = false;
            this.groupTEF.Text = "TEF";
            // 
            // pnlTef
            // 
            this.pnlTef.AutoSize = true;
            this.pnlTef.ColumnCount = 2;
            this.pnlTef.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTef.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTef.Controls.Add(this.txtTefNumeroVias, 1, 1);
            this.pnlTef.Controls.Add(this.lblCliSiTefPorta, 0, 5);
            this.pnlTef.Controls.Add(this.lblCliSiTefNumeroTerminal, 0, 4);
            this.pnlTef.Controls.Add(this.cmbTefTipo, 1, 0);
            this.pnlTef.Controls.Add(this.lbTefTipo, 0, 0);
            this.pnlTef.Controls.Add(this.lblCliSiTefIpServidor, 0, 2);
            this.pnlTef.Controls.Add(this.lblCliSiTefCodigoLoja, 0, 3);
            this.pnlTef.Controls.Add(this.txtCliSiTefIpServidor, 1, 2);
            this.pnlTef.Controls.Add(this.txtCliSiTefCodigoLoja, 1, 3);
            this.pnlTef.Controls.Add(this.txtCliSiTefNumeroTerminal, 1, 4);
            this.pnlTef.Controls.Add(this.cmbCliSiTefPinPadPorta, 1, 5);
            this.pnlTef.Controls.Add(this.lblTefNumeroVias, 0, 1);
            this.pnlTef.Controls.Add(this.chkCliSiTefQrCodeNaTela, 1, 6);
            this.pnlTef.Controls.Add(this.chkCliSiTefColetarCpfPinpad, 1, 7);
            this.pnlTef.Controls.Add(this.chkCliSiTefVerificarPinpad, 1, 8);
            this.pnlTef.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTef.Location = new System.Drawing.Point(10, 26);
            this.pnlTef.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTef.Name = "pnlTef";
            this.pnlTef.RowCount = 10;
            this.pnlTef.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlTef.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlTef.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlTef.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlTef.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlTef.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlTef.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlTef.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlTef.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlTef.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTef.Size = new System.Drawing.Size(531, 249);
            this.pnlTef.TabIndex = 1;
            // 
            // txtTefNumeroVias
            // 
            this.txtTefNumeroVias.BorderColor = System.Drawing.Color.Silver;
            this.txtTefNumeroVias.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtTefNumeroVias.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtTefNumeroVias.BorderWidth = 1;
            this.txtTefNumeroVias.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtTefNumeroVias.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtTefNumeroVias.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtTefNumeroVias.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtTefNumeroVias.Decimals = 2;
            this.txtTefNumeroVias.IsEnterTab = true;
            this.txtTefNumeroVias.IsRequired = false;
            this.txtTefNumeroVias.IsSelctAllOnEnter = true;
            this.txtTefNumeroVias.Location = new System.Drawing.Point(133, 32);
        }
        #endregion
    }
}
