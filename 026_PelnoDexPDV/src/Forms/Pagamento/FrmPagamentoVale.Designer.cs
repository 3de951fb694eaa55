using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Domain.Contracts;
using Veltatec.Integrator.Lib;
using Veltatec.Util.Lib.Windows;
using Veltatec.Util.Lib.Windows.Controls;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Exceptions;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Forms.Venda;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro.Vale;
using PelnoDex.PDV.Properties;
using PelnoDex.PDV.Utils;

namespace PelnoDex.PDV.Forms.Pagamento
{
    public class FrmPagamentoVale : FrmPagamento
    {
        private PButton btnGerarVale;

        decimal saldoAtual;

        public FrmPagamentoVale()
        {
            InitializeComponent();
            InitComponent();
        }

        public FrmPagamentoVale(FinanceiroFormaPagamentoVO formaPagamento) : this()
        {
            this.FormaPagamento = formaPagamento;
        }

        private void InitComponent()
        {
            this.Title = "Pagamento com Vale";
            this.IsPermitePagamentoMaiorQueValoreRestante = true;

            this.SetImgPagamento(Properties.Resources.ImgPagVale);
            txtValor.ReadOnly = true;
            this.btnGerarVale = new PButton
            {
                Text = "Gerar Vale",
                Image = Veltatec.Win.UI.Properties.Resources.ImgBtnMais
            };
            this.btnGerarVale.Click += new System.EventHandler(this.BtnGerarVale_Click);
            this.bottomBar.AddButton(btnGerarVale);
            this.AddNewActionKey(this.btnGerarVale, Keys.F11, true);
            this.ConfigureTxtPagamento(txtValor, lblValorPagamento);

            OnConfirmaClick = this.BtnConfirmar_Click;

            ActiveControl = txtControle;
        }

        private void BtnGerarVale_Click(object sender, System.EventArgs e)
        {
            try
            {
                decimal valorVale;

                if (!FrmPagamentoValeInformaValor.InformarValorVale(this, out valorVale))
                {
                    this.txtControle.Focus();
                    this.txtControle.SelectAll();
                    return;
                }

                var checagemResult = RunTask("Checando vale no Sistema Gestor",
                    () => VendaHelper.ChecarValeValidadeNoSistemaGestor(Venda), 0.5);

                if (checagemResult != null)
                {
                    if (checagemResult.ValorRestante != valorVale)
                    {
                        ShowWarning(nameof(BtnGerarVale_Click),
                            $"Existe um Vale '{checagemResult}' com valor de '{FormaterUtils.FormatDecimal(checagemResult.ValorRestante)}' para essa venda no Sistema Gestor.");
                        this.txtControle.Focus();
                        this.txtControle.SelectAll();
                        return;
                    }

                    AtribuirControles($"{checagemResult}", checagemResult.ValorRestante);
                }
                else
                {
                    txtControle.Enabled = true;
                    txtControle.Text = string.Empty;
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("Geração de Vale Manual{0}", FrmDialogConfirm.NewLine(2));
                    sb.AppendFormat("Valor do Vale: {0}{1}", valorVale.FormatCurrency(), FrmDialogConfirm.NewLine(1));
                    sb.AppendFormat("Valor em Aberto: {0}", this.ValorRestante.FormatCurrency());
                    decimal troco = valorVale - this.ValorRestante;
                    if (troco > 0)
                    {
                        sb.AppendLine();
                        sb.AppendFormat("Valor do Troco: {0}", troco.FormatCurrency());
                    }

                    if (!FrmAutenticaPessoa.AutenticarSupervisor(this, Title, sb.ToString(), MessageExtraIcon.Warning, true))
                        return;

                    ValeInclusaoResponse gerarValeResult = RunTask("Gerando vale no Sistema Gestor",
                        () => VendaHelper.GerarValeNoSistemaGestor(this.Venda, valorVale, ValorRestante), 0.5);
                    AtribuirControles(gerarValeResult.ControleId, gerarValeResult.Saldo);
                }
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
            finally
            {
                this.txtControle.Focus();
            }
        }

        private void TxtControle_Leave(object sender, System.EventArgs e)
        {
            try
            {
                this.saldoAtual = default;

                if (txtControle.Text.Length == 0)
                    return;

                if (!IsContrleValido())
                    return;

                //Checa se controle existe no sistema gestor
                var checagemResult = ChecarValeNoSistemaGestor(txtControle.Text);
                if (!CheckValeResult(checagemResult))
                    return;

                AtribuirControles($"{checagemResult}", VendaBusiness.GetValeSaldoAtual(this.Venda, txtControle.Text, checagemResult.ValorRestante));
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
                this.btnGerarVale.Enabled = true;
                this.txtControle.Focus();
                this.txtControle.SelectAll();
            }
        }

        private void AtribuirControles(string controleId, decimal saldo, bool setFocus = true)
        {
            this.saldoAtual = saldo;

            btnGerarVale.Enabled = false;
            txtControle.Enabled = false;
            txtControle.Text = controleId;
            txtValor.SetValue(saldo);

            if (setFocus)
            {
                this.txtValor.Focus();
                this.txtValor.SelectAll();
            }
        }

        private ValeChecagemValidadeResponse ChecarValeNoSistemaGestor(string controleId)
        {
            var checagemResult = RunTask("Checando vale no Sistema Gestor",
                () => VendaHelper.ChecarValeValidadeNoSistemaGestor(controleId), 0.5);

            if (checagemResult == null)
                throw new InvalidOperationException($"Controle '{controleId}' inválido.");

            decimal saldoDisponivel = VendaBusiness.GetValeSaldoAtual(this.Venda, controleId, checagemResult.ValorRestante);
            if (saldoDisponivel <= 0)
                throw new InvalidOperationException($"Vale '{controleId}' com saldo ({saldoDisponivel.FormatCurrency()}) insuficiente.");
            return checagemResult;
        }

        private bool IsContrleValido()
        {
            if (txtControle.Text.Length == 0 || !StringUtils.HasOnlyNumericChars(txtControle.Text))
            {
                ShowWarning(nameof(IsContrleValido), $"Controle '{txtControle.Text}' inválido.");
                this.txtControle.Focus();
                this.txtControle.SelectAll();
                return false;
            }
            return true;
        }

        private bool CheckValeResult(ValeChecagemValidadeResponse checagemResult)
        {
            if (txtControle.Text != $"{checagemResult}")
            {
                ShowWarning(nameof(CheckValeResult), $"Controle '{txtControle.Text}' com inconsistência no Sistema Gestor.");
                this.txtControle.Focus();
                this.txtControle.SelectAll();
                return false;
            }
            return true;
        }

        private void BtnConfirmar_Click(ConfirmaEventArgs e)
        {
            if (PdvControlUtils.IsEmpty(txtControle, lblControle))
                return;

            if (!IsContrleValido())
                return;

            string controleId = txtControle.Text;

            // Checa valor do vale
            if (saldoAtual == 0)
            {
                //Checa se controle existe no sistema gestor
                var checagemResult = ChecarValeNoSistemaGestor(controleId);
                if (!CheckValeResult(checagemResult))
                    return;

                AtribuirControles($"{checagemResult}", VendaBusiness.GetValeSaldoAtual(this.Venda, controleId, checagemResult.ValorRestante), false);
            }

            decimal txtValorAux = txtValor.ToDecimal();

            FinanceiroMeioPagamentoVO meioPagamentoTroco = null;

            FinanceiroFormaPagamentoVO formaPagamentoSelecionada = FormaPagamento ?? FinanceiroFormaPagamentoBusiness.GetFormaPagamentoValePadrao();

            if (!ValidarVendaItemComTabelaPrecoFormaPagamento(formaPagamentoSelecionada))
            {
                this.txtValor.Focus();
                return;
            }

            if (saldoAtual < txtValorAux)
            {
                ShowWarning(MethodBase.GetCurrentMethod(), $"Vale '{controleId}' com saldo ({saldoAtual.FormatCurrency()}) insuficiente.");
                if (saldoAtual > 0)
                {
                    this.txtValor.SetValue(saldoAtual);
                    this.txtValor.Focus();
                    this.txtValor.SelectAll();
                }
                else
                {
                    this.txtControle.Focus();
                    this.txtControle.SelectAll();
                }
            }
            else
            {
                if (txtValorAux > this.ValorRestante)
                {
                    meioPagamentoTroco = formaPagamentoSelecionada.MeioPagamento;
                }

                EfetuaPagamentoArgs.ValorPagamento = txtValorAux;
                EfetuaPagamentoArgs.MeioPagamentoEnum = MenuPagamentoItemEnum.Vale;
                EfetuaPagamentoArgs.FormaPagamento = formaPagamentoSelecionada;
                EfetuaPagamentoArgs.QuantidadeParcelas = 1;
                EfetuaPagamentoArgs.MeioPagamentoTroco = meioPagamentoTroco;

                // Parametro EfetuaPagamentoArgs.IdOrigemControle
                // Identificador ou número de cupom do vale que será efetuado pagamento.
                EfetuaPagamentoArgs.IdOrigemControle = controleId;

                e.IsConfirmado = true;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            e.Cancel = !this.BtnConfirmar.Enabled;
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblValorPagamento = new System.Windows.Forms.Label();
            this.txtValor = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblControle = new System.Windows.Forms.Label();
            this.txtControle = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.pnlPagamentoContent.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            //
            // pnlPagamentoContent
            //
            this.pnlPagamentoContent.Controls.Add(this.pnlLayout);
            this.pnlPagamentoContent.Size = new System.Drawing.Size(534, 134);
            //
            // pnlMain
            //
            this.pnlMain.Size = new System.Drawing.Size(554, 333);
            //
            // titleBar
            //
            this.titleBar.Size = new System.Drawing.Size(554, 32);
            //
            // pnlContent
            //
            this.pnlContent.Size = new System.Drawing.Size(554, 245);
            //
            // bottomBar
            //
            this.bottomBar.Location = new System.Drawing.Point(0, 277);
            this.bottomBar.Size = new System.Drawing.Size(554, 56);
            //
            // pnlLayout
            //
            this.pnlLayout.ColumnCount = 4;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.Controls.Add(this.lblValorPagamento, 1, 2);
            this.pnlLayout.Controls.Add(this.txtValor, 2, 2);
            this.pnlLayout.Controls.Add(this.lblControle, 1, 1);
            this.pnlLayout.Controls.Add(this.txtControle, 2, 1);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(0, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 5;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(534, 124);
            this.pnlLayout.TabIndex = 2;
            //
            // lblValorPagamento
            //
            this.lblValorPagamento.AutoSize = true;
            this.lblValorPagamento.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorPagamento.Location = new System.Drawing.Point(87, 62);
            this.lblValorPagamento.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorPagamento.Name = "lblValorPagamento";
            this.lblValorPagamento.Size = new System.Drawing.Size(159, 39);
            this.lblValorPagamento.TabIndex = 2;
            this.lblValorPagamento.Text = "Vlr. Pagamento:";
            this.lblValorPagamento.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // txtValor
            //
            this.txtValor.BorderColor = System.Drawing.Color.Silver;
            this.txtValor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValor.BorderWidth = 1;
            this.txtValor.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValor.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValor.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValor.DataType = Veltatec.Base.Enums.DataType.Currency;
            this.txtValor.Decimals = 2;
            this.txtValor.IsEnterTab = true;
            this.txtValor.IsRequired = false;
            this.txtValor.IsSelctAllOnEnter = true;
            this.txtValor.Location = new System.Drawing.Point(252, 64);
            this.txtValor.Name = "txtValor";
            this.txtValor.Size = new System.Drawing.Size(195, 35);
            this.txtValor.TabIndex = 5;
            this.txtValor.Text = "0,00";
            this.txtValor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValor.TextMaxLength = 0;
            //
            // lblControle
            //
            this.lblControle.AutoSize = true;
            this.lblControle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblControle.Location = new System.Drawing.Point(87, 21);
            this.lblControle.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblControle.Name = "lblControle";
            this.lblControle.Size = new System.Drawing.Size(159, 39);
            this.lblControle.TabIndex = 0;
            this.lblControle.Text = "Controle:";
            this.lblControle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // txtControle
            //
            this.txtControle.BorderColor = System.Drawing.Color.Silver;
            this.txtControle.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtControle.BorderWidth = 1;
            this.txtControle.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtControle.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtControle.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtControle.DataType = Veltatec.Base.Enums.DataType.Number;
            this.txtControle.Decimals = 2;
            this.txtControle.IsEnterTab = true;
            this.txtControle.IsRequired = false;
            this.txtControle.IsSelctAllOnEnter = true;
            this.txtControle.Location = new System.Drawing.Point(252, 23);
            this.txtControle.Name = "txtControle";
            this.txtControle.Size = new System.Drawing.Size(195, 35);
            this.txtControle.TabIndex = 3;
            this.txtControle.TextMaxLength = 0;
            this.txtControle.Leave += new System.EventHandler(this.TxtControle_Leave);
            //
            // FrmPagamentoVale
            //
            this.ClientSize = new System.Drawing.Size(556, 335);
            this.Name = "FrmPagamentoVale";
            this.pnlPagamentoContent.ResumeLayout(false);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel pnlLayout;
        private Label lblValorPagamento;
        private PTextBox txtValor;
        private Label lblControle;
        private PTextBox txtControle;
    }
}
