/*
 * A modal price-check dialog that takes a typed or scanned product code, looks the product up and
 * shows its description, three prices, stock and picture. Enter in the code box drives a search,
 * an optional choice among duplicate matches, and then a background refresh of the product whose
 * result fills the panels. When a serial reader is passed in, each code it reads is sent through
 * the same Enter handling, and the reader subscription is removed when the form closes. The static
 * ConsultarPreco entry point builds the form, shows it modally over the main form and disposes it
 * afterwards.
 */
using ACBrFramework.LCB;
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Theme;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Properties;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Consultas.Produto
{
    public class FrmConsultaPreco : FrmDialog
    {
        /// <summary>
        /// Prefix for the messages shown in the description panel when the entered code is invalid
        /// or not found.
        /// </summary>
        private const string CODIGO_GTIN_EAN = "Código ou GTIN/EAN";
        
        /// <summary>
        /// Set only when the constructor receives a non-null reader, which is also the only case
        /// where the closing handler that unsubscribes from it is attached.
        /// </summary>
        private readonly ACBrLCB _acbrLcb = null;

        public FrmConsultaPreco()
        {
            InitializeComponent();
            InitComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the controls and styling exist before the
        /// reader is hooked; with a null reader the form works only with typed input.
        /// </summary>
        public FrmConsultaPreco(ACBrLCB acbrLcb)
            : this()
        {
            if (acbrLcb != null)
            {
                _acbrLcb = acbrLcb;
                // The closing handler undoes this subscription so the shared reader stops calling
                // into a closed form.
                acbrLcb.OnLeCodigo += AcbrLcb_OnLeCodigo;
                this.FormClosing += FrmProduto_FormClosing;
            }
        }

        /// <summary>
        /// Touches controls created by InitializeComponent, so it must run after it; only styling
        /// is set here, and values are filled later by the Mostrar and Limpar methods.
        /// </summary>
        private void InitComponent()
        {
            this.Title = "Consulta Preço";
            // Starting focus in the code box lets the first scan or keystroke land there directly.
            this.ActiveControl = txtCodigo;

            Color panelBackColor = Color.WhiteSmoke;
            Color panelForeColor = this.Tema.FontFeaturedColor;

            #region Descrição

            pnlDescricao.BackColor = panelBackColor;
            pnlDescricao.HeaderLabel.Font = new Font(pnlDescricao.HeaderLabel.Font, FontStyle.Bold);

            lblDescricao.ForeColor = panelForeColor;
            lblDescricao.SetContrastLargeFontSize(FontStyle.Bold);
            lblDescricao.Text = string.Empty;

            #endregion

            #region PrecoUnitario

            pnlPrecoUnitario.BackColor = panelBackColor;
            pnlPrecoUnitario.HeaderLabel.Font = new Font(pnlPrecoUnitario.HeaderLabel.Font, FontStyle.Bold);
            lblPrecoUnitario.ForeColor = panelForeColor;
            lblPrecoUnitario.SetContrastLargeFontSize(FontStyle.Bold);

            #endregion

            #region PrecoAtacado

            pnlPrecoAtacado.BackColor = panelBackColor;
            pnlPrecoAtacado.HeaderLabel.Font = new Font(pnlPrecoAtacado.HeaderLabel.Font, FontStyle.Bold);
            lblPrecoAtacado.ForeColor = panelForeColor;
            lblPrecoAtacado.SetContrastLargeFontSize(FontStyle.Bold);

            #endregion

            #region PrecoPromocional

            pnlPrecoPromocional.BackColor = panelBackColor;
            pnlPrecoPromocional.HeaderLabel.Font = new Font(pnlPrecoPromocional.HeaderLabel.Font, FontStyle.Bold);
            lblPrecoPromocional.ForeColor = panelForeColor;
            lblPrecoPromocional.SetContrastLargeFontSize(FontStyle.Bold);

            #endregion

            #region Estoque

            pnlEstoque.BackColor = panelBackColor;
            pnlEstoque.HeaderLabel.Font = new Font(pnlEstoque.HeaderLabel.Font, FontStyle.Bold);
            lblEstoque.ForeColor = panelForeColor;
            lblEstoque.SetContrastLargeFontSize(FontStyle.Bold);

            #endregion

            #region Informativo

            this.lblInfo.SetLargeFontSize();

            #endregion

            #region Código ou GTIN/EAN
            
            this.txtCodigo.SetTitleContrastFontSize();
            
            #endregion

            // Theme colors are only known after the theme is applied, hence the hook instead of
            // setting the box colors here.
            this.AposAplicarTema += FrmConsultaPreco_AposAplicarTema;
        }

        /// <summary>
        /// Gives the code box the layout background for both its enabled and focused colors, so it
        /// does not stand out when the theme changes.
        /// </summary>
        private void FrmConsultaPreco_AposAplicarTema(VeltatecColorTheme tema)
        {
            this.txtCodigo.ColorEnabled = pnlLayout.BackColor;
            this.txtCodigo.ColorFocused = pnlLayout.BackColor;
        }

        /// <summary>
        /// Raised for each code the reader reads: the box is focused first so the read text lands
        /// in it, and TxtCodigo_KeyDown is handed to the helper so a scan follows the same path as
        /// pressing Enter. Errors are shown to the user rather than propagated to the reader.
        /// </summary>
        private void AcbrLcb_OnLeCodigo(object sender, EventArgs e)
        {
            try
            {
                if (!txtCodigo.Focused)
                {
                    txtCodigo.Focus();
                }

                ACBrLCB acbrlcb = (ACBrLCB)sender;
                LeitorSerialHelper.GetLeituraWithKeyDownEvent(acbrlcb, this.txtCodigo, TxtCodigo_KeyDown, AppConfig.LeitorSerial.ValidarEan);
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        /// <summary>
        /// When the configuration flag is off the stock is always shown as zero. Color: zero uses
        /// the theme featured color, positive is blue, negative is red; for example -3 shows in
        /// red, while 5 with the flag off shows as zero in the theme color.
        /// </summary>
        private void MostrarEstoque(decimal estoque)
        {
            estoque = !AppConfig.Venda.IsMostrarProdutoEstoqueAtualF9 ? decimal.Zero : estoque;

            Color fontColor;

            if (estoque == decimal.Zero)
            {
                fontColor = this.Tema.FontFeaturedColor;
            }
            else
            {
                fontColor = estoque > decimal.Zero
                          ? Color.Blue
                          : Color.Red;
            }

            lblEstoque.Text = FormaterUtils.FormatDoubleOrLong(estoque);
            lblEstoque.ForeColor = fontColor;
        }

        private void MostrarTexto(string pText, Color pColor)
        {
            this.lblDescricao.Text = pText;
            this.lblDescricao.ForeColor = pColor;
        }

        private void LimparDescricao()
        {
            this.MostrarTexto(string.Empty, this.Tema.FontFeaturedColor);
        }

        private void LimparImagem()
        {
            this.MostrarImagem(null);
        }

        /// <summary>
        /// A null product shows the placeholder picture at once; otherwise the picture loads in a
        /// background task, and a faulted or canceled load leaves the current picture in place and
        /// errors are logged, not shown.
        /// </summary>
        private void MostrarImagem(ProdutoVW produto)
        {
            if (produto == null)
            {
                this.imgProduto.Image = Properties.Resources.ImgSemFoto;
                return;
            }

            TaskUtils.RunContinueWith(() =>
            {
                return ProdutoHelper.GetProdutoImagem(produto.Id, true);
            }, (tcs) =>
            {
                try
                {
                    if (tcs.IsFaulted || tcs.IsCanceled)
                    {
                        return;
                    }

                    this.imgProduto.Image = tcs.Result;
                }
                catch (Exception tcsEx)
                {
                    LogHelper.GravarLogTask(tcsEx, SistemaLogTipoEnum.Produto);
                }
            });
        }

        /// <summary>
        /// Handles only Enter, and does nothing while the box is read-only, which is the state kept
        /// during a refresh so a second Enter cannot start an overlapping one. The key is marked
        /// handled and suppressed so Enter does not reach other handlers.
        /// </summary>
        protected void TxtCodigo_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode != Keys.Enter) return;
                PTextBox textBox = (PTextBox)sender;
                if (textBox.ReadOnly) return;

                e.Handled = e.SuppressKeyPress = true;
                var text = textBox.Text;
                // Keeps only digits, so "ab12-3" becomes "123", and "abc" becomes empty and falls
                // into the invalid-code branch below.
                var codigoOuEan = StringUtils.OnlyNumericChars(text);

                // The box is emptied before searching so the next entry starts clean; the original
                // text is kept in text for the error message.
                textBox.Text = string.Empty;

                // Blank or whitespace-only input just resets every panel without searching.
                if (string.IsNullOrEmpty(text.Trim()))
                {
                    this.LimparPrecos();
                    this.LimparImagem();
                    this.LimparDescricao();
                    return;
                }
                else if (codigoOuEan.Length == 0)
                {
                    this.LimparPrecos();
                    this.LimparImagem();
                    this.MostrarTexto($"{CODIGO_GTIN_EAN} ({text}) inválido", Color.DarkRed);
                    return;
                }

                // Searches by code, EAN or reference, using the default price table and the
                // search-priority field from the configuration.
                var produtos = ProdutoBusiness.GetProdutosByCodigoOrEanOrReferencia(
                        codigoOuEan,
                        AppConfig.Venda.TabelaPrecoPadraoId,
                        AppConfig.Venda.CampoPrioridadePesquisaProduto);

                ProdutoVW produtoVW;

                // Several matches make the user pick one; cancelling the choice resets every
                // panel.
                if (produtos.Count > 1)
                {
                    // Seleção de GTIN/EAN Duplicado
                    if (!FrmProdutoSelcionaItemList.SelecionarProduto(this, codigoOuEan, produtos, out produtoVW))
                    {
                        this.LimparPrecos();
                        this.LimparImagem();
                        this.LimparDescricao();
                        return;
                    }
                }
                else
                {
                    // No match leaves produtoVW null, which is handled next.
                    produtoVW = produtos.FirstOrDefault();
                }

                // Not found: prices and picture are cleared, the message names the digits
                // searched, and a sound is played.
                if (produtoVW == null)
                {
                    this.LimparPrecos();
                    this.LimparImagem();
                    this.MostrarTexto($"{CODIGO_GTIN_EAN} ({codigoOuEan}) não localizado", Color.DarkRed);
                    SistemaUtils.ProdutoNaoLocalizaPlay(this);
                    return;
                }

                // Locks the box until the task callback unlocks it.
                textBox.ReadOnly = true;

                // Refreshes the product by id in the background; the callback below runs when the
                // task ends.
                this.RunTaskContinueWith($"Atualizando produto ({produtoVW.Id})",
                    () =>
                    {
                        return ProdutoHelper.ReceiveAndGetProduto(produtoVW.Id);
                    },
                    (tcs) =>
                    {
                        try
                        {
                            textBox.ReadOnly = false;
                            this.txtCodigo.Focus();

                            // Cancelled refresh: the prices from the local search are shown with
                            // stock zero and no picture update.
                            if (tcs.IsCanceled)
                            {
                                this.MostrarPrecos(produtoVW);
                                this.MostrarEstoque(decimal.Zero);
                                return;
                            }

                            // Failed refresh or null result: same display as a cancel, plus an
                            // error asking the user to receive data.
                            if (tcs.IsFaulted || tcs.Result == null)
                            {
                                this.MostrarPrecos(produtoVW);
                                this.MostrarEstoque(decimal.Zero);
                                this.ShowError($"Falha ao atualizar produto.{NewLine(1)}Favor receber dados.");
                                return;
                            }

                            // Success: description, prices, partial stock and picture all come
                            // from the refreshed product.
                            this.MostrarPrecos(tcs.Result);
                            this.MostrarEstoque(tcs.Result.EstoqueParcial);
                            this.MostrarImagem(tcs.Result);
                        }
                        catch (Exception tcsEx)
                        {
                            this.AnalisarExcecao(tcsEx);
                        }
                    });
            }
            catch (Exception ex)
            {
                this.AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Removes the reader subscription made in the constructor; attached only when a reader was
        /// given.
        /// </summary>
        private void FrmProduto_FormClosing(object sender, FormClosingEventArgs e)
        {
            _acbrLcb.OnLeCodigo -= AcbrLcb_OnLeCodigo;
        }

        /// <summary>
        /// Update paints the form before the sync calls run; in price-check mode it then allows
        /// data receipt and starts the main form's service check and sync.
        /// </summary>
        private void FrmConsultaPreco_Shown(object sender, EventArgs e)
        {
            try
            {
                this.Update();
                this.LimparDescricao();
                if (Global.IsModoConsultaPreco)
                {
                    // Libera o recebimento dos dados
                    ReceiveData.PodeReceber = true;
                    Global.FrmMain.ChecarServico();
                    Global.FrmMain.DataSync();
                }
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        #region /****** Windows Form Designer generated code ******/

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.pnlDescricao = new Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel();
            this.lblDescricao = new System.Windows.Forms.Label();
            this.txtCodigo = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblInfo = new System.Windows.Forms.Label();
            this.pnlPrecos = new System.Windows.Forms.TableLayoutPanel();
            this.pnlEstoque = new Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel();
            this.lblEstoque = new System.Windows.Forms.Label();
            this.pnlPrecoAtacado = new Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel();
            this.lblPrecoAtacado = new System.Windows.Forms.Label();
            this.pnlPrecoPromocional = new Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel();
            this.lblPrecoPromocional = new System.Windows.Forms.Label();
            this.pnlPrecoUnitario = new Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel();
            this.lblPrecoUnitario = new System.Windows.Forms.Label();
            this.imgProduto = new System.Windows.Forms.PictureBox();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlDescricao.ContentPanel.SuspendLayout();
            this.pnlPrecos.SuspendLayout();
            this.pnlEstoque.ContentPanel.SuspendLayout();
            this.pnlPrecoAtacado.ContentPanel.SuspendLayout();
            this.pnlPrecoPromocional.ContentPanel.SuspendLayout();
            this.pnlPrecoUnitario.ContentPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgProduto)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(968, 536);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(968, 32);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 480);
            this.bottomBar.Size = new System.Drawing.Size(968, 56);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(968, 448);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.Controls.Add(this.pnlDescricao, 0, 0);
            this.pnlLayout.Controls.Add(this.txtCodigo, 0, 5);
            this.pnlLayout.Controls.Add(this.lblInfo, 0, 4);
            this.pnlLayout.Controls.Add(this.pnlPrecos, 0, 1);
            this.pnlLayout.Controls.Add(this.imgProduto, 0, 2);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 7;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(948, 428);
            this.pnlLayout.TabIndex = 0;
            // 
            // pnlDescricao
            // 
            this.pnlDescricao.ApplyTheme = true;
            this.pnlDescricao.BackColor = System.Drawing.Color.White;
            this.pnlDescricao.BorderColor = System.Drawing.Color.Silver;
            this.pnlDescricao.BorderSize = 2;
            // 
            // pnlDescricao.ContentPanel
            // 
            this.pnlDescricao.ContentPanel.Controls.Add(this.lblDescricao);
            this.pnlDescricao.ContentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDescricao.ContentPanel.Location = new System.Drawing.Point(6, 21);
            this.pnlDescricao.ContentPanel.Margin = new System.Windows.Forms.Padding(5);
            this.pnlDescricao.ContentPanel.Name = "ucpanelContent";
            this.pnlDescricao.ContentPanel.Padding = new System.Windows.Forms.Padding(1);
            this.pnlDescricao.ContentPanel.Size = new System.Drawing.Size(934, 57);
            this.pnlDescricao.ContentPanel.TabIndex = 0;
            this.pnlDescricao.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlDescricao.Location = new System.Drawing.Point(1, 1);
            this.pnlDescricao.Margin = new System.Windows.Forms.Padding(1, 1, 1, 10);
            this.pnlDescricao.Name = "pnlDescricao";
            this.pnlDescricao.ShowBorder = true;
            this.pnlDescricao.Size = new System.Drawing.Size(946, 84);
            this.pnlDescricao.TabIndex = 17;
            this.pnlDescricao.TabStop = false;
            this.pnlDescricao.Title = "Descrição";
            this.pnlDescricao.TitleAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDescricao
            // 
            this.lblDescricao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDescricao.Location = new System.Drawing.Point(1, 1);
            this.lblDescricao.Margin = new System.Windows.Forms.Padding(1);
            this.lblDescricao.Name = "lblDescricao";
            this.lblDescricao.Size = new System.Drawing.Size(932, 55);
            this.lblDescricao.TabIndex = 0;
            this.lblDescricao.Text = "Consulta Preço";
            this.lblDescricao.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtCodigo
            // 
            this.txtCodigo.BackColor = System.Drawing.Color.White;
            this.txtCodigo.BorderColor = System.Drawing.Color.Silver;
            this.txtCodigo.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtCodigo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtCodigo.BorderWidth = 0;
            this.txtCodigo.ColorEnabled = System.Drawing.Color.White;
            this.txtCodigo.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtCodigo.ColorFocused = System.Drawing.Color.White;
            this.txtCodigo.DataType = DataType.StringNumber;
            this.txtCodigo.Decimals = 2;
            this.txtCodigo.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtCodigo.ForeColor = System.Drawing.Color.Black;
            this.txtCodigo.IsEnterTab = false;
            this.txtCodigo.IsRequired = false;
            this.txtCodigo.IsSelctAllOnEnter = true;
            this.txtCodigo.Location = new System.Drawing.Point(3, 407);
            this.txtCodigo.Name = "txtCodigo";
            this.txtCodigo.Size = new System.Drawing.Size(942, 18);
            this.txtCodigo.TabIndex = 3;
            this.txtCodigo.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtCodigo.TextMaxLength = 0;
            this.txtCodigo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtCodigo_KeyDown);
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblInfo.Location = new System.Drawing.Point(1, 388);
            this.lblInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(946, 15);
            this.lblInfo.TabIndex = 2;
            this.lblInfo.Text = "<< Entre com o Código ou GTIN/EAN do Produto >>";
            this.lblInfo.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // pnlPrecos
            // 
            this.pnlPrecos.AutoSize = true;
            this.pnlPrecos.ColumnCount = 4;
            this.pnlPrecos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlPrecos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlPrecos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlPrecos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlPrecos.Controls.Add(this.pnlEstoque, 3, 0);
            this.pnlPrecos.Controls.Add(this.pnlPrecoAtacado, 1, 0);
            this.pnlPrecos.Controls.Add(this.pnlPrecoPromocional, 2, 0);
            this.pnlPrecos.Controls.Add(this.pnlPrecoUnitario, 0, 0);
            this.pnlPrecos.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlPrecos.Location = new System.Drawing.Point(0, 95);
            this.pnlPrecos.Margin = new System.Windows.Forms.Padding(0);
            this.pnlPrecos.Name = "pnlPrecos";
            this.pnlPrecos.RowCount = 1;
            this.pnlPrecos.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlPrecos.Size = new System.Drawing.Size(948, 86);
            this.pnlPrecos.TabIndex = 1;
            // 
            // pnlEstoque
            // 
            this.pnlEstoque.ApplyTheme = true;
            this.pnlEstoque.BackColor = System.Drawing.Color.White;
            this.pnlEstoque.BorderColor = System.Drawing.Color.Silver;
            this.pnlEstoque.BorderSize = 2;
            // 
            // pnlEstoque.ContentPanel
            // 
            this.pnlEstoque.ContentPanel.Controls.Add(this.lblEstoque);
            this.pnlEstoque.ContentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlEstoque.ContentPanel.Location = new System.Drawing.Point(6, 21);
            this.pnlEstoque.ContentPanel.Margin = new System.Windows.Forms.Padding(5);
            this.pnlEstoque.ContentPanel.Name = "ucpanelContent";
            this.pnlEstoque.ContentPanel.Padding = new System.Windows.Forms.Padding(1);
            this.pnlEstoque.ContentPanel.Size = new System.Drawing.Size(256, 57);
            this.pnlEstoque.ContentPanel.TabIndex = 1;
            this.pnlEstoque.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlEstoque.Location = new System.Drawing.Point(679, 1);
            this.pnlEstoque.Margin = new System.Windows.Forms.Padding(1);
            this.pnlEstoque.Name = "pnlEstoque";
            this.pnlEstoque.ShowBorder = true;
            this.pnlEstoque.Size = new System.Drawing.Size(268, 84);
            this.pnlEstoque.TabIndex = 19;
            this.pnlEstoque.TabStop = false;
            this.pnlEstoque.Title = "Estoque";
            this.pnlEstoque.TitleAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblEstoque
            // 
            this.lblEstoque.BackColor = System.Drawing.Color.Transparent;
            this.lblEstoque.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblEstoque.ForeColor = System.Drawing.Color.Black;
            this.lblEstoque.Location = new System.Drawing.Point(1, 1);
            this.lblEstoque.Margin = new System.Windows.Forms.Padding(1);
            this.lblEstoque.Name = "lblEstoque";
            this.lblEstoque.Size = new System.Drawing.Size(254, 55);
            this.lblEstoque.TabIndex = 1;
            this.lblEstoque.Text = "0";
            this.lblEstoque.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlPrecoAtacado
            // 
            this.pnlPrecoAtacado.ApplyTheme = true;
            this.pnlPrecoAtacado.BackColor = System.Drawing.Color.White;
            this.pnlPrecoAtacado.BorderColor = System.Drawing.Color.Silver;
            this.pnlPrecoAtacado.BorderSize = 2;
            // 
            // pnlPrecoAtacado.ContentPanel
            // 
            this.pnlPrecoAtacado.ContentPanel.Controls.Add(this.lblPrecoAtacado);
            this.pnlPrecoAtacado.ContentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlPrecoAtacado.ContentPanel.Location = new System.Drawing.Point(6, 21);
            this.pnlPrecoAtacado.ContentPanel.Margin = new System.Windows.Forms.Padding(5);
            this.pnlPrecoAtacado.ContentPanel.Name = "ucpanelContent";
            this.pnlPrecoAtacado.ContentPanel.Padding = new System.Windows.Forms.Padding(1);
            this.pnlPrecoAtacado.ContentPanel.Size = new System.Drawing.Size(208, 57);
            this.pnlPrecoAtacado.ContentPanel.TabIndex = 1;
            this.pnlPrecoAtacado.Location = new System.Drawing.Point(227, 1);
            this.pnlPrecoAtacado.Margin = new System.Windows.Forms.Padding(1, 1, 5, 1);
            this.pnlPrecoAtacado.Name = "pnlPrecoAtacado";
            this.pnlPrecoAtacado.ShowBorder = true;
            this.pnlPrecoAtacado.Size = new System.Drawing.Size(220, 84);
            this.pnlPrecoAtacado.TabIndex = 17;
            this.pnlPrecoAtacado.TabStop = false;
            this.pnlPrecoAtacado.Title = "Pr. Atacado";
            this.pnlPrecoAtacado.TitleAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblPrecoAtacado
            // 
            this.lblPrecoAtacado.BackColor = System.Drawing.Color.Transparent;
            this.lblPrecoAtacado.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPrecoAtacado.ForeColor = System.Drawing.Color.Black;
            this.lblPrecoAtacado.Location = new System.Drawing.Point(1, 1);
            this.lblPrecoAtacado.Margin = new System.Windows.Forms.Padding(1);
            this.lblPrecoAtacado.Name = "lblPrecoAtacado";
            this.lblPrecoAtacado.Size = new System.Drawing.Size(206, 55);
            this.lblPrecoAtacado.TabIndex = 1;
            this.lblPrecoAtacado.Text = "0,00";
            this.lblPrecoAtacado.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlPrecoPromocional
            // 
            this.pnlPrecoPromocional.ApplyTheme = true;
            this.pnlPrecoPromocional.BackColor = System.Drawing.Color.White;
            this.pnlPrecoPromocional.BorderColor = System.Drawing.Color.Silver;
            this.pnlPrecoPromocional.BorderSize = 2;
            // 
            // pnlPrecoPromocional.ContentPanel
            // 
            this.pnlPrecoPromocional.ContentPanel.Controls.Add(this.lblPrecoPromocional);
            this.pnlPrecoPromocional.ContentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlPrecoPromocional.ContentPanel.Location = new System.Drawing.Point(6, 21);
            this.pnlPrecoPromocional.ContentPanel.Margin = new System.Windows.Forms.Padding(5);
            this.pnlPrecoPromocional.ContentPanel.Name = "ucpanelContent";
            this.pnlPrecoPromocional.ContentPanel.Padding = new System.Windows.Forms.Padding(1);
            this.pnlPrecoPromocional.ContentPanel.Size = new System.Drawing.Size(208, 57);
            this.pnlPrecoPromocional.ContentPanel.TabIndex = 1;
            this.pnlPrecoPromocional.Location = new System.Drawing.Point(453, 1);
            this.pnlPrecoPromocional.Margin = new System.Windows.Forms.Padding(1, 1, 5, 1);
            this.pnlPrecoPromocional.Name = "pnlPrecoPromocional";
            this.pnlPrecoPromocional.ShowBorder = true;
            this.pnlPrecoPromocional.Size = new System.Drawing.Size(220, 84);
            this.pnlPrecoPromocional.TabIndex = 18;
            this.pnlPrecoPromocional.TabStop = false;
            this.pnlPrecoPromocional.Title = "Pr. Promocional";
            this.pnlPrecoPromocional.TitleAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblPrecoPromocional
            // 
            this.lblPrecoPromocional.BackColor = System.Drawing.Color.Transparent;
            this.lblPrecoPromocional.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPrecoPromocional.ForeColor = System.Drawing.Color.Black;
            this.lblPrecoPromocional.Location = new System.Drawing.Point(1, 1);
            this.lblPrecoPromocional.Margin = new System.Windows.Forms.Padding(1);
            this.lblPrecoPromocional.Name = "lblPrecoPromocional";
            this.lblPrecoPromocional.Size = new System.Drawing.Size(206, 55);
            this.lblPrecoPromocional.TabIndex = 1;
            this.lblPrecoPromocional.Text = "0,00";
            this.lblPrecoPromocional.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlPrecoUnitario
            // 
            this.pnlPrecoUnitario.ApplyTheme = true;
            this.pnlPrecoUnitario.BackColor = System.Drawing.Color.White;
            this.pnlPrecoUnitario.BorderColor = System.Drawing.Color.Silver;
            this.pnlPrecoUnitario.BorderSize = 2;
            // 
            // pnlPrecoUnitario.ContentPanel
            // 
            this.pnlPrecoUnitario.ContentPanel.Controls.Add(this.lblPrecoUnitario);
            this.pnlPrecoUnitario.ContentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlPrecoUnitario.ContentPanel.Location = new System.Drawing.Point(6, 21);
            this.pnlPrecoUnitario.ContentPanel.Margin = new System.Windows.Forms.Padding(5);
            this.pnlPrecoUnitario.ContentPanel.Name = "ucpanelContent";
            this.pnlPrecoUnitario.ContentPanel.Padding = new System.Windows.Forms.Padding(1);
            this.pnlPrecoUnitario.ContentPanel.Size = new System.Drawing.Size(208, 57);
            this.pnlPrecoUnitario.ContentPanel.TabIndex = 1;
            this.pnlPrecoUnitario.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlPrecoUnitario.Location = new System.Drawing.Point(1, 1);
            this.pnlPrecoUnitario.Margin = new System.Windows.Forms.Padding(1, 1, 5, 1);
            this.pnlPrecoUnitario.Name = "pnlPrecoUnitario";
            this.pnlPrecoUnitario.ShowBorder = true;
            this.pnlPrecoUnitario.Size = new System.Drawing.Size(220, 84);
            this.pnlPrecoUnitario.TabIndex = 16;
            this.pnlPrecoUnitario.TabStop = false;
            this.pnlPrecoUnitario.Title = "Pr. Venda";
            this.pnlPrecoUnitario.TitleAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblPrecoUnitario
            // 
            this.lblPrecoUnitario.BackColor = System.Drawing.Color.Transparent;
            this.lblPrecoUnitario.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPrecoUnitario.ForeColor = System.Drawing.Color.Black;
            this.lblPrecoUnitario.Location = new System.Drawing.Point(1, 1);
            this.lblPrecoUnitario.Margin = new System.Windows.Forms.Padding(1);
            this.lblPrecoUnitario.Name = "lblPrecoUnitario";
            this.lblPrecoUnitario.Size = new System.Drawing.Size(206, 55);
            this.lblPrecoUnitario.TabIndex = 1;
            this.lblPrecoUnitario.Text = "0,00";
            this.lblPrecoUnitario.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // imgProduto
            // 
            this.imgProduto.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imgProduto.Location = new System.Drawing.Point(0, 191);
            this.imgProduto.Margin = new System.Windows.Forms.Padding(0, 10, 0, 10);
            this.imgProduto.Name = "imgProduto";
            this.imgProduto.Size = new System.Drawing.Size(948, 186);
            this.imgProduto.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.imgProduto.TabIndex = 18;
            this.imgProduto.TabStop = false;
            // 
            // FrmConsultaPreco
            // 
            this.ClientSize = new System.Drawing.Size(970, 538);
            this.Name = "FrmConsultaPreco";
            this.Shown += new System.EventHandler(this.FrmConsultaPreco_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlDescricao.ContentPanel.ResumeLayout(false);
            this.pnlPrecos.ResumeLayout(false);
            this.pnlEstoque.ContentPanel.ResumeLayout(false);
            this.pnlPrecoAtacado.ContentPanel.ResumeLayout(false);
            this.pnlPrecoPromocional.ContentPanel.ResumeLayout(false);
            this.pnlPrecoUnitario.ContentPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgProduto)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #endregion

        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private PTextBox txtCodigo;
        private System.Windows.Forms.Label lblDescricao;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Label lblPrecoUnitario;
        private System.Windows.Forms.Label lblPrecoAtacado;
        private System.Windows.Forms.Label lblPrecoPromocional;
        private System.Windows.Forms.Label lblEstoque;
        private System.Windows.Forms.TableLayoutPanel pnlPrecos;
        private Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel pnlPrecoUnitario;
        private Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel pnlPrecoPromocional;
        private Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel pnlPrecoAtacado;
        private Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel pnlEstoque;
        private Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel pnlDescricao;
        private PictureBox imgProduto;

        /// <summary>
        /// Writes each price to its label through the shared decimal formatter.
        /// </summary>
        private void MostrarPrecos(decimal precoUnitario, decimal precoAtacado, decimal precoPromocional)
        {
            this.lblPrecoUnitario.Text = FormaterUtils.FormatDecimal(precoUnitario);
            this.lblPrecoAtacado.Text = FormaterUtils.FormatDecimal(precoAtacado);
            this.lblPrecoPromocional.Text = FormaterUtils.FormatDecimal(precoPromocional);
        }

        /// <summary>
        /// Zeroes the three prices and the stock; description and picture are left to their own
        /// reset methods.
        /// </summary>
        private void LimparPrecos()
        {
            this.MostrarPrecos(0, 0, 0);
            this.MostrarEstoque(decimal.Zero);
        }

        /// <summary>
        /// Sets the description in the theme color, then the prices: PrecoNaoPromocional goes to
        /// the sale label, PrecoAtacado to wholesale and PrecoTabela to the promotional label.
        /// </summary>
        private void MostrarPrecos(ProdutoVW pProduto)
        {
            this.MostrarTexto(pProduto.Descricao, Tema.FontFeaturedColor);
            this.MostrarPrecos(pProduto.PrecoNaoPromocional, pProduto.PrecoAtacado, pProduto.PrecoTabela);
        }

        /// <summary>
        /// The global reader is passed only when the serial reader is enabled in the configuration.
        /// The using block disposes the form once ShowDialog returns, and the main form is the
        /// owner; the form opens maximized unless false is passed.
        /// </summary>
        public static void ConsultarPreco(bool isMaximizado = true)
        {
            ACBrLCB acbrLcb = null;

            if (AppConfig.LeitorSerial.IsHabilita)
            {
                acbrLcb = Global.AcbrLcb;
            }

            using (FrmConsultaPreco frmConsultaPreco = new FrmConsultaPreco(acbrLcb))
            {
                if (isMaximizado)
                {
                    frmConsultaPreco.WindowState = FormWindowState.Maximized;
                }

                frmConsultaPreco.ShowDialog(Global.FrmMain);
            }
        }
    }
}
