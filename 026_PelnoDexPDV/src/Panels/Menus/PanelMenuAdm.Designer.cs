using System.Windows.Forms;
using Veltatec.Util.Lib.Windows.Controls;

namespace PelnoDex.PDV.Panels.Menus;

/// <summary>
/// Layout of the administration menu: one button per action, in the order of the DoKeyDown shortcuts.
/// </summary>
public partial class PanelMenuAdm
{
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.pnlLayout = new TableLayoutPanel();
        this.pnlBotoes = new FlowLayoutPanel();
        this.btnAdmTef = new PButton();
        this.btnDataSync = new PButton();
        this.btnCancelaVenda = new PButton();
        this.btnRegistradoraAbertura = new PButton();
        this.btnRegistradoraEncerramento = new PButton();
        this.btnRegistradoraMovimentacao = new PButton();
        this.btnSangria = new PButton();
        this.btnSuprimento = new PButton();
        this.btnItensCancelados = new PButton();
        this.btnReImpressoes = new PButton();
        this.btnEmitirNFe = new PButton();
        this.btnReenviaVenda = new PButton();
        this.btnMenuEpharma = new PButton();
        this.pnlMain.SuspendLayout();
        this.pnlLayout.SuspendLayout();
        this.pnlBotoes.SuspendLayout();
        this.SuspendLayout();
        // 
        // pnlMain
        // 
        this.pnlMain.Controls.Add(this.pnlLayout);
        // 
        // pnlLayout
        // 
        this.pnlLayout.ColumnCount = 3;
        this.pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
        this.pnlLayout.ColumnStyles.Add(new ColumnStyle());
        this.pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
        this.pnlLayout.RowCount = 3;
        this.pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
        this.pnlLayout.RowStyles.Add(new RowStyle());
        this.pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
        this.pnlLayout.Controls.Add(this.pnlBotoes, 1, 1);
        this.pnlLayout.Dock = DockStyle.Fill;
        this.pnlLayout.Margin = new Padding(0);
        this.pnlLayout.Name = "pnlLayout";
        // 
        // pnlBotoes
        // 
        this.pnlBotoes.AutoSize = true;
        this.pnlBotoes.FlowDirection = FlowDirection.TopDown;
        this.pnlBotoes.Name = "pnlBotoes";
        this.pnlBotoes.Controls.Add(this.btnAdmTef);
        this.pnlBotoes.Controls.Add(this.btnDataSync);
        this.pnlBotoes.Controls.Add(this.btnCancelaVenda);
        this.pnlBotoes.Controls.Add(this.btnRegistradoraAbertura);
        this.pnlBotoes.Controls.Add(this.btnRegistradoraEncerramento);
        this.pnlBotoes.Controls.Add(this.btnRegistradoraMovimentacao);
        this.pnlBotoes.Controls.Add(this.btnSangria);
        this.pnlBotoes.Controls.Add(this.btnSuprimento);
        this.pnlBotoes.Controls.Add(this.btnItensCancelados);
        this.pnlBotoes.Controls.Add(this.btnReImpressoes);
        this.pnlBotoes.Controls.Add(this.btnEmitirNFe);
        this.pnlBotoes.Controls.Add(this.btnReenviaVenda);
        this.pnlBotoes.Controls.Add(this.btnMenuEpharma);
        // 
        // btnAdmTef
        // 
        this.btnAdmTef.Name = "btnAdmTef";
        this.btnAdmTef.Size = new System.Drawing.Size(320, 44);
        this.btnAdmTef.TabIndex = 0;
        this.btnAdmTef.Text = "1 - TEF (Administrativo)";
        this.btnAdmTef.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnAdmTef.Click += new System.EventHandler(this.BtnAdmTef_Click);
        // 
        // btnDataSync
        // 
        this.btnDataSync.Name = "btnDataSync";
        this.btnDataSync.Size = new System.Drawing.Size(320, 44);
        this.btnDataSync.TabIndex = 1;
        this.btnDataSync.Text = "2 - Sincronizar Dados";
        this.btnDataSync.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnDataSync.Click += new System.EventHandler(this.BtnDataSync_Click);
        // 
        // btnCancelaVenda
        // 
        this.btnCancelaVenda.Name = "btnCancelaVenda";
        this.btnCancelaVenda.Size = new System.Drawing.Size(320, 44);
        this.btnCancelaVenda.TabIndex = 2;
        this.btnCancelaVenda.Text = "3 - Cancelar Venda";
        this.btnCancelaVenda.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnCancelaVenda.Click += new System.EventHandler(this.BtnCancelaVenda_Click);
        // 
        // btnRegistradoraAbertura
        // 
        this.btnRegistradoraAbertura.Name = "btnRegistradoraAbertura";
        this.btnRegistradoraAbertura.Size = new System.Drawing.Size(320, 44);
        this.btnRegistradoraAbertura.TabIndex = 3;
        this.btnRegistradoraAbertura.Text = "4 - Abertura de Caixa";
        this.btnRegistradoraAbertura.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnRegistradoraAbertura.Click += new System.EventHandler(this.BtnRegistradoraAbertura_Click);
        // 
        // btnRegistradoraEncerramento
        // 
        this.btnRegistradoraEncerramento.Name = "btnRegistradoraEncerramento";
        this.btnRegistradoraEncerramento.Size = new System.Drawing.Size(320, 44);
        this.btnRegistradoraEncerramento.TabIndex = 4;
        this.btnRegistradoraEncerramento.Text = "5 - Encerramento de Caixa";
        this.btnRegistradoraEncerramento.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnRegistradoraEncerramento.Click += new System.EventHandler(this.BtnRegistradoraEncerramento_Click);
        // 
        // btnRegistradoraMovimentacao
        // 
        this.btnRegistradoraMovimentacao.Name = "btnRegistradoraMovimentacao";
        this.btnRegistradoraMovimentacao.Size = new System.Drawing.Size(320, 44);
        this.btnRegistradoraMovimentacao.TabIndex = 5;
        this.btnRegistradoraMovimentacao.Text = "6 - Movimentação de Caixa";
        this.btnRegistradoraMovimentacao.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnRegistradoraMovimentacao.Click += new System.EventHandler(this.BtnRegistradoraMovimentacao_Click);
        // 
        // btnSangria
        // 
        this.btnSangria.Name = "btnSangria";
        this.btnSangria.Size = new System.Drawing.Size(320, 44);
        this.btnSangria.TabIndex = 6;
        this.btnSangria.Text = "7 - Sangria";
        this.btnSangria.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnSangria.Click += new System.EventHandler(this.BtnSangria_Click);
        // 
        // btnSuprimento
        // 
        this.btnSuprimento.Name = "btnSuprimento";
        this.btnSuprimento.Size = new System.Drawing.Size(320, 44);
        this.btnSuprimento.TabIndex = 7;
        this.btnSuprimento.Text = "8 - Suprimento";
        this.btnSuprimento.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnSuprimento.Click += new System.EventHandler(this.BtnSuprimento_Click);
        // 
        // btnItensCancelados
        // 
        this.btnItensCancelados.Name = "btnItensCancelados";
        this.btnItensCancelados.Size = new System.Drawing.Size(320, 44);
        this.btnItensCancelados.TabIndex = 8;
        this.btnItensCancelados.Text = "9 - Itens Cancelados";
        this.btnItensCancelados.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnItensCancelados.Click += new System.EventHandler(this.BtnItensCancelados_Click);
        // 
        // btnReImpressoes
        // 
        this.btnReImpressoes.Name = "btnReImpressoes";
        this.btnReImpressoes.Size = new System.Drawing.Size(320, 44);
        this.btnReImpressoes.TabIndex = 9;
        this.btnReImpressoes.Text = "Ctrl+1 - Reimpressões";
        this.btnReImpressoes.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnReImpressoes.Click += new System.EventHandler(this.BtnReImpressoes_Click);
        // 
        // btnEmitirNFe
        // 
        this.btnEmitirNFe.Name = "btnEmitirNFe";
        this.btnEmitirNFe.Size = new System.Drawing.Size(320, 44);
        this.btnEmitirNFe.TabIndex = 10;
        this.btnEmitirNFe.Text = "Ctrl+2 - Emitir NF-e";
        this.btnEmitirNFe.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnEmitirNFe.Click += new System.EventHandler(this.BtnEmitirNFe_Click);
        // 
        // btnReenviaVenda
        // 
        this.btnReenviaVenda.Name = "btnReenviaVenda";
        this.btnReenviaVenda.Size = new System.Drawing.Size(320, 44);
        this.btnReenviaVenda.TabIndex = 11;
        this.btnReenviaVenda.Text = "Ctrl+3 - Reenviar Venda";
        this.btnReenviaVenda.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnReenviaVenda.Click += new System.EventHandler(this.BtnReenviaVenda_Click);
        // 
        // btnMenuEpharma
        // 
        this.btnMenuEpharma.Name = "btnMenuEpharma";
        this.btnMenuEpharma.Size = new System.Drawing.Size(320, 44);
        this.btnMenuEpharma.TabIndex = 12;
        this.btnMenuEpharma.Text = "e-Pharma";
        this.btnMenuEpharma.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnMenuEpharma.Click += new System.EventHandler(this.BtnMenuEpharma_Click);
        // 
        // PanelMenuAdm
        // 
        this.Name = "PanelMenuAdm";
        this.pnlBotoes.ResumeLayout(false);
        this.pnlLayout.ResumeLayout(false);
        this.pnlLayout.PerformLayout();
        this.pnlMain.ResumeLayout(false);
        this.ResumeLayout(false);
    }
}
