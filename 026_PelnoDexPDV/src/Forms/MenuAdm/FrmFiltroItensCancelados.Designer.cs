namespace PelnoDex.PDV.Forms.MenuAdm
{
  using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
  using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
  using PelnoDex.PDV.Forms.Consultas.Financeiro;
  using PelnoDex.PDV.Gui.Forms;

  partial class FrmFiltroItensCancelados
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.TableLayoutPanel pnlLayout;
    private System.Windows.Forms.Label lblOperador;
    private System.Windows.Forms.TableLayoutPanel pnlOperador;
    private Veltatec.Util.Lib.Windows.Controls.PTextBox txtOperadorDescricao;
    private Veltatec.Win.UI.Gui.Controls.SearchBox txtOperador;
    private Veltatec.Util.Lib.Windows.Controls.PTextBox txtDataFinal;
    private Veltatec.Util.Lib.Windows.Controls.PTextBox txtDataInicial;
    private System.Windows.Forms.Label lblDataFinal;
    private System.Windows.Forms.Label lblDataInicial;
    private System.Windows.Forms.Label lbRegistradora;
    private System.Windows.Forms.Label lbRegistradoraAbertura;
    private System.Windows.Forms.TableLayoutPanel pnlRegistradora;
    private Veltatec.Util.Lib.Windows.Controls.PTextBox txtRegistradoraDescricao;
    private Veltatec.Win.UI.Gui.Controls.SearchBox txtRegistradora;
    private System.Windows.Forms.TableLayoutPanel pnlRegistradoraAbertura;
    private Veltatec.Util.Lib.Windows.Controls.PTextBox txtRegistradoraAberturaDescricao;
    private Veltatec.Win.UI.Gui.Controls.SearchBox txtRegistradoraAbertura;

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

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmFiltroItensCancelados));
      this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
      this.pnlOperador = new System.Windows.Forms.TableLayoutPanel();
      this.txtOperadorDescricao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
      this.txtOperador = new Veltatec.Win.UI.Gui.Controls.SearchBox();
      this.lblDataFinal = new System.Windows.Forms.Label();
      this.lblOperador = new System.Windows.Forms.Label();
      this.lblDataInicial = new System.Windows.Forms.Label();
      this.lbRegistradora = new System.Windows.Forms.Label();
      this.lbRegistradoraAbertura = new System.Windows.Forms.Label();
      this.pnlRegistradora = new System.Windows.Forms.TableLayoutPanel();
      this.txtRegistradoraDescricao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
      this.txtRegistradora = new Veltatec.Win.UI.Gui.Controls.SearchBox();
      this.pnlRegistradoraAbertura = new System.Windows.Forms.TableLayoutPanel();
      this.txtRegistradoraAberturaDescricao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
      this.txtRegistradoraAbertura = new Veltatec.Win.UI.Gui.Controls.SearchBox();
      this.txtDataFinal = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
      this.txtDataInicial = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
      this.pnlMain.SuspendLayout();
      this.pnlContent.SuspendLayout();
      this.pnlLayout.SuspendLayout();
      this.pnlOperador.SuspendLayout();
      this.pnlRegistradora.SuspendLayout();
      this.pnlRegistradoraAbertura.SuspendLayout();
      this.SuspendLayout();
      // 
      // pnlMain
      // 
      this.pnlMain.Size = new System.Drawing.Size(631, 265);
      // 
      // titleBar
      // 
      this.titleBar.Size = new System.Drawing.Size(631, 32);
      // 
      // pnlContent
      // 
      this.pnlContent.Controls.Add(this.pnlLayout);
      this.pnlContent.Size = new System.Drawing.Size(631, 177);
      // 
      // bottomBar
      // 
      this.bottomBar.Location = new System.Drawing.Point(0, 209);
      this.bottomBar.Size = new System.Drawing.Size(631, 56);
      // 
      // pnlLayout
      // 
      this.pnlLayout.ColumnCount = 2;
      this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.pnlLayout.Controls.Add(this.pnlOperador, 1, 1);
      this.pnlLayout.Controls.Add(this.lblDataFinal, 0, 4);
      this.pnlLayout.Controls.Add(this.lblOperador, 0, 1);
      this.pnlLayout.Controls.Add(this.lblDataInicial, 0, 3);
      this.pnlLayout.Controls.Add(this.lbRegistradora, 0, 2);
      this.pnlLayout.Controls.Add(this.lbRegistradoraAbertura, 0, 0);
      this.pnlLayout.Controls.Add(this.pnlRegistradora, 1, 2);
      this.pnlLayout.Controls.Add(this.pnlRegistradoraAbertura, 1, 0);
      this.pnlLayout.Controls.Add(this.txtDataFinal, 1, 4);
      this.pnlLayout.Controls.Add(this.txtDataInicial, 1, 3);
      this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnlLayout.Location = new System.Drawing.Point(10, 10);
      this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
      this.pnlLayout.Name = "pnlLayout";
      this.pnlLayout.RowCount = 6;
      this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.pnlLayout.Size = new System.Drawing.Size(611, 157);
      this.pnlLayout.TabIndex = 4;
      // 
      // pnlOperador
      // 
      this.pnlOperador.AutoSize = true;
      this.pnlOperador.ColumnCount = 2;
      this.pnlOperador.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.pnlOperador.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.pnlOperador.Controls.Add(this.txtOperadorDescricao, 1, 0);
      this.pnlOperador.Controls.Add(this.txtOperador, 0, 0);
      this.pnlOperador.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnlOperador.Location = new System.Drawing.Point(91, 31);
      this.pnlOperador.Margin = new System.Windows.Forms.Padding(0);
      this.pnlOperador.Name = "pnlOperador";
      this.pnlOperador.RowCount = 1;
      this.pnlOperador.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.pnlOperador.Size = new System.Drawing.Size(520, 31);
      this.pnlOperador.TabIndex = 6;
      // 
      // txtOperadorDescricao
      // 
      this.txtOperadorDescricao.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
      this.txtOperadorDescricao.BorderColor = System.Drawing.Color.Silver;
      this.txtOperadorDescricao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.txtOperadorDescricao.BorderWidth = 1;
      this.txtOperadorDescricao.ColorEnabled = System.Drawing.SystemColors.Window;
      this.txtOperadorDescricao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
      this.txtOperadorDescricao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
      this.txtOperadorDescricao.DataType = Veltatec.Base.Enums.DataType.Texto;
      this.txtOperadorDescricao.Decimals = 2;
      this.txtOperadorDescricao.Enabled = false;
      this.txtOperadorDescricao.IsEnterTab = true;
      this.txtOperadorDescricao.IsRequired = false;
      this.txtOperadorDescricao.IsSelctAllOnEnter = true;
      this.txtOperadorDescricao.Location = new System.Drawing.Point(139, 3);
      this.txtOperadorDescricao.Name = "txtOperadorDescricao";
      this.txtOperadorDescricao.Size = new System.Drawing.Size(378, 25);
      this.txtOperadorDescricao.TabIndex = 1;
      this.txtOperadorDescricao.TextMaxLength = 0;
      // 
      // txtOperador
      // 
      this.txtOperador.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
      this.txtOperador.BorderColor = System.Drawing.Color.Silver;
      this.txtOperador.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.txtOperador.BorderWidth = 1;
      this.txtOperador.ColorEnabled = System.Drawing.SystemColors.Window;
      this.txtOperador.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
      this.txtOperador.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
      this.txtOperador.DataType = Veltatec.Base.Enums.DataType.Inteiro;
      this.txtOperador.Decimals = 2;
      this.txtOperador.DefaultTextControl = null;
      this.txtOperador.EntityType = null;
      this.txtOperador.Expressions = null;
      this.txtOperador.FormSearchType = null;
      this.txtOperador.IsEnterTab = false;
      this.txtOperador.IsRequired = false;
      this.txtOperador.IsSelctAllOnEnter = true;
      this.txtOperador.Location = new System.Drawing.Point(3, 3);
      this.txtOperador.Name = "txtOperador";
      this.txtOperador.ShowTriggerButton = true;
      this.txtOperador.Size = new System.Drawing.Size(130, 25);
      this.txtOperador.TabIndex = 0;
      this.txtOperador.TextMaxLength = 0;
      this.txtOperador.TriggerImage = ((System.Drawing.Image)(resources.GetObject("txtOperador.TriggerImage")));
      // 
      // lblDataFinal
      // 
      this.lblDataFinal.AutoSize = true;
      this.lblDataFinal.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblDataFinal.Location = new System.Drawing.Point(3, 125);
      this.lblDataFinal.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
      this.lblDataFinal.Name = "lblDataFinal";
      this.lblDataFinal.Size = new System.Drawing.Size(85, 29);
      this.lblDataFinal.TabIndex = 4;
      this.lblDataFinal.Text = "Data Final:";
      this.lblDataFinal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // lblOperador
      // 
      this.lblOperador.AutoSize = true;
      this.lblOperador.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblOperador.Location = new System.Drawing.Point(3, 32);
      this.lblOperador.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
      this.lblOperador.Name = "lblOperador";
      this.lblOperador.Size = new System.Drawing.Size(85, 29);
      this.lblOperador.TabIndex = 1;
      this.lblOperador.Text = "Operador:";
      this.lblOperador.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // lblDataInicial
      // 
      this.lblDataInicial.AutoSize = true;
      this.lblDataInicial.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblDataInicial.Location = new System.Drawing.Point(3, 94);
      this.lblDataInicial.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
      this.lblDataInicial.Name = "lblDataInicial";
      this.lblDataInicial.Size = new System.Drawing.Size(85, 29);
      this.lblDataInicial.TabIndex = 3;
      this.lblDataInicial.Text = "Data Inicial:";
      this.lblDataInicial.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // lbRegistradora
      // 
      this.lbRegistradora.AutoSize = true;
      this.lbRegistradora.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lbRegistradora.Location = new System.Drawing.Point(3, 63);
      this.lbRegistradora.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
      this.lbRegistradora.Name = "lbRegistradora";
      this.lbRegistradora.Size = new System.Drawing.Size(85, 29);
      this.lbRegistradora.TabIndex = 2;
      this.lbRegistradora.Text = "Registradora:";
      this.lbRegistradora.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // lbRegistradoraAbertura
      // 
      this.lbRegistradoraAbertura.AutoSize = true;
      this.lbRegistradoraAbertura.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lbRegistradoraAbertura.Location = new System.Drawing.Point(3, 1);
      this.lbRegistradoraAbertura.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
      this.lbRegistradoraAbertura.Name = "lbRegistradoraAbertura";
      this.lbRegistradoraAbertura.Size = new System.Drawing.Size(85, 29);
      this.lbRegistradoraAbertura.TabIndex = 0;
      this.lbRegistradoraAbertura.Text = "Abertura:";
      this.lbRegistradoraAbertura.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // pnlRegistradora
      // 
      this.pnlRegistradora.AutoSize = true;
      this.pnlRegistradora.ColumnCount = 2;
      this.pnlRegistradora.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.pnlRegistradora.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.pnlRegistradora.Controls.Add(this.txtRegistradoraDescricao, 1, 0);
      this.pnlRegistradora.Controls.Add(this.txtRegistradora, 0, 0);
      this.pnlRegistradora.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnlRegistradora.Location = new System.Drawing.Point(91, 62);
      this.pnlRegistradora.Margin = new System.Windows.Forms.Padding(0);
      this.pnlRegistradora.Name = "pnlRegistradora";
      this.pnlRegistradora.RowCount = 1;
      this.pnlRegistradora.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.pnlRegistradora.Size = new System.Drawing.Size(520, 31);
      this.pnlRegistradora.TabIndex = 7;
      // 
      // txtRegistradoraDescricao
      // 
      this.txtRegistradoraDescricao.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
      this.txtRegistradoraDescricao.BorderColor = System.Drawing.Color.Silver;
      this.txtRegistradoraDescricao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.txtRegistradoraDescricao.BorderWidth = 1;
      this.txtRegistradoraDescricao.ColorEnabled = System.Drawing.SystemColors.Window;
      this.txtRegistradoraDescricao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
      this.txtRegistradoraDescricao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
      this.txtRegistradoraDescricao.DataType = Veltatec.Base.Enums.DataType.Texto;
      this.txtRegistradoraDescricao.Decimals = 2;
      this.txtRegistradoraDescricao.Enabled = false;
      this.txtRegistradoraDescricao.IsEnterTab = true;
      this.txtRegistradoraDescricao.IsRequired = false;
      this.txtRegistradoraDescricao.IsSelctAllOnEnter = true;
      this.txtRegistradoraDescricao.Location = new System.Drawing.Point(139, 3);
      this.txtRegistradoraDescricao.Name = "txtRegistradoraDescricao";
      this.txtRegistradoraDescricao.Size = new System.Drawing.Size(378, 25);
      this.txtRegistradoraDescricao.TabIndex = 1;
      this.txtRegistradoraDescricao.TextMaxLength = 0;
      // 
      // txtRegistradora
      // 
      this.txtRegistradora.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
      this.txtRegistradora.BorderColor = System.Drawing.Color.Silver;
      this.txtRegistradora.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.txtRegistradora.BorderWidth = 1;
      this.txtRegistradora.ColorEnabled = System.Drawing.SystemColors.Window;
      this.txtRegistradora.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
      this.txtRegistradora.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
      this.txtRegistradora.DataType = Veltatec.Base.Enums.DataType.Inteiro;
      this.txtRegistradora.Decimals = 2;
      this.txtRegistradora.DefaultTextControl = null;
      this.txtRegistradora.EntityType = null;
      this.txtRegistradora.Expressions = null;
      this.txtRegistradora.FormSearchType = null;
      this.txtRegistradora.IsEnterTab = false;
      this.txtRegistradora.IsRequired = false;
      this.txtRegistradora.IsSelctAllOnEnter = true;
      this.txtRegistradora.Location = new System.Drawing.Point(3, 3);
      this.txtRegistradora.Name = "txtRegistradora";
      this.txtRegistradora.ShowTriggerButton = true;
      this.txtRegistradora.Size = new System.Drawing.Size(130, 25);
      this.txtRegistradora.TabIndex = 0;
      this.txtRegistradora.TextMaxLength = 0;
      this.txtRegistradora.TriggerImage = ((System.Drawing.Image)(resources.GetObject("txtRegistradora.TriggerImage")));
      // 
      // pnlRegistradoraAbertura
      // 
      this.pnlRegistradoraAbertura.AutoSize = true;
      this.pnlRegistradoraAbertura.ColumnCount = 2;
      this.pnlRegistradoraAbertura.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.pnlRegistradoraAbertura.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.pnlRegistradoraAbertura.Controls.Add(this.txtRegistradoraAberturaDescricao, 1, 0);
      this.pnlRegistradoraAbertura.Controls.Add(this.txtRegistradoraAbertura, 0, 0);
      this.pnlRegistradoraAbertura.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnlRegistradoraAbertura.Location = new System.Drawing.Point(91, 0);
      this.pnlRegistradoraAbertura.Margin = new System.Windows.Forms.Padding(0);
      this.pnlRegistradoraAbertura.Name = "pnlRegistradoraAbertura";
      this.pnlRegistradoraAbertura.RowCount = 1;
      this.pnlRegistradoraAbertura.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.pnlRegistradoraAbertura.Size = new System.Drawing.Size(520, 31);
      this.pnlRegistradoraAbertura.TabIndex = 5;
      // 
      // txtRegistradoraAberturaDescricao
      // 
      this.txtRegistradoraAberturaDescricao.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
      this.txtRegistradoraAberturaDescricao.BorderColor = System.Drawing.Color.Silver;
      this.txtRegistradoraAberturaDescricao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.txtRegistradoraAberturaDescricao.BorderWidth = 1;
      this.txtRegistradoraAberturaDescricao.ColorEnabled = System.Drawing.SystemColors.Window;
      this.txtRegistradoraAberturaDescricao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
      this.txtRegistradoraAberturaDescricao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
      this.txtRegistradoraAberturaDescricao.DataType = Veltatec.Base.Enums.DataType.Texto;
      this.txtRegistradoraAberturaDescricao.Decimals = 2;
      this.txtRegistradoraAberturaDescricao.Enabled = false;
      this.txtRegistradoraAberturaDescricao.IsEnterTab = true;
      this.txtRegistradoraAberturaDescricao.IsRequired = false;
      this.txtRegistradoraAberturaDescricao.IsSelctAllOnEnter = true;
      this.txtRegistradoraAberturaDescricao.Location = new System.Drawing.Point(139, 3);
      this.txtRegistradoraAberturaDescricao.Name = "txtRegistradoraAberturaDescricao";
      this.txtRegistradoraAberturaDescricao.Size = new System.Drawing.Size(378, 25);
      this.txtRegistradoraAberturaDescricao.TabIndex = 1;
      this.txtRegistradoraAberturaDescricao.TextMaxLength = 0;
      // 
      // txtRegistradoraAbertura
      // 
      this.txtRegistradoraAbertura.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
      this.txtRegistradoraAbertura.BorderColor = System.Drawing.Color.Silver;
      this.txtRegistradoraAbertura.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.txtRegistradoraAbertura.BorderWidth = 1;
      this.txtRegistradoraAbertura.ColorEnabled = System.Drawing.SystemColors.Window;
      this.txtRegistradoraAbertura.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
      this.txtRegistradoraAbertura.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
      this.txtRegistradoraAbertura.DataType = Veltatec.Base.Enums.DataType.Inteiro;
      this.txtRegistradoraAbertura.Decimals = 2;
      this.txtRegistradoraAbertura.DefaultTextControl = null;
      this.txtRegistradoraAbertura.EntityType = null;
      this.txtRegistradoraAbertura.Expressions = null;
      this.txtRegistradoraAbertura.FormSearchType = null;
      this.txtRegistradoraAbertura.IsEnterTab = false;
      this.txtRegistradoraAbertura.IsRequired = false;
      this.txtRegistradoraAbertura.IsSelctAllOnEnter = true;
      this.txtRegistradoraAbertura.Location = new System.Drawing.Point(3, 3);
      this.txtRegistradoraAbertura.Name = "txtRegistradoraAbertura";
      this.txtRegistradoraAbertura.ShowTriggerButton = true;
      this.txtRegistradoraAbertura.Size = new System.Drawing.Size(130, 25);
      this.txtRegistradoraAbertura.TabIndex = 0;
      this.txtRegistradoraAbertura.TextMaxLength = 0;
      this.txtRegistradoraAbertura.TriggerImage = ((System.Drawing.Image)(resources.GetObject("txtRegistradoraAbertura.TriggerImage")));
      // 
      // txtDataFinal
      // 
      this.txtDataFinal.BorderColor = System.Drawing.Color.Silver;
      this.txtDataFinal.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.txtDataFinal.BorderWidth = 1;
      this.txtDataFinal.ColorEnabled = System.Drawing.SystemColors.Window;
      this.txtDataFinal.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
      this.txtDataFinal.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
      this.txtDataFinal.DataType = Veltatec.Base.Enums.DataType.Data;
      this.txtDataFinal.Decimals = 2;
      this.txtDataFinal.InsertKeyMode = System.Windows.Forms.InsertKeyMode.Overwrite;
      this.txtDataFinal.IsEnterTab = true;
      this.txtDataFinal.IsRequired = false;
      this.txtDataFinal.IsSelctAllOnEnter = true;
      this.txtDataFinal.Location = new System.Drawing.Point(94, 127);
      this.txtDataFinal.Mask = "##/##/####";
      this.txtDataFinal.Name = "txtDataFinal";
      this.txtDataFinal.Size = new System.Drawing.Size(183, 25);
      this.txtDataFinal.TabIndex = 9;
      this.txtDataFinal.TextMaxLength = 0;
      this.txtDataFinal.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtDataFinal_KeyDown);
      // 
      // txtDataInicial
      // 
      this.txtDataInicial.BorderColor = System.Drawing.Color.Silver;
      this.txtDataInicial.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.txtDataInicial.BorderWidth = 1;
      this.txtDataInicial.ColorEnabled = System.Drawing.SystemColors.Window;
      this.txtDataInicial.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
      this.txtDataInicial.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
      this.txtDataInicial.DataType = Veltatec.Base.Enums.DataType.Data;
      this.txtDataInicial.Decimals = 2;
      this.txtDataInicial.InsertKeyMode = System.Windows.Forms.InsertKeyMode.Overwrite;
      this.txtDataInicial.IsEnterTab = true;
      this.txtDataInicial.IsRequired = false;
      this.txtDataInicial.IsSelctAllOnEnter = true;
      this.txtDataInicial.Location = new System.Drawing.Point(94, 96);
      this.txtDataInicial.Mask = "##/##/####";
      this.txtDataInicial.Name = "txtDataInicial";
      this.txtDataInicial.Size = new System.Drawing.Size(183, 25);
      this.txtDataInicial.TabIndex = 8;
      this.txtDataInicial.TextMaxLength = 0;
      // 
      // FrmFiltroItensCancelados
      // 
      this.ClientSize = new System.Drawing.Size(633, 267);
      this.Name = "FrmFiltroItensCancelados";
      this.Shown += new System.EventHandler(this.FrmInformaPeriodo_Shown);
      this.pnlMain.ResumeLayout(false);
      this.pnlMain.PerformLayout();
      this.pnlContent.ResumeLayout(false);
      this.pnlLayout.ResumeLayout(false);
      this.pnlLayout.PerformLayout();
      this.pnlOperador.ResumeLayout(false);
      this.pnlOperador.PerformLayout();
      this.pnlRegistradora.ResumeLayout(false);
      this.pnlRegistradora.PerformLayout();
      this.pnlRegistradoraAbertura.ResumeLayout(false);
      this.pnlRegistradoraAbertura.PerformLayout();
      this.ResumeLayout(false);
    }

    #endregion
  }
}
