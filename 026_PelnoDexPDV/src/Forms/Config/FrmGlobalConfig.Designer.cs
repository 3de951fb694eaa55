using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Config
{
    partial class FrmGlobalConfig
    {
        private void InitializeComponentPart2()
        {
            // label7
            // 
            label7.Text = "Empresa:";
            label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtSistemaEmpresa
            // 
            this.txtSistemaEmpresa.BorderColor = System.Drawing.Color.Silver;
            this.txtSistemaEmpresa.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtSistemaEmpresa.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSistemaEmpresa.BorderWidth = 1;
            this.txtSistemaEmpresa.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtSistemaEmpresa.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtSistemaEmpresa.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtSistemaEmpresa.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtSistemaEmpresa.Decimals = 2;
            this.txtSistemaEmpresa.IsEnterTab = true;
            this.txtSistemaEmpresa.IsRequired = false;
            this.txtSistemaEmpresa.IsSelctAllOnEnter = true;
            this.txtSistemaEmpresa.Location = new System.Drawing.Point(106, 61);
            this.txtSistemaEmpresa.Name = "txtSistemaEmpresa";
            this.txtSistemaEmpresa.Size = new System.Drawing.Size(155, 23);
            this.txtSistemaEmpresa.TabIndex = 5;
            this.txtSistemaEmpresa.TextMaxLength = 0;
            // 
            // groupBD
            // 
            this.groupBD.AutoSize = true;
            this.groupBD.Controls.Add(this.pnlBD);
            this.groupBD.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBD.Location = new System.Drawing.Point(438, 1);
            this.groupBD.Margin = new System.Windows.Forms.Padding(1);
            this.groupBD.Name = "groupBD";
            this.groupBD.Padding = new System.Windows.Forms.Padding(10);
            this.groupBD.Size = new System.Drawing.Size(466, 172);
            this.groupBD.TabIndex = 1;
            this.groupBD.TabStop = false;
            this.groupBD.Text = "Banco de Dados Local";
            // 
            // pnlBD
            // 
            this.pnlBD.ColumnCount = 1;
            this.pnlBD.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlBD.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlBD.Controls.Add(this.lblCaminhoBD, 0, 0);
            this.pnlBD.Controls.Add(this.flowLayoutPanel2, 0, 2);
            this.pnlBD.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBD.Location = new System.Drawing.Point(10, 26);
            this.pnlBD.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBD.Name = "pnlBD";
            this.pnlBD.RowCount = 3;
            this.pnlBD.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlBD.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlBD.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlBD.Size = new System.Drawing.Size(446, 136);
            this.pnlBD.TabIndex = 1;
            // 
            // lblCaminhoBD
            // 
            this.lblCaminhoBD.AutoSize = true;
            this.lblCaminhoBD.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblCaminhoBD.Location = new System.Drawing.Point(3, 1);
            this.lblCaminhoBD.Margin = new System.Windows.Forms.Padding(3, 1, 3, 10);
            this.lblCaminhoBD.Name = "lblCaminhoBD";
            this.lblCaminhoBD.Size = new System.Drawing.Size(440, 15);
            this.lblCaminhoBD.TabIndex = 1;
            this.lblCaminhoBD.Text = "Caminho";
            this.lblCaminhoBD.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.AutoSize = true;
            this.flowLayoutPanel2.Controls.Add(this.btnAtualizarBanco);
            this.flowLayoutPanel2.Controls.Add(this.btnReceberDadosBasicos);
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Right;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(212, 38);
            this.flowLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(234, 98);
            this.flowLayoutPanel2.TabIndex = 3;
            // 
            // btnAtualizarBanco
            // 
            this.btnAtualizarBanco.BackColor = System.Drawing.Color.White;
            this.btnAtualizarBanco.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnAtualizarBanco.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnAtualizarBanco.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnAtualizarBanco.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(175)))), ((int)(((byte)(175)))));
            this.btnAtualizarBanco.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAtualizarBanco.ForeColor = System.Drawing.Color.Black;
            this.btnAtualizarBanco.Location = new System.Drawing.Point(3, 10);
            this.btnAtualizarBanco.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.btnAtualizarBanco.Name = "btnAtualizarBanco";
            this.btnAtualizarBanco.Size = new System.Drawing.Size(228, 36);
            this.btnAtualizarBanco.TabIndex = 2;
            this.btnAtualizarBanco.Text = "Atualizar Banco de Dados";
            this.btnAtualizarBanco.UseVisualStyleBackColor = false;
            this.btnAtualizarBanco.Click += new System.EventHandler(this.BtnAtualizarBanco_Click);
            // 
            // btnReceberDadosBasicos
            // 
            this.btnReceberDadosBasicos.BackColor = System.Drawing.Color.White;
            this.btnReceberDadosBasicos.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnReceberDadosBasicos.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnReceberDadosBasicos.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnReceberDadosBasicos.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(175)))), ((int)(((byte)(175)))));
            this.btnReceberDadosBasicos.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnReceberDadosBasicos.ForeColor = System.Drawing.Color.Black;
            this.btnReceberDadosBasicos.Location = new System.Drawing.Point(3, 59);
            this.btnReceberDadosBasicos.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.btnReceberDadosBasicos.Name = "btnReceberDadosBasicos";
            this.btnReceberDadosBasicos.Size = new System.Drawing.Size(228, 36);
            this.btnReceberDadosBasicos.TabIndex = 3;
            this.btnReceberDadosBasicos.Text = "Receber Dados Básicos";
            this.btnReceberDadosBasicos.UseVisualStyleBackColor = false;
            this.btnReceberDadosBasicos.Click += new System.EventHandler(this.BtnReceberDadosBasicos_Click);
            // 
            // groupConfigGestor
            // 
            this.groupConfigGestor.AutoSize = true;
            this.pnlDados.SetColumnSpan(this.groupConfigGestor, 2);
            this.groupConfigGestor.Controls.Add(this.tableLayoutPanel1);
            this.groupConfigGestor.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupConfigGestor.Location = new System.Drawing.Point(1, 175);
            this.groupConfigGestor.Margin = new System.Windows.Forms.Padding(1);
            this.groupConfigGestor.Name = "groupConfigGestor";
            this.groupConfigGestor.Padding = new System.Windows.Forms.Padding(10);
            this.groupConfigGestor.Size = new System.Drawing.Size(903, 65);
            this.groupConfigGestor.TabIndex = 2;
            this.groupConfigGestor.TabStop = false;
            this.groupConfigGestor.Text = "Configuração (Sistema Gestor)";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Controls.Add(this.label32, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtConfigGestorId, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel7, 2, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(10, 26);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(883, 29);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label32.Location = new System.Drawing.Point(3, 1);
            this.label32.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(23, 27);
            this.label32.TabIndex = 0;
            this.label32.Text = "ID:";
            this.label32.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtConfigGestorId
            // 
            this.txtConfigGestorId.BorderColor = System.Drawing.Color.Silver;
            this.txtConfigGestorId.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtConfigGestorId.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtConfigGestorId.BorderWidth = 1;
            this.txtConfigGestorId.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtConfigGestorId.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtConfigGestorId.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtConfigGestorId.DataType = Veltatec.Base.Enums.DataType.Varchar;
            this.txtConfigGestorId.Decimals = 2;
            this.txtConfigGestorId.IsEnterTab = true;
            this.txtConfigGestorId.IsRequired = false;
            this.txtConfigGestorId.IsSelctAllOnEnter = true;
            this.txtConfigGestorId.Location = new System.Drawing.Point(32, 3);
            this.txtConfigGestorId.Name = "txtConfigGestorId";
            this.txtConfigGestorId.Size = new System.Drawing.Size(81, 23);
            this.txtConfigGestorId.TabIndex = 1;
            this.txtConfigGestorId.TextMaxLength = 0;
            // 
            // flowLayoutPanel7
            // 
            this.flowLayoutPanel7.Controls.Add(this.btnConfigGestorObter);
            this.flowLayoutPanel7.Controls.Add(this.btnConfigGestorSalvar);
            this.flowLayoutPanel7.Controls.Add(this.lblConfigGestorDescricao);
            this.flowLayoutPanel7.Controls.Add(this.lblConfigGestorIp);
            this.flowLayoutPanel7.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel7.Location = new System.Drawing.Point(116, 0);
            this.flowLayoutPanel7.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel7.Name = "flowLayoutPanel7";
            this.flowLayoutPanel7.Size = new System.Drawing.Size(767, 29);
            this.flowLayoutPanel7.TabIndex = 4;
            // 
            // btnConfigGestorObter
            // 
            this.btnConfigGestorObter.BackColor = System.Drawing.Color.White;
            this.btnConfigGestorObter.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnConfigGestorObter.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnConfigGestorObter.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnConfigGestorObter.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(175)))), ((int)(((byte)(175)))));
            this.btnConfigGestorObter.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnConfigGestorObter.ForeColor = System.Drawing.Color.Black;
            this.btnConfigGestorObter.Location = new System.Drawing.Point(3, 3);
            this.btnConfigGestorObter.Name = "btnConfigGestorObter";
            this.btnConfigGestorObter.Size = new System.Drawing.Size(37, 23);
            this.btnConfigGestorObter.TabIndex = 2;
            this.btnConfigGestorObter.UseVisualStyleBackColor = false;
            this.btnConfigGestorObter.Click += new System.EventHandler(this.BtnConfigGestorObter_Click);
            // 
            // btnConfigGestorSalvar
            // 
            this.btnConfigGestorSalvar.BackColor = System.Drawing.Color.White;
            this.btnConfigGestorSalvar.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnConfigGestorSalvar.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnConfigGestorSalvar.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnConfigGestorSalvar.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(175)))), ((int)(((byte)(175)))));
            this.btnConfigGestorSalvar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnConfigGestorSalvar.ForeColor = System.Drawing.Color.Black;
            this.btnConfigGestorSalvar.Location = new System.Drawing.Point(46, 3);
            this.btnConfigGestorSalvar.Name = "btnConfigGestorSalvar";
            this.btnConfigGestorSalvar.Size = new System.Drawing.Size(37, 23);
            this.btnConfigGestorSalvar.TabIndex = 3;
            this.btnConfigGestorSalvar.UseVisualStyleBackColor = false;
            this.btnConfigGestorSalvar.Click += new System.EventHandler(this.BtnConfigGestorSalvar_Click);
            // 
            // lblConfigGestorDescricao
            // 
            this.lblConfigGestorDescricao.AutoSize = true;
            this.lblConfigGestorDescricao.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblConfigGestorDescricao.Location = new System.Drawing.Point(89, 1);
            this.lblConfigGestorDescricao.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblConfigGestorDescricao.Name = "lblConfigGestorDescricao";
            this.lblConfigGestorDescricao.Size = new System.Drawing.Size(65, 27);
            this.lblConfigGestorDescricao.TabIndex = 4;
            this.lblConfigGestorDescricao.Text = "Descrição";
            this.lblConfigGestorDescricao.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblConfigGestorIp
            // 
            this.lblConfigGestorIp.AutoSize = true;
            this.lblConfigGestorIp.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblConfigGestorIp.Location = new System.Drawing.Point(160, 1);
            this.lblConfigGestorIp.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblConfigGestorIp.Name = "lblConfigGestorIp";
            this.lblConfigGestorIp.Size = new System.Drawing.Size(19, 27);
            this.lblConfigGestorIp.TabIndex = 5;
            this.lblConfigGestorIp.Text = "IP";
            this.lblConfigGestorIp.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tabVenda
            // 
            this.tabVenda.Controls.Add(this.pnlVenda);
            this.tabVenda.Location = new System.Drawing.Point(4, 38);
            this.tabVenda.Margin = new System.Windows.Forms.Padding(0);
            this.tabVenda.Name = "tabVenda";
            this.tabVenda.Padding = new System.Windows.Forms.Padding(10);
            this.tabVenda.Size = new System.Drawing.Size(925, 621);
            this.tabVenda.TabIndex = 11;
            this.tabVenda.Text = "Venda";
            this.tabVenda.UseVisualStyleBackColor = true;
            // 
            // pnlVenda
            // 
            this.pnlVenda.ColumnCount = 2;
            this.pnlVenda.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlVenda.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlVenda.Controls.Add(this.chkVendaDescontoGeral, 0, 9);
            this.pnlVenda.Controls.Add(this.chkVendaRequerSenhaSupervisorReimpressoesVenda, 1, 3);
            this.pnlVenda.Controls.Add(this.chkVendaRequerSenhaSupervisorAoInformarQtdeItemNaVenda, 1, 4);
            this.pnlVenda.Controls.Add(this.chkVendaMostrarTrocoUltimaVenda, 1, 0);
            this.pnlVenda.Controls.Add(this.chkVendaRequerSenhaSupervisorCodigoOuEanNaoLocalizado, 1, 2);
            this.pnlVenda.Controls.Add(this.pnlVendaMostrarPainelImpressoes, 1, 1);
            this.pnlVenda.Controls.Add(this.chkVendaConsultarProdutoPorMarcaF9, 0, 20);
            this.pnlVenda.Controls.Add(this.chkVendaConsultarProdutoPorLocalizacaoF9, 0, 19);
            this.pnlVenda.Controls.Add(this.chkVendaConsultarProdutoPorReferenciaF9, 0, 18);
            this.pnlVenda.Controls.Add(this.chkVendaMostrarPrecoCustoProdutoF9, 0, 17);
            this.pnlVenda.Controls.Add(this.chkVendaMostrarCodigoProdutoF9, 0, 16);
            this.pnlVenda.Controls.Add(this.chkVendaProdutoQuantidadePendente, 0, 15);
            this.pnlVenda.Controls.Add(this.chkVendaComCartaoSimplificada, 0, 0);
            this.pnlVenda.Controls.Add(this.chkVendaPermiteItemComEstoqueInsuficiente, 0, 1);
            this.pnlVenda.Controls.Add(this.chkVendaPermitirCancelamentoSomenteUltimaVenda, 0, 2);
            this.pnlVenda.Controls.Add(this.chkVendaPermiteTrocoValeNoPagamentoDinheiro, 0, 3);
            this.pnlVenda.Controls.Add(this.chkVendaPermitePagamentoComCreditoClienteConsumidor, 0, 5);
            this.pnlVenda.Controls.Add(this.chkVendaPermitirCancelamentoPagamento, 0, 6);
            this.pnlVenda.Controls.Add(this.chkVendaPermiteAlterarVendedor, 0, 7);
            this.pnlVenda.Controls.Add(this.chkVendaAcrescimoGeral, 0, 8);
            this.pnlVenda.Controls.Add(this.chkVendaImprimirDemostrativoDescontos, 0, 11);
            this.pnlVenda.Controls.Add(this.chkVendaDescontoPorProduto, 0, 10);
            this.pnlVenda.Controls.Add(this.pnlVendaIdentificarVendedor, 1, 5);
            this.pnlVenda.Controls.Add(this.chkVendaIdentificarComprador, 1, 6);
            this.pnlVenda.Controls.Add(this.pnlVendaIdentificarConsumidor, 1, 7);
            this.pnlVenda.Controls.Add(this.chkVendaHabilitaChamadaPorSenha, 1, 9);
            this.pnlVenda.Controls.Add(this.chkVendaImprimirDplVenda, 1, 10);
            this.pnlVenda.Controls.Add(this.chkVendaImprimirItensDplVenda, 1, 11);
            this.pnlVenda.Controls.Add(this.pnlVendaImprimirTitulosAbertoDplVenda, 1, 12);
            this.pnlVenda.Controls.Add(this.tableLayoutPanel2, 1, 16);
            this.pnlVenda.Controls.Add(this.chkVendaMostrarEstoqueAtualProdutoF9, 0, 13);
            this.pnlVenda.Controls.Add(this.chkVendaMostrarProdutoComEstoqueInsuficienteF9, 0, 14);
            this.pnlVenda.Controls.Add(this.chkVendaRequerSenhaAoCancelar, 1, 13);
            this.pnlVenda.Controls.Add(this.chkVendaRequerSenhaAoCancelarItem, 1, 14);
            this.pnlVenda.Controls.Add(this.pnlVendaHabilitarConsultaF9, 0, 12);
            this.pnlVenda.Controls.Add(this.chkVendaPermiteTrocoPagamentoCartaoPos, 0, 4);
            this.pnlVenda.Controls.Add(this.pnlVendaIdentificarCanalVenda, 1, 8);
            this.pnlVenda.Controls.Add(this.chkVendaRequerNrAutorizacaoPagamentoCartaoPos, 0, 21);
            this.pnlVenda.Controls.Add(this.chkVendaValidarCnpjRedeCartao, 0, 22);
            this.pnlVenda.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlVenda.Location = new System.Drawing.Point(10, 10);
            this.pnlVenda.Margin = new System.Windows.Forms.Padding(0);
            this.pnlVenda.Name = "pnlVenda";
            this.pnlVenda.RowCount = 22;
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.pnlVenda.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlVenda.Size = new System.Drawing.Size(905, 601);
            this.pnlVenda.TabIndex = 0;
            // 
            // chkVendaDescontoGeral
            // 
            this.chkVendaDescontoGeral.AutoSize = true;
            this.chkVendaDescontoGeral.Location = new System.Drawing.Point(3, 228);
            this.chkVendaDescontoGeral.Name = "chkVendaDescontoGeral";
            this.chkVendaDescontoGeral.Size = new System.Drawing.Size(180, 19);
            this.chkVendaDescontoGeral.TabIndex = 9;
            this.chkVendaDescontoGeral.Text = "Permitir desconto na venda";
            this.chkVendaDescontoGeral.UseVisualStyleBackColor = true;
            // 
            // chkVendaRequerSenhaSupervisorReimpressoesVenda
            // 
            this.chkVendaRequerSenhaSupervisorReimpressoesVenda.AutoSize = true;
            this.chkVendaRequerSenhaSupervisorReimpressoesVenda.Location = new System.Drawing.Point(367, 78);
            this.chkVendaRequerSenhaSupervisorReimpressoesVenda.Name = "chkVendaRequerSenhaSupervisorReimpressoesVenda";
            this.chkVendaRequerSenhaSupervisorReimpressoesVenda.Size = new System.Drawing.Size(342, 19);
            this.chkVendaRequerSenhaSupervisorReimpressoesVenda.TabIndex = 26;
            this.chkVendaRequerSenhaSupervisorReimpressoesVenda.Text = "Requer senha de supervisor nas reimpressões de venda";
            this.chkVendaRequerSenhaSupervisorReimpressoesVenda.UseVisualStyleBackColor = true;
            // 
            // chkVendaRequerSenhaSupervisorAoInformarQtdeItemNaVenda
            // 
            this.chkVendaRequerSenhaSupervisorAoInformarQtdeItemNaVenda.AutoSize = true;
            this.chkVendaRequerSenhaSupervisorAoInformarQtdeItemNaVenda.Location = new System.Drawing.Point(367, 103);
            this.chkVendaRequerSenhaSupervisorAoInformarQtdeItemNaVenda.Name = "chkVendaRequerSenhaSupervisorAoInformarQtdeItemNaVenda";
            this.chkVendaRequerSenhaSupervisorAoInformarQtdeItemNaVenda.Size = new System.Drawing.Size(416, 19);
            this.chkVendaRequerSenhaSupervisorAoInformarQtdeItemNaVenda.TabIndex = 27;
            this.chkVendaRequerSenhaSupervisorAoInformarQtdeItemNaVenda.Text = "Requer senha de supervisor ao informar quantidade do item na venda";
            this.chkVendaRequerSenhaSupervisorAoInformarQtdeItemNaVenda.UseVisualStyleBackColor = true;
            // 
            // chkVendaMostrarTrocoUltimaVenda
            // 
            this.chkVendaMostrarTrocoUltimaVenda.AutoSize = true;
            this.chkVendaMostrarTrocoUltimaVenda.Location = new System.Drawing.Point(367, 3);
            this.chkVendaMostrarTrocoUltimaVenda.Name = "chkVendaMostrarTrocoUltimaVenda";
            this.chkVendaMostrarTrocoUltimaVenda.Size = new System.Drawing.Size(422, 19);
            this.chkVendaMostrarTrocoUltimaVenda.TabIndex = 23;
            this.chkVendaMostrarTrocoUltimaVenda.Text = "Mostrar Resumo (Valor Total, Total Pago e Troco) da última venda (F2)";
            this.chkVendaMostrarTrocoUltimaVenda.UseVisualStyleBackColor = true;
            // 
            // chkVendaRequerSenhaSupervisorCodigoOuEanNaoLocalizado
            // 
            this.chkVendaRequerSenhaSupervisorCodigoOuEanNaoLocalizado.AutoSize = true;
            this.chkVendaRequerSenhaSupervisorCodigoOuEanNaoLocalizado.Location = new System.Drawing.Point(367, 53);
            this.chkVendaRequerSenhaSupervisorCodigoOuEanNaoLocalizado.Name = "chkVendaRequerSenhaSupervisorCodigoOuEanNaoLocalizado";
            this.chkVendaRequerSenhaSupervisorCodigoOuEanNaoLocalizado.Size = new System.Drawing.Size(402, 19);
            this.chkVendaRequerSenhaSupervisorCodigoOuEanNaoLocalizado.TabIndex = 25;
            this.chkVendaRequerSenhaSupervisorCodigoOuEanNaoLocalizado.Text = "Requer senha de supervisor quando não localizar produto na venda";
            this.chkVendaRequerSenhaSupervisorCodigoOuEanNaoLocalizado.UseVisualStyleBackColor = true;
            // 
            // pnlVendaMostrarPainelImpressoes
            // 
            this.pnlVendaMostrarPainelImpressoes.AutoSize = true;
            this.pnlVendaMostrarPainelImpressoes.Controls.Add(this.chkVendaMostrarPainelImpressoes);
            this.pnlVendaMostrarPainelImpressoes.Controls.Add(this.chkVendaMostrarPainelImpressoesDocsFiscaisPrimeiro);
            this.pnlVendaMostrarPainelImpressoes.Location = new System.Drawing.Point(364, 25);
            this.pnlVendaMostrarPainelImpressoes.Margin = new System.Windows.Forms.Padding(0);
            this.pnlVendaMostrarPainelImpressoes.Name = "pnlVendaMostrarPainelImpressoes";
            this.pnlVendaMostrarPainelImpressoes.Size = new System.Drawing.Size(493, 25);
            this.pnlVendaMostrarPainelImpressoes.TabIndex = 24;
            // 
            // chkVendaMostrarPainelImpressoes
            // 
            this.chkVendaMostrarPainelImpressoes.AutoSize = true;
            this.chkVendaMostrarPainelImpressoes.Location = new System.Drawing.Point(3, 3);
            this.chkVendaMostrarPainelImpressoes.Name = "chkVendaMostrarPainelImpressoes";
            this.chkVendaMostrarPainelImpressoes.Size = new System.Drawing.Size(292, 19);
            this.chkVendaMostrarPainelImpressoes.TabIndex = 0;
            this.chkVendaMostrarPainelImpressoes.Text = "Mostrar painel de impressões no final da venda";
            this.chkVendaMostrarPainelImpressoes.UseVisualStyleBackColor = true;
            this.chkVendaMostrarPainelImpressoes.CheckedChanged += new System.EventHandler(this.ChkVendaMostrarPainelImpressoes_CheckedChanged);
            this.chkVendaMostrarPainelImpressoes.EnabledChanged += new System.EventHandler(this.ChkVendaMostrarPainelImpressoes_EnabledChanged);
            // 
            // chkVendaMostrarPainelImpressoesDocsFiscaisPrimeiro
            // 
            this.chkVendaMostrarPainelImpressoesDocsFiscaisPrimeiro.AutoSize = true;
            this.chkVendaMostrarPainelImpressoesDocsFiscaisPrimeiro.Location = new System.Drawing.Point(301, 3);
            this.chkVendaMostrarPainelImpressoesDocsFiscaisPrimeiro.Name = "chkVendaMostrarPainelImpressoesDocsFiscaisPrimeiro";
            this.chkVendaMostrarPainelImpressoesDocsFiscaisPrimeiro.Size = new System.Drawing.Size(189, 19);
            this.chkVendaMostrarPainelImpressoesDocsFiscaisPrimeiro.TabIndex = 1;
            this.chkVendaMostrarPainelImpressoesDocsFiscaisPrimeiro.Text = "Documentos fiscais primeiro";
            this.chkVendaMostrarPainelImpressoesDocsFiscaisPrimeiro.UseVisualStyleBackColor = true;
            // 
            // chkVendaConsultarProdutoPorMarcaF9
            // 
            this.chkVendaConsultarProdutoPorMarcaF9.AutoSize = true;
            this.chkVendaConsultarProdutoPorMarcaF9.Location = new System.Drawing.Point(3, 503);
            this.chkVendaConsultarProdutoPorMarcaF9.Name = "chkVendaConsultarProdutoPorMarcaF9";
            this.chkVendaConsultarProdutoPorMarcaF9.Size = new System.Drawing.Size(236, 19);
            this.chkVendaConsultarProdutoPorMarcaF9.TabIndex = 20;
            this.chkVendaConsultarProdutoPorMarcaF9.Text = "Incluir filtro \"Marca\" na Consultar (F9)";
            this.chkVendaConsultarProdutoPorMarcaF9.UseVisualStyleBackColor = true;
            // 
            // chkVendaConsultarProdutoPorLocalizacaoF9
            // 
            this.chkVendaConsultarProdutoPorLocalizacaoF9.AutoSize = true;
            this.chkVendaConsultarProdutoPorLocalizacaoF9.Location = new System.Drawing.Point(3, 478);
            this.chkVendaConsultarProdutoPorLocalizacaoF9.Name = "chkVendaConsultarProdutoPorLocalizacaoF9";
            this.chkVendaConsultarProdutoPorLocalizacaoF9.Size = new System.Drawing.Size(263, 19);
            this.chkVendaConsultarProdutoPorLocalizacaoF9.TabIndex = 19;
            this.chkVendaConsultarProdutoPorLocalizacaoF9.Text = "Incluir filtro \"Localização\" na Consulta (F9)";
            this.chkVendaConsultarProdutoPorLocalizacaoF9.UseVisualStyleBackColor = true;
            // 
            // chkVendaConsultarProdutoPorReferenciaF9
            // 
            this.chkVendaConsultarProdutoPorReferenciaF9.AutoSize = true;
            this.chkVendaConsultarProdutoPorReferenciaF9.Location = new System.Drawing.Point(3, 453);
            this.chkVendaConsultarProdutoPorReferenciaF9.Name = "chkVendaConsultarProdutoPorReferenciaF9";
            this.chkVendaConsultarProdutoPorReferenciaF9.Size = new System.Drawing.Size(258, 19);
            this.chkVendaConsultarProdutoPorReferenciaF9.TabIndex = 18;
            this.chkVendaConsultarProdutoPorReferenciaF9.Text = "Incluir filtro \"Referência\" na Consulta (F9)";
            this.chkVendaConsultarProdutoPorReferenciaF9.UseVisualStyleBackColor = true;
            // 
            // chkVendaMostrarPrecoCustoProdutoF9
            // 
            this.chkVendaMostrarPrecoCustoProdutoF9.AutoSize = true;
            this.chkVendaMostrarPrecoCustoProdutoF9.Location = new System.Drawing.Point(3, 428);
            this.chkVendaMostrarPrecoCustoProdutoF9.Name = "chkVendaMostrarPrecoCustoProdutoF9";
            this.chkVendaMostrarPrecoCustoProdutoF9.Size = new System.Drawing.Size(287, 19);
            this.chkVendaMostrarPrecoCustoProdutoF9.TabIndex = 17;
            this.chkVendaMostrarPrecoCustoProdutoF9.Text = "Mostrar campo \"Preço Custo\" na Consulta (F9)";
            this.chkVendaMostrarPrecoCustoProdutoF9.UseVisualStyleBackColor = true;
            // 
            // chkVendaMostrarCodigoProdutoF9
            // 
            this.chkVendaMostrarCodigoProdutoF9.AutoSize = true;
            this.chkVendaMostrarCodigoProdutoF9.Location = new System.Drawing.Point(3, 403);
            this.chkVendaMostrarCodigoProdutoF9.Name = "chkVendaMostrarCodigoProdutoF9";
            this.chkVendaMostrarCodigoProdutoF9.Size = new System.Drawing.Size(256, 19);
            this.chkVendaMostrarCodigoProdutoF9.TabIndex = 16;
            this.chkVendaMostrarCodigoProdutoF9.Text = "Mostrar campo \"Código\" na consulta (F9)";
            this.chkVendaMostrarCodigoProdutoF9.UseVisualStyleBackColor = true;
            // 
            // chkVendaProdutoQuantidadePendente
            // 
            this.chkVendaProdutoQuantidadePendente.AutoSize = true;
            this.chkVendaProdutoQuantidadePendente.Location = new System.Drawing.Point(3, 378);
            this.chkVendaProdutoQuantidadePendente.Name = "chkVendaProdutoQuantidadePendente";
            this.chkVendaProdutoQuantidadePendente.Size = new System.Drawing.Size(324, 19);
            this.chkVendaProdutoQuantidadePendente.TabIndex = 15;
            this.chkVendaProdutoQuantidadePendente.Text = "Calcular campo \"Estoque Pendente\" na Consulta (F9)";
            this.chkVendaProdutoQuantidadePendente.UseVisualStyleBackColor = true;
            this.chkVendaProdutoQuantidadePendente.CheckedChanged += new System.EventHandler(this.ChkVendaProdutoQuantidadePendente_CheckedChanged);
            // 
            // chkVendaComCartaoSimplificada
            // 
            this.chkVendaComCartaoSimplificada.AutoSize = true;
            this.chkVendaComCartaoSimplificada.Location = new System.Drawing.Point(3, 3);
            this.chkVendaComCartaoSimplificada.Name = "chkVendaComCartaoSimplificada";
            this.chkVendaComCartaoSimplificada.Size = new System.Drawing.Size(329, 19);
            this.chkVendaComCartaoSimplificada.TabIndex = 0;
            this.chkVendaComCartaoSimplificada.Text = "Pagamento simplificado com cartão de débito/crédito";
            this.chkVendaComCartaoSimplificada.UseVisualStyleBackColor = true;
            // 
            // chkVendaPermiteItemComEstoqueInsuficiente
            // 
            this.chkVendaPermiteItemComEstoqueInsuficiente.AutoSize = true;
            this.chkVendaPermiteItemComEstoqueInsuficiente.Location = new System.Drawing.Point(3, 28);
            this.chkVendaPermiteItemComEstoqueInsuficiente.Name = "chkVendaPermiteItemComEstoqueInsuficiente";
            this.chkVendaPermiteItemComEstoqueInsuficiente.Size = new System.Drawing.Size(316, 19);
            this.chkVendaPermiteItemComEstoqueInsuficiente.TabIndex = 1;
            this.chkVendaPermiteItemComEstoqueInsuficiente.Text = "Permitir venda de produto com estoque insuficiente";
            this.chkVendaPermiteItemComEstoqueInsuficiente.UseVisualStyleBackColor = true;
            // 
            // chkVendaPermitirCancelamentoSomenteUltimaVenda
            // 
            this.chkVendaPermitirCancelamentoSomenteUltimaVenda.AutoSize = true;
            this.chkVendaPermitirCancelamentoSomenteUltimaVenda.Location = new System.Drawing.Point(3, 53);
            this.chkVendaPermitirCancelamentoSomenteUltimaVenda.Name = "chkVendaPermitirCancelamentoSomenteUltimaVenda";
            this.chkVendaPermitirCancelamentoSomenteUltimaVenda.Size = new System.Drawing.Size(299, 19);
            this.chkVendaPermitirCancelamentoSomenteUltimaVenda.TabIndex = 2;
            this.chkVendaPermitirCancelamentoSomenteUltimaVenda.Text = "Permitir cancelamento somente da última venda";
            this.chkVendaPermitirCancelamentoSomenteUltimaVenda.UseVisualStyleBackColor = true;
            // 
            // chkVendaPermiteTrocoValeNoPagamentoDinheiro
            // 
            this.chkVendaPermiteTrocoValeNoPagamentoDinheiro.AutoSize = true;
            this.chkVendaPermiteTrocoValeNoPagamentoDinheiro.Location = new System.Drawing.Point(3, 78);
            this.chkVendaPermiteTrocoValeNoPagamentoDinheiro.Name = "chkVendaPermiteTrocoValeNoPagamentoDinheiro";
            this.chkVendaPermiteTrocoValeNoPagamentoDinheiro.Size = new System.Drawing.Size(302, 19);
            this.chkVendaPermiteTrocoValeNoPagamentoDinheiro.TabIndex = 3;
            this.chkVendaPermiteTrocoValeNoPagamentoDinheiro.Text = "Permitir troco em vale no pagamento em dinheiro";
            this.chkVendaPermiteTrocoValeNoPagamentoDinheiro.UseVisualStyleBackColor = true;
            // 
            // chkVendaPermitePagamentoComCreditoClienteConsumidor
            // 
            this.chkVendaPermitePagamentoComCreditoClienteConsumidor.AutoSize = true;
            this.chkVendaPermitePagamentoComCreditoClienteConsumidor.Location = new System.Drawing.Point(3, 128);
            this.chkVendaPermitePagamentoComCreditoClienteConsumidor.Name = "chkVendaPermitePagamentoComCreditoClienteConsumidor";
            this.chkVendaPermitePagamentoComCreditoClienteConsumidor.Size = new System.Drawing.Size(329, 19);
            this.chkVendaPermitePagamentoComCreditoClienteConsumidor.TabIndex = 5;
            this.chkVendaPermitePagamentoComCreditoClienteConsumidor.Text = "Permitir pagamento crédito para o consumidor padrão";
            this.chkVendaPermitePagamentoComCreditoClienteConsumidor.UseVisualStyleBackColor = true;
            // 
            // chkVendaPermitirCancelamentoPagamento
            // 
            this.chkVendaPermitirCancelamentoPagamento.AutoSize = true;
            this.chkVendaPermitirCancelamentoPagamento.Location = new System.Drawing.Point(3, 153);
            this.chkVendaPermitirCancelamentoPagamento.Name = "chkVendaPermitirCancelamentoPagamento";
            this.chkVendaPermitirCancelamentoPagamento.Size = new System.Drawing.Size(308, 19);
            this.chkVendaPermitirCancelamentoPagamento.TabIndex = 6;
            this.chkVendaPermitirCancelamentoPagamento.Text = "Permitir cancelamento de pagamento(s) da venda";
            this.chkVendaPermitirCancelamentoPagamento.UseVisualStyleBackColor = true;
            // 
            // chkVendaPermiteAlterarVendedor
            // 
            this.chkVendaPermiteAlterarVendedor.AutoSize = true;
            this.chkVendaPermiteAlterarVendedor.Location = new System.Drawing.Point(3, 178);
            this.chkVendaPermiteAlterarVendedor.Name = "chkVendaPermiteAlterarVendedor";
            this.chkVendaPermiteAlterarVendedor.Size = new System.Drawing.Size(252, 19);
            this.chkVendaPermiteAlterarVendedor.TabIndex = 7;
            this.chkVendaPermiteAlterarVendedor.Text = "Permitir alteração de vendedor da venda";
            this.chkVendaPermiteAlterarVendedor.UseVisualStyleBackColor = true;
            // 
            // chkVendaAcrescimoGeral
            // 
            this.chkVendaAcrescimoGeral.AutoSize = true;
            this.chkVendaAcrescimoGeral.Location = new System.Drawing.Point(3, 203);
            this.chkVendaAcrescimoGeral.Name = "chkVendaAcrescimoGeral";
            this.chkVendaAcrescimoGeral.Size = new System.Drawing.Size(187, 19);
            this.chkVendaAcrescimoGeral.TabIndex = 8;
            this.chkVendaAcrescimoGeral.Text = "Permitir acréscimo na venda";
            this.chkVendaAcrescimoGeral.UseVisualStyleBackColor = true;
            // 
            // chkVendaImprimirDemostrativoDescontos
            // 
            this.chkVendaImprimirDemostrativoDescontos.AutoSize = true;
            this.chkVendaImprimirDemostrativoDescontos.Location = new System.Drawing.Point(3, 278);
            this.chkVendaImprimirDemostrativoDescontos.Name = "chkVendaImprimirDemostrativoDescontos";
            this.chkVendaImprimirDemostrativoDescontos.Size = new System.Drawing.Size(246, 19);
            this.chkVendaImprimirDemostrativoDescontos.TabIndex = 11;
            this.chkVendaImprimirDemostrativoDescontos.Text = "Imprimir demonstrativo de desconto(s)";
            this.chkVendaImprimirDemostrativoDescontos.UseVisualStyleBackColor = true;
            // 
            // chkVendaDescontoPorProduto
            // 
            this.chkVendaDescontoPorProduto.AutoSize = true;
            this.chkVendaDescontoPorProduto.Location = new System.Drawing.Point(3, 253);
            this.chkVendaDescontoPorProduto.Name = "chkVendaDescontoPorProduto";
            this.chkVendaDescontoPorProduto.Size = new System.Drawing.Size(189, 19);
            this.chkVendaDescontoPorProduto.TabIndex = 10;
            this.chkVendaDescontoPorProduto.Text = "Permitir desconto no produto";
            this.chkVendaDescontoPorProduto.UseVisualStyleBackColor = true;
            // 
            // pnlVendaIdentificarVendedor
            // 
            this.pnlVendaIdentificarVendedor.AutoSize = true;
            this.pnlVendaIdentificarVendedor.Controls.Add(this.chkVendaIdentificarVendedor);
            this.pnlVendaIdentificarVendedor.Controls.Add(this.chkVendaIdentificarVendedorNaAberturaVenda);
            this.pnlVendaIdentificarVendedor.Location = new System.Drawing.Point(364, 125);
            this.pnlVendaIdentificarVendedor.Margin = new System.Windows.Forms.Padding(0);
            this.pnlVendaIdentificarVendedor.Name = "pnlVendaIdentificarVendedor";
            this.pnlVendaIdentificarVendedor.Size = new System.Drawing.Size(370, 25);
            this.pnlVendaIdentificarVendedor.TabIndex = 28;
            // 
            // chkVendaIdentificarVendedor
            // 
            this.chkVendaIdentificarVendedor.AutoSize = true;
            this.chkVendaIdentificarVendedor.Location = new System.Drawing.Point(3, 3);
            this.chkVendaIdentificarVendedor.Name = "chkVendaIdentificarVendedor";
            this.chkVendaIdentificarVendedor.Size = new System.Drawing.Size(230, 19);
            this.chkVendaIdentificarVendedor.TabIndex = 0;
            this.chkVendaIdentificarVendedor.Text = "Identificar vendedor no ato da venda";
            this.chkVendaIdentificarVendedor.UseVisualStyleBackColor = true;
            this.chkVendaIdentificarVendedor.CheckedChanged += new System.EventHandler(this.ChkVendaIdentificarVendedor_CheckedChanged);
            this.chkVendaIdentificarVendedor.EnabledChanged += new System.EventHandler(this.ChkVendaIdentificarVendedor_EnabledChanged);
            // 
            // chkVendaIdentificarVendedorNaAberturaVenda
            // 
            this.chkVendaIdentificarVendedorNaAberturaVenda.AutoSize = true;
            this.chkVendaIdentificarVendedorNaAberturaVenda.Location = new System.Drawing.Point(239, 3);
            this.chkVendaIdentificarVendedorNaAberturaVenda.Name = "chkVendaIdentificarVendedorNaAberturaVenda";
            this.chkVendaIdentificarVendedorNaAberturaVenda.Size = new System.Drawing.Size(128, 19);
            this.chkVendaIdentificarVendedorNaAberturaVenda.TabIndex = 1;
            this.chkVendaIdentificarVendedorNaAberturaVenda.Text = "Abertura da venda";
            this.chkVendaIdentificarVendedorNaAberturaVenda.UseVisualStyleBackColor = true;
            // 
            // chkVendaIdentificarComprador
            // 
            this.chkVendaIdentificarComprador.AutoSize = true;
            this.chkVendaIdentificarComprador.Location = new System.Drawing.Point(367, 153);
            this.chkVendaIdentificarComprador.Name = "chkVendaIdentificarComprador";
            this.chkVendaIdentificarComprador.Size = new System.Drawing.Size(239, 19);
            this.chkVendaIdentificarComprador.TabIndex = 29;
            this.chkVendaIdentificarComprador.Text = "Identificar comprador no ato da venda";
            this.chkVendaIdentificarComprador.UseVisualStyleBackColor = true;
            // 
            // pnlVendaIdentificarConsumidor
            // 
            this.pnlVendaIdentificarConsumidor.AutoSize = true;
            this.pnlVendaIdentificarConsumidor.Controls.Add(this.chkVendaIdentificarConsumidor);
            this.pnlVendaIdentificarConsumidor.Controls.Add(this.chkVendaCpfNaNota);
            this.pnlVendaIdentificarConsumidor.Location = new System.Drawing.Point(364, 175);
            this.pnlVendaIdentificarConsumidor.Margin = new System.Windows.Forms.Padding(0);
            this.pnlVendaIdentificarConsumidor.Name = "pnlVendaIdentificarConsumidor";
            this.pnlVendaIdentificarConsumidor.Size = new System.Drawing.Size(344, 25);
            this.pnlVendaIdentificarConsumidor.TabIndex = 30;
            // 
            // chkVendaIdentificarConsumidor
            // 
            this.chkVendaIdentificarConsumidor.AutoSize = true;
            this.chkVendaIdentificarConsumidor.Location = new System.Drawing.Point(3, 3);
            this.chkVendaIdentificarConsumidor.Name = "chkVendaIdentificarConsumidor";
            this.chkVendaIdentificarConsumidor.Size = new System.Drawing.Size(238, 19);
            this.chkVendaIdentificarConsumidor.TabIndex = 0;
            this.chkVendaIdentificarConsumidor.Text = "Identificar cosumidor no ato da venda";
            this.chkVendaIdentificarConsumidor.UseVisualStyleBackColor = true;
            this.chkVendaIdentificarConsumidor.CheckedChanged += new System.EventHandler(this.ChkVendaIdentificarConsumidor_CheckedChanged);
            this.chkVendaIdentificarConsumidor.EnabledChanged += new System.EventHandler(this.ChkVendaIdentificarConsumidor_EnabledChanged);
            // 
            // chkVendaCpfNaNota
            // 
            this.chkVendaCpfNaNota.AutoSize = true;
            this.chkVendaCpfNaNota.Location = new System.Drawing.Point(247, 3);
            this.chkVendaCpfNaNota.Name = "chkVendaCpfNaNota";
            this.chkVendaCpfNaNota.Size = new System.Drawing.Size(94, 19);
            this.chkVendaCpfNaNota.TabIndex = 1;
            this.chkVendaCpfNaNota.Text = "CPF na nota";
            this.chkVendaCpfNaNota.UseVisualStyleBackColor = true;
            // 
            // chkVendaHabilitaChamadaPorSenha
            // 
            this.chkVendaHabilitaChamadaPorSenha.AutoSize = true;
            this.chkVendaHabilitaChamadaPorSenha.Location = new System.Drawing.Point(367, 228);
            this.chkVendaHabilitaChamadaPorSenha.Name = "chkVendaHabilitaChamadaPorSenha";
            this.chkVendaHabilitaChamadaPorSenha.Size = new System.Drawing.Size(404, 19);
            this.chkVendaHabilitaChamadaPorSenha.TabIndex = 32;
            this.chkVendaHabilitaChamadaPorSenha.Text = "Chamada por senha para retirar item(s) da venda (pacote/refeição)";
            this.chkVendaHabilitaChamadaPorSenha.UseVisualStyleBackColor = true;
            // 
            // chkVendaImprimirDplVenda
            // 
            this.chkVendaImprimirDplVenda.AutoSize = true;
            this.chkVendaImprimirDplVenda.Location = new System.Drawing.Point(367, 253);
            this.chkVendaImprimirDplVenda.Name = "chkVendaImprimirDplVenda";
            this.chkVendaImprimirDplVenda.Size = new System.Drawing.Size(181, 19);
            this.chkVendaImprimirDplVenda.TabIndex = 33;
            this.chkVendaImprimirDplVenda.Text = "Imprimir DPL venda à prazo";
            this.chkVendaImprimirDplVenda.UseVisualStyleBackColor = true;
            this.chkVendaImprimirDplVenda.CheckedChanged += new System.EventHandler(this.ChkVendaImprimiDplVenda_CheckedChanged);
            this.chkVendaImprimirDplVenda.EnabledChanged += new System.EventHandler(this.ChkVendaImprimirDplVenda_EnabledChanged);
            // 
            // chkVendaImprimirItensDplVenda
            // 
            this.chkVendaImprimirItensDplVenda.AutoSize = true;
            this.chkVendaImprimirItensDplVenda.Location = new System.Drawing.Point(387, 278);
            this.chkVendaImprimirItensDplVenda.Margin = new System.Windows.Forms.Padding(23, 3, 3, 3);
            this.chkVendaImprimirItensDplVenda.Name = "chkVendaImprimirItensDplVenda";
            this.chkVendaImprimirItensDplVenda.Size = new System.Drawing.Size(296, 19);
            this.chkVendaImprimirItensDplVenda.TabIndex = 34;
            this.chkVendaImprimirItensDplVenda.Text = "Imprimir item(s) da venda na DPL venda à prazo";
            this.chkVendaImprimirItensDplVenda.UseVisualStyleBackColor = true;
            // 
            // pnlVendaImprimirTitulosAbertoDplVenda
            // 
            this.pnlVendaImprimirTitulosAbertoDplVenda.AutoSize = true;
            this.pnlVendaImprimirTitulosAbertoDplVenda.Controls.Add(this.chkVendaImprimirTitulosAbertoDplVenda);
            this.pnlVendaImprimirTitulosAbertoDplVenda.Controls.Add(this.chkVendaImprimirTitulosAbertoTotalDplVenda);
            this.pnlVendaImprimirTitulosAbertoDplVenda.Location = new System.Drawing.Point(384, 300);
            this.pnlVendaImprimirTitulosAbertoDplVenda.Margin = new System.Windows.Forms.Padding(20, 0, 0, 0);
            this.pnlVendaImprimirTitulosAbertoDplVenda.Name = "pnlVendaImprimirTitulosAbertoDplVenda";
            this.pnlVendaImprimirTitulosAbertoDplVenda.Size = new System.Drawing.Size(444, 25);
            this.pnlVendaImprimirTitulosAbertoDplVenda.TabIndex = 35;
            // 
            // chkVendaImprimirTitulosAbertoDplVenda
            // 
            this.chkVendaImprimirTitulosAbertoDplVenda.AutoSize = true;
            this.chkVendaImprimirTitulosAbertoDplVenda.Location = new System.Drawing.Point(3, 3);
            this.chkVendaImprimirTitulosAbertoDplVenda.Name = "chkVendaImprimirTitulosAbertoDplVenda";
            this.chkVendaImprimirTitulosAbertoDplVenda.Size = new System.Drawing.Size(305, 19);
            this.chkVendaImprimirTitulosAbertoDplVenda.TabIndex = 0;
            this.chkVendaImprimirTitulosAbertoDplVenda.Text = "Imprimir título(s) em aberto na DPL venda à prazo";
            this.chkVendaImprimirTitulosAbertoDplVenda.UseVisualStyleBackColor = true;
            this.chkVendaImprimirTitulosAbertoDplVenda.CheckedChanged += new System.EventHandler(this.ChkVendaImprimiTitulosAbertoDplVenda_CheckedChanged);
            this.chkVendaImprimirTitulosAbertoDplVenda.EnabledChanged += new System.EventHandler(this.ChkVendaImprimiTitulosAbertoDplVenda_EnabledChanged);
            // 
            // chkVendaImprimirTitulosAbertoTotalDplVenda
            // 
            this.chkVendaImprimirTitulosAbertoTotalDplVenda.AutoSize = true;
            this.chkVendaImprimirTitulosAbertoTotalDplVenda.Location = new System.Drawing.Point(314, 3);
            this.chkVendaImprimirTitulosAbertoTotalDplVenda.Name = "chkVendaImprimirTitulosAbertoTotalDplVenda";
            this.chkVendaImprimirTitulosAbertoTotalDplVenda.Size = new System.Drawing.Size(127, 19);
            this.chkVendaImprimirTitulosAbertoTotalDplVenda.TabIndex = 1;
            this.chkVendaImprimirTitulosAbertoTotalDplVenda.Text = "Apenas valor total";
            this.chkVendaImprimirTitulosAbertoTotalDplVenda.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.cmbVendaCampoPrioridadePesquisaProduto, 1, 5);
            this.tableLayoutPanel2.Controls.Add(this.label23, 0, 5);
            this.tableLayoutPanel2.Controls.Add(this.txtVendaQtdeViasControleEntrega, 1, 4);
            this.tableLayoutPanel2.Controls.Add(this.label24, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.txtVendaQtdeSegundosFecharResumo, 1, 2);
            this.tableLayoutPanel2.Controls.Add(this.label9, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.txtVendaPontoVenda, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.label8, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.txtVendaTabelaPreco, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.lblTabelaPrecoInfo, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.txtVendaQtdeSegundosFecharPainelImpressoes, 1, 3);
            this.tableLayoutPanel2.Controls.Add(this.label3, 0, 3);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(364, 400);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 6;
            this.pnlVenda.SetRowSpan(this.tableLayoutPanel2, 8);
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(422, 174);
            this.tableLayoutPanel2.TabIndex = 38;
            // 
            // cmbVendaCampoPrioridadePesquisaProduto
            // 
            this.cmbVendaCampoPrioridadePesquisaProduto.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbVendaCampoPrioridadePesquisaProduto.FormattingEnabled = true;
            this.cmbVendaCampoPrioridadePesquisaProduto.Location = new System.Drawing.Point(255, 148);
            this.cmbVendaCampoPrioridadePesquisaProduto.Name = "cmbVendaCampoPrioridadePesquisaProduto";
            this.cmbVendaCampoPrioridadePesquisaProduto.Size = new System.Drawing.Size(164, 23);
            this.cmbVendaCampoPrioridadePesquisaProduto.TabIndex = 11;
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Dock = System.Windows.Forms.DockStyle.Right;
            this.label23.Location = new System.Drawing.Point(32, 148);
            this.label23.Margin = new System.Windows.Forms.Padding(3);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(217, 23);
            this.label23.TabIndex = 5;
            this.label23.Text = "Campo preferencial de Consulta (F9):";
            this.label23.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtVendaQtdeViasControleEntrega
            // 
            this.txtVendaQtdeViasControleEntrega.BorderColor = System.Drawing.Color.Silver;
            this.txtVendaQtdeViasControleEntrega.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtVendaQtdeViasControleEntrega.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtVendaQtdeViasControleEntrega.BorderWidth = 1;
            this.txtVendaQtdeViasControleEntrega.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtVendaQtdeViasControleEntrega.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtVendaQtdeViasControleEntrega.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtVendaQtdeViasControleEntrega.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtVendaQtdeViasControleEntrega.Decimals = 2;
            this.txtVendaQtdeViasControleEntrega.IsEnterTab = true;
            this.txtVendaQtdeViasControleEntrega.IsRequired = false;
            this.txtVendaQtdeViasControleEntrega.IsSelctAllOnEnter = true;
            this.txtVendaQtdeViasControleEntrega.Location = new System.Drawing.Point(255, 119);
            this.txtVendaQtdeViasControleEntrega.Name = "txtVendaQtdeViasControleEntrega";
            this.txtVendaQtdeViasControleEntrega.Size = new System.Drawing.Size(164, 23);
            this.txtVendaQtdeViasControleEntrega.TabIndex = 10;
            this.txtVendaQtdeViasControleEntrega.TextMaxLength = 0;
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Dock = System.Windows.Forms.DockStyle.Right;
            this.label24.Location = new System.Drawing.Point(38, 119);
            this.label24.Margin = new System.Windows.Forms.Padding(3);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(211, 23);
            this.label24.TabIndex = 4;
            this.label24.Text = "Vias impressão Controle de Entrega:";
            this.label24.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtVendaQtdeSegundosFecharResumo
            // 
            this.txtVendaQtdeSegundosFecharResumo.BorderColor = System.Drawing.Color.Silver;
            this.txtVendaQtdeSegundosFecharResumo.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtVendaQtdeSegundosFecharResumo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtVendaQtdeSegundosFecharResumo.BorderWidth = 1;
            this.txtVendaQtdeSegundosFecharResumo.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtVendaQtdeSegundosFecharResumo.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtVendaQtdeSegundosFecharResumo.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtVendaQtdeSegundosFecharResumo.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtVendaQtdeSegundosFecharResumo.Decimals = 2;
            this.txtVendaQtdeSegundosFecharResumo.IsEnterTab = true;
            this.txtVendaQtdeSegundosFecharResumo.IsRequired = false;
            this.txtVendaQtdeSegundosFecharResumo.IsSelctAllOnEnter = true;
            this.txtVendaQtdeSegundosFecharResumo.Location = new System.Drawing.Point(255, 61);
            this.txtVendaQtdeSegundosFecharResumo.Name = "txtVendaQtdeSegundosFecharResumo";
            this.txtVendaQtdeSegundosFecharResumo.Size = new System.Drawing.Size(164, 23);
            this.txtVendaQtdeSegundosFecharResumo.TabIndex = 8;
            this.txtVendaQtdeSegundosFecharResumo.TextMaxLength = 0;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Dock = System.Windows.Forms.DockStyle.Right;
            this.label9.Location = new System.Drawing.Point(3, 61);
            this.label9.Margin = new System.Windows.Forms.Padding(3);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(246, 23);
            this.label9.TabIndex = 2;
            this.label9.Text = "Tempo p/ fechar Resumo da última venda:";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtVendaPontoVenda
            // 
            this.txtVendaPontoVenda.BorderColor = System.Drawing.Color.Silver;
            this.txtVendaPontoVenda.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtVendaPontoVenda.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtVendaPontoVenda.BorderWidth = 1;
            this.txtVendaPontoVenda.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtVendaPontoVenda.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtVendaPontoVenda.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtVendaPontoVenda.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtVendaPontoVenda.Decimals = 2;
            this.txtVendaPontoVenda.IsEnterTab = true;
            this.txtVendaPontoVenda.IsRequired = false;
            this.txtVendaPontoVenda.IsSelctAllOnEnter = true;
            this.txtVendaPontoVenda.Location = new System.Drawing.Point(255, 32);
            this.txtVendaPontoVenda.Name = "txtVendaPontoVenda";
            this.txtVendaPontoVenda.Size = new System.Drawing.Size(164, 23);
            this.txtVendaPontoVenda.TabIndex = 7;
            this.txtVendaPontoVenda.TextMaxLength = 0;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Dock = System.Windows.Forms.DockStyle.Right;
            this.label8.Location = new System.Drawing.Point(101, 32);
            this.label8.Margin = new System.Windows.Forms.Padding(3);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(148, 23);
            this.label8.TabIndex = 1;
            this.label8.Text = "Ponto de Vendas padrão:";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtVendaTabelaPreco
            // 
            this.txtVendaTabelaPreco.BorderColor = System.Drawing.Color.Silver;
            this.txtVendaTabelaPreco.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtVendaTabelaPreco.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtVendaTabelaPreco.BorderWidth = 1;
            this.txtVendaTabelaPreco.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtVendaTabelaPreco.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtVendaTabelaPreco.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtVendaTabelaPreco.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtVendaTabelaPreco.Decimals = 2;
            this.txtVendaTabelaPreco.IsEnterTab = true;
            this.txtVendaTabelaPreco.IsRequired = false;
            this.txtVendaTabelaPreco.IsSelctAllOnEnter = true;
            this.txtVendaTabelaPreco.Location = new System.Drawing.Point(255, 3);
            this.txtVendaTabelaPreco.Name = "txtVendaTabelaPreco";
            this.txtVendaTabelaPreco.Size = new System.Drawing.Size(164, 23);
            this.txtVendaTabelaPreco.TabIndex = 6;
            this.txtVendaTabelaPreco.TextMaxLength = 0;
            // 
            // lblTabelaPrecoInfo
            // 
            this.lblTabelaPrecoInfo.AutoSize = true;
            this.lblTabelaPrecoInfo.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblTabelaPrecoInfo.Location = new System.Drawing.Point(99, 3);
            this.lblTabelaPrecoInfo.Margin = new System.Windows.Forms.Padding(3);
            this.lblTabelaPrecoInfo.Name = "lblTabelaPrecoInfo";
            this.lblTabelaPrecoInfo.Size = new System.Drawing.Size(150, 23);
            this.lblTabelaPrecoInfo.TabIndex = 0;
            this.lblTabelaPrecoInfo.Text = "Tabela de Preços padrão:";
            this.lblTabelaPrecoInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtVendaQtdeSegundosFecharPainelImpressoes
            // 
            this.txtVendaQtdeSegundosFecharPainelImpressoes.BorderColor = System.Drawing.Color.Silver;
            this.txtVendaQtdeSegundosFecharPainelImpressoes.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtVendaQtdeSegundosFecharPainelImpressoes.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtVendaQtdeSegundosFecharPainelImpressoes.BorderWidth = 1;
            this.txtVendaQtdeSegundosFecharPainelImpressoes.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtVendaQtdeSegundosFecharPainelImpressoes.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtVendaQtdeSegundosFecharPainelImpressoes.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtVendaQtdeSegundosFecharPainelImpressoes.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtVendaQtdeSegundosFecharPainelImpressoes.Decimals = 2;
            this.txtVendaQtdeSegundosFecharPainelImpressoes.IsEnterTab = true;
            this.txtVendaQtdeSegundosFecharPainelImpressoes.IsRequired = false;
            this.txtVendaQtdeSegundosFecharPainelImpressoes.IsSelctAllOnEnter = true;
            this.txtVendaQtdeSegundosFecharPainelImpressoes.Location = new System.Drawing.Point(255, 90);
            this.txtVendaQtdeSegundosFecharPainelImpressoes.Name = "txtVendaQtdeSegundosFecharPainelImpressoes";
        }
    }
}
