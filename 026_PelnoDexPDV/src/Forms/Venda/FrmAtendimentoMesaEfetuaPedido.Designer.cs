namespace PelnoDex.PDV.Forms.Venda
{
    partial class FrmAtendimentoMesaEfetuaPedido
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmAtendimentoMesaEfetuaPedido));
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblInstrucoes = new System.Windows.Forms.Label();
            this.pnlLayoutBase = new System.Windows.Forms.TableLayoutPanel();
            this.pnlContent = new System.Windows.Forms.Panel();
            this.pnlLayoutProduto = new System.Windows.Forms.TableLayoutPanel();
            this.lblProduto = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.txtProdutoDescricao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtProduto = new Veltatec.Win.UI.Gui.Controls.SearchBox();
            this.pnlLayoutTopo = new System.Windows.Forms.TableLayoutPanel();
            this.lblVendedor = new System.Windows.Forms.Label();
            this.lblComanda = new System.Windows.Forms.Label();
            this.pnlVendedor = new System.Windows.Forms.TableLayoutPanel();
            this.txtVendedorDescricao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtVendedor = new Veltatec.Win.UI.Gui.Controls.SearchBox();
            this.pnlComanda = new System.Windows.Forms.TableLayoutPanel();
            this.txtComanda = new Veltatec.Win.UI.Gui.Controls.SearchBox();
            this.txtComandaDescricao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.pnlAtendimentoItemFundo = new System.Windows.Forms.Panel();
            this.pnlAtendimentoItem = new System.Windows.Forms.TableLayoutPanel();
            this.pnlTotalContent = new System.Windows.Forms.TableLayoutPanel();
            this.lblTotalPedido = new System.Windows.Forms.Label();
            this.pnlSubTotalInfo = new System.Windows.Forms.TableLayoutPanel();
            this.lblTotalFaturamentos = new System.Windows.Forms.Label();
            this.lblTotalFaturamentosInfo = new System.Windows.Forms.Label();
            this.lblTotalAtendimento = new System.Windows.Forms.Label();
            this.lblTotalAtendimentoInfo = new System.Windows.Forms.Label();
            this.lblTotalItens = new System.Windows.Forms.Label();
            this.lblTotalItensInfo = new System.Windows.Forms.Label();
            this.pnlDetalhe = new System.Windows.Forms.TableLayoutPanel();
            this.imgConsumidor = new RoundPictureBox();
            this.lblConsumidor = new System.Windows.Forms.Label();
            this.lblDetalhe = new System.Windows.Forms.Label();
            this.lblLocalizacao = new System.Windows.Forms.Label();
            this.pnlGridAtendimentoItem = new System.Windows.Forms.Panel();
            this.gridAtendimentoItem = new PelnoDex.PDV.Gui.Panels.GridPanel.UcGridPanelAtendimentoItem();
            this.pnlBotoes = new System.Windows.Forms.TableLayoutPanel();
            this.btnVoltar = new System.Windows.Forms.Button();
            this.btnAcoes = new System.Windows.Forms.Button();
            this.btnIncluirItem = new System.Windows.Forms.Button();
            this.btnEnviarPedido = new System.Windows.Forms.Button();
            this.btnCancelarPedido = new System.Windows.Forms.Button();
            this.pnlLayout.SuspendLayout();
            this.pnlLayoutBase.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayoutProduto.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.pnlLayoutTopo.SuspendLayout();
            this.pnlVendedor.SuspendLayout();
            this.pnlComanda.SuspendLayout();
            this.pnlAtendimentoItemFundo.SuspendLayout();
            this.pnlAtendimentoItem.SuspendLayout();
            this.pnlTotalContent.SuspendLayout();
            this.pnlSubTotalInfo.SuspendLayout();
            this.pnlDetalhe.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgConsumidor)).BeginInit();
            this.pnlGridAtendimentoItem.SuspendLayout();
            this.pnlBotoes.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Controls.Add(this.lblInstrucoes, 0, 0);
            this.pnlLayout.Controls.Add(this.pnlLayoutBase, 0, 2);
            this.pnlLayout.Controls.Add(this.pnlBotoes, 0, 1);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new System.Windows.Forms.Padding(10);
            this.pnlLayout.RowCount = 3;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Size = new System.Drawing.Size(904, 631);
            this.pnlLayout.TabIndex = 1;
            // 
            // lblInstrucoes
            // 
            this.lblInstrucoes.AutoSize = true;
            this.lblInstrucoes.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblInstrucoes.Location = new System.Drawing.Point(10, 10);
            this.lblInstrucoes.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.lblInstrucoes.Name = "lblInstrucoes";
            this.lblInstrucoes.Padding = new System.Windows.Forms.Padding(10);
            this.lblInstrucoes.Size = new System.Drawing.Size(884, 33);
            this.lblInstrucoes.TabIndex = 0;
            this.lblInstrucoes.Text = "Pedido Gourmet";
            this.lblInstrucoes.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.lblInstrucoes.Paint += new System.Windows.Forms.PaintEventHandler(this.LblInstrucoes_Paint);
            // 
            // pnlLayoutBase
            // 
            this.pnlLayoutBase.ColumnCount = 2;
            this.pnlLayoutBase.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayoutBase.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayoutBase.Controls.Add(this.pnlContent, 0, 1);
            this.pnlLayoutBase.Controls.Add(this.pnlLayoutTopo, 0, 0);
            this.pnlLayoutBase.Controls.Add(this.pnlAtendimentoItemFundo, 1, 0);
            this.pnlLayoutBase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayoutBase.Location = new System.Drawing.Point(10, 99);
            this.pnlLayoutBase.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayoutBase.Name = "pnlLayoutBase";
            this.pnlLayoutBase.RowCount = 2;
            this.pnlLayoutBase.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayoutBase.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayoutBase.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayoutBase.Size = new System.Drawing.Size(884, 522);
            this.pnlLayoutBase.TabIndex = 2;
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayoutProduto);
            this.pnlContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContent.Location = new System.Drawing.Point(0, 53);
            this.pnlContent.Margin = new System.Windows.Forms.Padding(0);
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.Size = new System.Drawing.Size(474, 469);
            this.pnlContent.TabIndex = 1;
            // 
            // pnlLayoutProduto
            // 
            this.pnlLayoutProduto.AutoSize = true;
            this.pnlLayoutProduto.ColumnCount = 2;
            this.pnlLayoutProduto.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 130F));
            this.pnlLayoutProduto.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayoutProduto.Controls.Add(this.lblProduto, 0, 0);
            this.pnlLayoutProduto.Controls.Add(this.tableLayoutPanel1, 1, 0);
            this.pnlLayoutProduto.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLayoutProduto.Location = new System.Drawing.Point(0, 0);
            this.pnlLayoutProduto.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayoutProduto.Name = "pnlLayoutProduto";
            this.pnlLayoutProduto.RowCount = 1;
            this.pnlLayoutProduto.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayoutProduto.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayoutProduto.Size = new System.Drawing.Size(474, 28);
            this.pnlLayoutProduto.TabIndex = 0;
            // 
            // lblProduto
            // 
            this.lblProduto.AutoSize = true;
            this.lblProduto.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblProduto.Location = new System.Drawing.Point(1, 1);
            this.lblProduto.Margin = new System.Windows.Forms.Padding(1);
            this.lblProduto.Name = "lblProduto";
            this.lblProduto.Size = new System.Drawing.Size(128, 26);
            this.lblProduto.TabIndex = 3;
            this.lblProduto.Text = "Produto:";
            this.lblProduto.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.txtProdutoDescricao, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtProduto, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(130, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(344, 28);
            this.tableLayoutPanel1.TabIndex = 4;
            // 
            // txtProdutoDescricao
            // 
            this.txtProdutoDescricao.BorderColor = System.Drawing.Color.Silver;
            this.txtProdutoDescricao.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtProdutoDescricao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtProdutoDescricao.BorderWidth = 1;
            this.txtProdutoDescricao.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtProdutoDescricao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtProdutoDescricao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtProdutoDescricao.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtProdutoDescricao.Decimals = 2;
            this.txtProdutoDescricao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtProdutoDescricao.Enabled = false;
            this.txtProdutoDescricao.IsEnterTab = true;
            this.txtProdutoDescricao.IsRequired = false;
            this.txtProdutoDescricao.IsSelctAllOnEnter = true;
            this.txtProdutoDescricao.Location = new System.Drawing.Point(176, 3);
            this.txtProdutoDescricao.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.txtProdutoDescricao.Name = "txtProdutoDescricao";
            this.txtProdutoDescricao.Size = new System.Drawing.Size(168, 22);
            this.txtProdutoDescricao.TabIndex = 1;
            this.txtProdutoDescricao.TextMaxLength = 0;
            // 
            // txtProduto
            // 
            this.txtProduto.BorderColor = System.Drawing.Color.Silver;
            this.txtProduto.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtProduto.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtProduto.BorderWidth = 1;
            this.txtProduto.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtProduto.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtProduto.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtProduto.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtProduto.Decimals = 2;
            this.txtProduto.DefaultTextControl = null;
            this.txtProduto.EntityType = null;
            this.txtProduto.Expressions = null;
            this.txtProduto.FormSearchType = null;
            this.txtProduto.IsEnterTab = false;
            this.txtProduto.IsRequired = false;
            this.txtProduto.IsSelctAllOnEnter = true;
            this.txtProduto.Location = new System.Drawing.Point(3, 3);
            this.txtProduto.Name = "txtProduto";
            this.txtProduto.PerformTriggerOnKeyEnter = true;
            this.txtProduto.ShowTriggerButton = true;
            this.txtProduto.Size = new System.Drawing.Size(167, 22);
            this.txtProduto.TabIndex = 0;
            this.txtProduto.TextMaxLength = 0;
            this.txtProduto.ToolTipText = null;
            this.txtProduto.ToolTipTitle = "Informação";
            this.txtProduto.TriggerImage = ((System.Drawing.Image)(resources.GetObject("txtProduto.TriggerImage")));
            // 
            // pnlLayoutTopo
            // 
            this.pnlLayoutTopo.AutoSize = true;
            this.pnlLayoutTopo.ColumnCount = 2;
            this.pnlLayoutTopo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 130F));
            this.pnlLayoutTopo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayoutTopo.Controls.Add(this.lblVendedor, 0, 0);
            this.pnlLayoutTopo.Controls.Add(this.lblComanda, 0, 1);
            this.pnlLayoutTopo.Controls.Add(this.pnlVendedor, 1, 0);
            this.pnlLayoutTopo.Controls.Add(this.pnlComanda, 1, 1);
            this.pnlLayoutTopo.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLayoutTopo.Location = new System.Drawing.Point(0, 0);
            this.pnlLayoutTopo.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayoutTopo.Name = "pnlLayoutTopo";
            this.pnlLayoutTopo.RowCount = 2;
            this.pnlLayoutTopo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayoutTopo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayoutTopo.Size = new System.Drawing.Size(474, 53);
            this.pnlLayoutTopo.TabIndex = 0;
            // 
            // lblVendedor
            // 
            this.lblVendedor.AutoSize = true;
            this.lblVendedor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblVendedor.Location = new System.Drawing.Point(1, 1);
            this.lblVendedor.Margin = new System.Windows.Forms.Padding(1);
            this.lblVendedor.Name = "lblVendedor";
            this.lblVendedor.Size = new System.Drawing.Size(128, 23);
            this.lblVendedor.TabIndex = 0;
            this.lblVendedor.Text = "Vendedor:";
            this.lblVendedor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblComanda
            // 
            this.lblComanda.AutoSize = true;
            this.lblComanda.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblComanda.Location = new System.Drawing.Point(1, 26);
            this.lblComanda.Margin = new System.Windows.Forms.Padding(1);
            this.lblComanda.Name = "lblComanda";
            this.lblComanda.Size = new System.Drawing.Size(128, 26);
            this.lblComanda.TabIndex = 2;
            this.lblComanda.Text = "Comanda:";
            this.lblComanda.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlVendedor
            // 
            this.pnlVendedor.AutoSize = true;
            this.pnlVendedor.ColumnCount = 2;
            this.pnlVendedor.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlVendedor.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlVendedor.Controls.Add(this.txtVendedorDescricao, 1, 0);
            this.pnlVendedor.Controls.Add(this.txtVendedor, 0, 0);
            this.pnlVendedor.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlVendedor.Location = new System.Drawing.Point(130, 0);
            this.pnlVendedor.Margin = new System.Windows.Forms.Padding(0);
            this.pnlVendedor.Name = "pnlVendedor";
            this.pnlVendedor.RowCount = 1;
            this.pnlVendedor.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlVendedor.Size = new System.Drawing.Size(344, 25);
            this.pnlVendedor.TabIndex = 5;
            // 
            // txtVendedorDescricao
            // 
            this.txtVendedorDescricao.BorderColor = System.Drawing.Color.Silver;
            this.txtVendedorDescricao.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtVendedorDescricao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtVendedorDescricao.BorderWidth = 1;
            this.txtVendedorDescricao.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtVendedorDescricao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtVendedorDescricao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtVendedorDescricao.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtVendedorDescricao.Decimals = 2;
            this.txtVendedorDescricao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtVendedorDescricao.Enabled = false;
            this.txtVendedorDescricao.IsEnterTab = true;
            this.txtVendedorDescricao.IsRequired = false;
            this.txtVendedorDescricao.IsSelctAllOnEnter = true;
            this.txtVendedorDescricao.Location = new System.Drawing.Point(176, 0);
            this.txtVendedorDescricao.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.txtVendedorDescricao.Name = "txtVendedorDescricao";
            this.txtVendedorDescricao.Size = new System.Drawing.Size(168, 22);
            this.txtVendedorDescricao.TabIndex = 1;
            this.txtVendedorDescricao.TextMaxLength = 0;
            // 
            // txtVendedor
            // 
            this.txtVendedor.BorderColor = System.Drawing.Color.Silver;
            this.txtVendedor.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtVendedor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtVendedor.BorderWidth = 1;
            this.txtVendedor.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtVendedor.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtVendedor.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtVendedor.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtVendedor.Decimals = 2;
            this.txtVendedor.DefaultTextControl = null;
            this.txtVendedor.EntityType = null;
            this.txtVendedor.Expressions = null;
            this.txtVendedor.FormSearchType = null;
            this.txtVendedor.IsEnterTab = false;
            this.txtVendedor.IsRequired = false;
            this.txtVendedor.IsSelctAllOnEnter = true;
            this.txtVendedor.Location = new System.Drawing.Point(3, 0);
            this.txtVendedor.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.txtVendedor.Name = "txtVendedor";
            this.txtVendedor.PerformTriggerOnKeyEnter = true;
            this.txtVendedor.ShowTriggerButton = true;
            this.txtVendedor.Size = new System.Drawing.Size(167, 22);
            this.txtVendedor.TabIndex = 0;
            this.txtVendedor.TextMaxLength = 0;
            this.txtVendedor.ToolTipText = null;
            this.txtVendedor.ToolTipTitle = "Informação";
            this.txtVendedor.TriggerImage = ((System.Drawing.Image)(resources.GetObject("txtVendedor.TriggerImage")));
            // 
            // pnlComanda
            // 
            this.pnlComanda.AutoSize = true;
            this.pnlComanda.ColumnCount = 2;
            this.pnlComanda.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlComanda.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlComanda.Controls.Add(this.txtComanda, 0, 0);
            this.pnlComanda.Controls.Add(this.txtComandaDescricao, 1, 0);
            this.pnlComanda.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlComanda.Location = new System.Drawing.Point(130, 25);
            this.pnlComanda.Margin = new System.Windows.Forms.Padding(0);
            this.pnlComanda.Name = "pnlComanda";
            this.pnlComanda.RowCount = 1;
            this.pnlComanda.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlComanda.Size = new System.Drawing.Size(344, 28);
            this.pnlComanda.TabIndex = 6;
            // 
            // txtComanda
            // 
            this.txtComanda.BorderColor = System.Drawing.Color.Silver;
            this.txtComanda.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtComanda.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtComanda.BorderWidth = 1;
            this.txtComanda.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtComanda.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtComanda.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtComanda.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtComanda.Decimals = 2;
            this.txtComanda.DefaultTextControl = null;
            this.txtComanda.EntityType = null;
            this.txtComanda.Expressions = null;
            this.txtComanda.FormSearchType = null;
            this.txtComanda.IsEnterTab = false;
            this.txtComanda.IsRequired = false;
            this.txtComanda.IsSelctAllOnEnter = true;
            this.txtComanda.Location = new System.Drawing.Point(3, 3);
            this.txtComanda.Name = "txtComanda";
            this.txtComanda.PerformTriggerOnKeyEnter = true;
            this.txtComanda.ShowTriggerButton = true;
            this.txtComanda.Size = new System.Drawing.Size(167, 22);
            this.txtComanda.TabIndex = 0;
            this.txtComanda.TextMaxLength = 0;
            this.txtComanda.ToolTipText = null;
            this.txtComanda.ToolTipTitle = "Informação";
            this.txtComanda.TriggerImage = ((System.Drawing.Image)(resources.GetObject("txtComanda.TriggerImage")));
            // 
            // txtComandaDescricao
            // 
            this.txtComandaDescricao.BorderColor = System.Drawing.Color.Silver;
            this.txtComandaDescricao.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtComandaDescricao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtComandaDescricao.BorderWidth = 1;
            this.txtComandaDescricao.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtComandaDescricao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtComandaDescricao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtComandaDescricao.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtComandaDescricao.Decimals = 2;
            this.txtComandaDescricao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtComandaDescricao.Enabled = false;
            this.txtComandaDescricao.IsEnterTab = true;
            this.txtComandaDescricao.IsRequired = false;
            this.txtComandaDescricao.IsSelctAllOnEnter = true;
            this.txtComandaDescricao.Location = new System.Drawing.Point(176, 3);
            this.txtComandaDescricao.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.txtComandaDescricao.Name = "txtComandaDescricao";
            this.txtComandaDescricao.Size = new System.Drawing.Size(168, 22);
            this.txtComandaDescricao.TabIndex = 1;
            this.txtComandaDescricao.TextMaxLength = 0;
            // 
            // pnlAtendimentoItemFundo
            // 
            this.pnlAtendimentoItemFundo.Controls.Add(this.pnlAtendimentoItem);
            this.pnlAtendimentoItemFundo.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlAtendimentoItemFundo.Location = new System.Drawing.Point(484, 0);
            this.pnlAtendimentoItemFundo.Margin = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.pnlAtendimentoItemFundo.MinimumSize = new System.Drawing.Size(400, 0);
            this.pnlAtendimentoItemFundo.Name = "pnlAtendimentoItemFundo";
            this.pnlAtendimentoItemFundo.Padding = new System.Windows.Forms.Padding(1);
            this.pnlLayoutBase.SetRowSpan(this.pnlAtendimentoItemFundo, 2);
            this.pnlAtendimentoItemFundo.Size = new System.Drawing.Size(400, 522);
            this.pnlAtendimentoItemFundo.TabIndex = 2;
            this.pnlAtendimentoItemFundo.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlAtendimentoItemFundo_Paint);
            // 
            // pnlAtendimentoItem
            // 
            this.pnlAtendimentoItem.AutoSize = true;
            this.pnlAtendimentoItem.BackColor = System.Drawing.Color.Transparent;
            this.pnlAtendimentoItem.ColumnCount = 1;
            this.pnlAtendimentoItem.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlAtendimentoItem.Controls.Add(this.pnlTotalContent, 0, 3);
            this.pnlAtendimentoItem.Controls.Add(this.pnlDetalhe, 0, 1);
            this.pnlAtendimentoItem.Controls.Add(this.pnlGridAtendimentoItem, 0, 2);
            this.pnlAtendimentoItem.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlAtendimentoItem.Location = new System.Drawing.Point(1, 1);
            this.pnlAtendimentoItem.Margin = new System.Windows.Forms.Padding(0);
            this.pnlAtendimentoItem.Name = "pnlAtendimentoItem";
            this.pnlAtendimentoItem.RowCount = 4;
            this.pnlAtendimentoItem.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlAtendimentoItem.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlAtendimentoItem.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlAtendimentoItem.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlAtendimentoItem.Size = new System.Drawing.Size(398, 520);
            this.pnlAtendimentoItem.TabIndex = 2;
            // 
            // pnlTotalContent
            // 
            this.pnlTotalContent.AutoSize = true;
            this.pnlTotalContent.BackColor = System.Drawing.Color.Transparent;
            this.pnlTotalContent.ColumnCount = 2;
            this.pnlTotalContent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTotalContent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTotalContent.Controls.Add(this.lblTotalPedido, 1, 0);
            this.pnlTotalContent.Controls.Add(this.pnlSubTotalInfo, 0, 0);
            this.pnlTotalContent.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlTotalContent.Location = new System.Drawing.Point(0, 475);
            this.pnlTotalContent.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTotalContent.Name = "pnlTotalContent";
            this.pnlTotalContent.RowCount = 1;
            this.pnlTotalContent.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTotalContent.Size = new System.Drawing.Size(398, 45);
            this.pnlTotalContent.TabIndex = 9;
            // 
            // lblTotalPedido
            // 
            this.lblTotalPedido.AutoSize = true;
            this.lblTotalPedido.BackColor = System.Drawing.Color.Transparent;
            this.lblTotalPedido.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblTotalPedido.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblTotalPedido.ForeColor = System.Drawing.Color.Black;
            this.lblTotalPedido.Location = new System.Drawing.Point(129, 31);
            this.lblTotalPedido.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalPedido.Name = "lblTotalPedido";
            this.lblTotalPedido.Size = new System.Drawing.Size(268, 13);
            this.lblTotalPedido.TabIndex = 1;
            this.lblTotalPedido.Text = "0,00";
            this.lblTotalPedido.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // pnlSubTotalInfo
            // 
            this.pnlSubTotalInfo.AutoSize = true;
            this.pnlSubTotalInfo.ColumnCount = 2;
            this.pnlSubTotalInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlSubTotalInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlSubTotalInfo.Controls.Add(this.lblTotalFaturamentos, 1, 3);
            this.pnlSubTotalInfo.Controls.Add(this.lblTotalFaturamentosInfo, 0, 3);
            this.pnlSubTotalInfo.Controls.Add(this.lblTotalAtendimento, 1, 2);
            this.pnlSubTotalInfo.Controls.Add(this.lblTotalAtendimentoInfo, 0, 2);
            this.pnlSubTotalInfo.Controls.Add(this.lblTotalItens, 1, 1);
            this.pnlSubTotalInfo.Controls.Add(this.lblTotalItensInfo, 0, 1);
            this.pnlSubTotalInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlSubTotalInfo.Location = new System.Drawing.Point(0, 0);
            this.pnlSubTotalInfo.Margin = new System.Windows.Forms.Padding(0);
            this.pnlSubTotalInfo.Name = "pnlSubTotalInfo";
            this.pnlSubTotalInfo.RowCount = 4;
            this.pnlSubTotalInfo.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlSubTotalInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlSubTotalInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlSubTotalInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlSubTotalInfo.Size = new System.Drawing.Size(128, 45);
            this.pnlSubTotalInfo.TabIndex = 0;
            // 
            // lblTotalFaturamentos
            // 
            this.lblTotalFaturamentos.AutoSize = true;
            this.lblTotalFaturamentos.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalFaturamentos.Location = new System.Drawing.Point(57, 31);
            this.lblTotalFaturamentos.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalFaturamentos.Name = "lblTotalFaturamentos";
            this.lblTotalFaturamentos.Size = new System.Drawing.Size(70, 13);
            this.lblTotalFaturamentos.TabIndex = 5;
            this.lblTotalFaturamentos.Text = "0,00";
            // 
            // lblTotalFaturamentosInfo
            // 
            this.lblTotalFaturamentosInfo.AutoSize = true;
            this.lblTotalFaturamentosInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalFaturamentosInfo.Location = new System.Drawing.Point(1, 31);
            this.lblTotalFaturamentosInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalFaturamentosInfo.Name = "lblTotalFaturamentosInfo";
            this.lblTotalFaturamentosInfo.Size = new System.Drawing.Size(54, 13);
            this.lblTotalFaturamentosInfo.TabIndex = 2;
            this.lblTotalFaturamentosInfo.Text = "Pagtos:";
            this.lblTotalFaturamentosInfo.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblTotalAtendimento
            // 
            this.lblTotalAtendimento.AutoSize = true;
            this.lblTotalAtendimento.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalAtendimento.Location = new System.Drawing.Point(57, 16);
            this.lblTotalAtendimento.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalAtendimento.MinimumSize = new System.Drawing.Size(70, 0);
            this.lblTotalAtendimento.Name = "lblTotalAtendimento";
            this.lblTotalAtendimento.Size = new System.Drawing.Size(70, 13);
            this.lblTotalAtendimento.TabIndex = 4;
            this.lblTotalAtendimento.Text = "0,00";
            // 
            // lblTotalAtendimentoInfo
            // 
            this.lblTotalAtendimentoInfo.AutoSize = true;
            this.lblTotalAtendimentoInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalAtendimentoInfo.Location = new System.Drawing.Point(1, 16);
            this.lblTotalAtendimentoInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalAtendimentoInfo.Name = "lblTotalAtendimentoInfo";
            this.lblTotalAtendimentoInfo.Size = new System.Drawing.Size(54, 13);
            this.lblTotalAtendimentoInfo.TabIndex = 1;
            this.lblTotalAtendimentoInfo.Text = "SubTotal:";
            this.lblTotalAtendimentoInfo.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblTotalItens
            // 
            this.lblTotalItens.AutoSize = true;
            this.lblTotalItens.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalItens.Location = new System.Drawing.Point(57, 1);
            this.lblTotalItens.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalItens.MinimumSize = new System.Drawing.Size(70, 0);
            this.lblTotalItens.Name = "lblTotalItens";
            this.lblTotalItens.Size = new System.Drawing.Size(70, 13);
            this.lblTotalItens.TabIndex = 3;
            this.lblTotalItens.Text = "0";
            // 
            // lblTotalItensInfo
            // 
            this.lblTotalItensInfo.AutoSize = true;
            this.lblTotalItensInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalItensInfo.Location = new System.Drawing.Point(1, 1);
            this.lblTotalItensInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalItensInfo.Name = "lblTotalItensInfo";
            this.lblTotalItensInfo.Size = new System.Drawing.Size(54, 13);
            this.lblTotalItensInfo.TabIndex = 0;
            this.lblTotalItensInfo.Text = "Itens:";
            this.lblTotalItensInfo.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // pnlDetalhe
            // 
            this.pnlDetalhe.AutoSize = true;
            this.pnlDetalhe.ColumnCount = 2;
            this.pnlDetalhe.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlDetalhe.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlDetalhe.Controls.Add(this.imgConsumidor, 0, 0);
            this.pnlDetalhe.Controls.Add(this.lblConsumidor, 1, 2);
            this.pnlDetalhe.Controls.Add(this.lblDetalhe, 1, 0);
            this.pnlDetalhe.Controls.Add(this.lblLocalizacao, 1, 1);
            this.pnlDetalhe.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlDetalhe.Location = new System.Drawing.Point(0, 0);
            this.pnlDetalhe.Margin = new System.Windows.Forms.Padding(0);
            this.pnlDetalhe.Name = "pnlDetalhe";
            this.pnlDetalhe.Padding = new System.Windows.Forms.Padding(1);
            this.pnlDetalhe.RowCount = 3;
            this.pnlDetalhe.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlDetalhe.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlDetalhe.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlDetalhe.Size = new System.Drawing.Size(398, 74);
            this.pnlDetalhe.TabIndex = 0;
            this.pnlDetalhe.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlDetalhe_Paint);
            // 
            // imgConsumidor
            // 
            this.imgConsumidor.Location = new System.Drawing.Point(1, 1);
            this.imgConsumidor.Margin = new System.Windows.Forms.Padding(0);
            this.imgConsumidor.Name = "imgConsumidor";
            this.pnlDetalhe.SetRowSpan(this.imgConsumidor, 3);
            this.imgConsumidor.Size = new System.Drawing.Size(68, 72);
            this.imgConsumidor.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.imgConsumidor.TabIndex = 0;
            this.imgConsumidor.TabStop = false;
            // 
            // lblConsumidor
            // 
            this.lblConsumidor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblConsumidor.Location = new System.Drawing.Point(70, 40);
            this.lblConsumidor.Margin = new System.Windows.Forms.Padding(1);
            this.lblConsumidor.Name = "lblConsumidor";
            this.lblConsumidor.Padding = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.lblConsumidor.Size = new System.Drawing.Size(326, 26);
            this.lblConsumidor.TabIndex = 2;
            this.lblConsumidor.Text = "Consumidor";
            this.lblConsumidor.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblDetalhe
            // 
            this.lblDetalhe.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDetalhe.AutoSize = true;
            this.lblDetalhe.Location = new System.Drawing.Point(70, 2);
            this.lblDetalhe.Margin = new System.Windows.Forms.Padding(1);
            this.lblDetalhe.Name = "lblDetalhe";
            this.lblDetalhe.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.lblDetalhe.Size = new System.Drawing.Size(326, 21);
            this.lblDetalhe.TabIndex = 0;
            this.lblDetalhe.Text = "Detalhe";
            this.lblDetalhe.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblLocalizacao
            // 
            this.lblLocalizacao.AutoSize = true;
            this.lblLocalizacao.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblLocalizacao.Location = new System.Drawing.Point(70, 25);
            this.lblLocalizacao.Margin = new System.Windows.Forms.Padding(1);
            this.lblLocalizacao.Name = "lblLocalizacao";
            this.lblLocalizacao.Size = new System.Drawing.Size(326, 13);
            this.lblLocalizacao.TabIndex = 1;
            this.lblLocalizacao.Text = "Mesa";
            this.lblLocalizacao.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // pnlGridAtendimentoItem
            // 
            this.pnlGridAtendimentoItem.Controls.Add(this.gridAtendimentoItem);
            this.pnlGridAtendimentoItem.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlGridAtendimentoItem.Location = new System.Drawing.Point(0, 74);
            this.pnlGridAtendimentoItem.Margin = new System.Windows.Forms.Padding(0);
            this.pnlGridAtendimentoItem.Name = "pnlGridAtendimentoItem";
            this.pnlGridAtendimentoItem.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
            this.pnlGridAtendimentoItem.Size = new System.Drawing.Size(398, 401);
            this.pnlGridAtendimentoItem.TabIndex = 4;
            this.pnlGridAtendimentoItem.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlGridAtendimentoMesaItem_Paint);
            // 
            // gridAtendimentoItem
            // 
            this.gridAtendimentoItem.AutoScroll = true;
            this.gridAtendimentoItem.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridAtendimentoItem.Location = new System.Drawing.Point(0, 0);
            this.gridAtendimentoItem.Margin = new System.Windows.Forms.Padding(0);
            this.gridAtendimentoItem.Name = "gridAtendimentoItem";
            this.gridAtendimentoItem.Size = new System.Drawing.Size(398, 400);
            this.gridAtendimentoItem.TabIndex = 1;
            this.gridAtendimentoItem.TabStop = true;
            // 
            // pnlBotoes
            // 
            this.pnlBotoes.AutoSize = true;
            this.pnlBotoes.ColumnCount = 6;
            this.pnlBotoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBotoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBotoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBotoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlBotoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBotoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBotoes.Controls.Add(this.btnVoltar, 4, 0);
            this.pnlBotoes.Controls.Add(this.btnAcoes, 5, 0);
            this.pnlBotoes.Controls.Add(this.btnIncluirItem, 0, 0);
            this.pnlBotoes.Controls.Add(this.btnEnviarPedido, 1, 0);
            this.pnlBotoes.Controls.Add(this.btnCancelarPedido, 2, 0);
            this.pnlBotoes.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlBotoes.Location = new System.Drawing.Point(10, 53);
            this.pnlBotoes.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.pnlBotoes.Name = "pnlBotoes";
            this.pnlBotoes.RowCount = 1;
            this.pnlBotoes.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlBotoes.Size = new System.Drawing.Size(884, 36);
            this.pnlBotoes.TabIndex = 1;
            // 
            // btnVoltar
            // 
            this.btnVoltar.BackColor = System.Drawing.Color.White;
            this.btnVoltar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnVoltar.ForeColor = System.Drawing.Color.Black;
            this.btnVoltar.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnVoltar.Location = new System.Drawing.Point(579, 0);
            this.btnVoltar.Margin = new System.Windows.Forms.Padding(0);
            this.btnVoltar.Name = "btnVoltar";
            this.btnVoltar.Size = new System.Drawing.Size(150, 36);
            this.btnVoltar.TabIndex = 3;
            this.btnVoltar.TabStop = false;
            this.btnVoltar.Text = "Voltar (Esc)";
            this.btnVoltar.UseVisualStyleBackColor = true;
            this.btnVoltar.Click += new System.EventHandler(this.BtnVoltar_Click);
            // 
            // btnAcoes
            // 
            this.btnAcoes.BackColor = System.Drawing.Color.White;
            this.btnAcoes.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAcoes.ForeColor = System.Drawing.Color.Black;
            this.btnAcoes.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnAcoes.Location = new System.Drawing.Point(734, 0);
            this.btnAcoes.Margin = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnAcoes.Name = "btnAcoes";
            this.btnAcoes.Size = new System.Drawing.Size(150, 36);
            this.btnAcoes.TabIndex = 4;
            this.btnAcoes.TabStop = false;
            this.btnAcoes.Text = "Ações (&A)";
            this.btnAcoes.UseVisualStyleBackColor = true;
            this.btnAcoes.Click += new System.EventHandler(this.BtnAcoes_Click);
            // 
            // btnIncluirItem
            // 
            this.btnIncluirItem.BackColor = System.Drawing.Color.White;
            this.btnIncluirItem.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnIncluirItem.ForeColor = System.Drawing.Color.Black;
            this.btnIncluirItem.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnIncluirItem.Location = new System.Drawing.Point(0, 0);
            this.btnIncluirItem.Margin = new System.Windows.Forms.Padding(0, 0, 5, 0);
            this.btnIncluirItem.Name = "btnIncluirItem";
            this.btnIncluirItem.Size = new System.Drawing.Size(185, 36);
            this.btnIncluirItem.TabIndex = 0;
            this.btnIncluirItem.Text = "Incluir Item (F12)";
            this.btnIncluirItem.UseVisualStyleBackColor = true;
            this.btnIncluirItem.Click += new System.EventHandler(this.BtnIncluirItem_Click);
            // 
            // btnEnviarPedido
            // 
            this.btnEnviarPedido.BackColor = System.Drawing.Color.White;
            this.btnEnviarPedido.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnEnviarPedido.ForeColor = System.Drawing.Color.Black;
            this.btnEnviarPedido.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnEnviarPedido.Location = new System.Drawing.Point(190, 0);
            this.btnEnviarPedido.Margin = new System.Windows.Forms.Padding(0);
            this.btnEnviarPedido.Name = "btnEnviarPedido";
            this.btnEnviarPedido.Size = new System.Drawing.Size(185, 36);
            this.btnEnviarPedido.TabIndex = 1;
            this.btnEnviarPedido.TabStop = false;
            this.btnEnviarPedido.Text = "Enviar Pedido (&E)";
            this.btnEnviarPedido.UseVisualStyleBackColor = true;
            // 
            // btnCancelarPedido
            // 
            this.btnCancelarPedido.BackColor = System.Drawing.Color.White;
            this.btnCancelarPedido.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancelarPedido.ForeColor = System.Drawing.Color.Black;
            this.btnCancelarPedido.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCancelarPedido.Location = new System.Drawing.Point(380, 0);
            this.btnCancelarPedido.Margin = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnCancelarPedido.Name = "btnCancelarPedido";
            this.btnCancelarPedido.Size = new System.Drawing.Size(185, 36);
            this.btnCancelarPedido.TabIndex = 2;
            this.btnCancelarPedido.TabStop = false;
            this.btnCancelarPedido.Text = "Cancelar Pedido (&C)";
            this.btnCancelarPedido.UseVisualStyleBackColor = true;
            // 
            // FrmAtendimentoMesaEfetuaPedido
            // 
            this.ClientSize = new System.Drawing.Size(924, 651);
            this.Controls.Add(this.pnlLayout);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FrmAtendimentoMesaEfetuaPedido";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmAtendimentoMesaEfetuaPedido_FormClosing);
            this.Shown += new System.EventHandler(this.FrmAtendimentoMesaEfetuaPedido_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmAtendimentoMesaEfetuaPedido_KeyDown);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlLayoutBase.ResumeLayout(false);
            this.pnlLayoutBase.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.pnlLayoutProduto.ResumeLayout(false);
            this.pnlLayoutProduto.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.pnlLayoutTopo.ResumeLayout(false);
            this.pnlLayoutTopo.PerformLayout();
            this.pnlVendedor.ResumeLayout(false);
            this.pnlVendedor.PerformLayout();
            this.pnlComanda.ResumeLayout(false);
            this.pnlComanda.PerformLayout();
            this.pnlAtendimentoItemFundo.ResumeLayout(false);
            this.pnlAtendimentoItemFundo.PerformLayout();
            this.pnlAtendimentoItem.ResumeLayout(false);
            this.pnlAtendimentoItem.PerformLayout();
            this.pnlTotalContent.ResumeLayout(false);
            this.pnlTotalContent.PerformLayout();
            this.pnlSubTotalInfo.ResumeLayout(false);
            this.pnlSubTotalInfo.PerformLayout();
            this.pnlDetalhe.ResumeLayout(false);
            this.pnlDetalhe.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgConsumidor)).EndInit();
            this.pnlGridAtendimentoItem.ResumeLayout(false);
            this.pnlBotoes.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.Label lblInstrucoes;
        private System.Windows.Forms.TableLayoutPanel pnlLayoutBase;
        private System.Windows.Forms.Panel pnlContent;
        private System.Windows.Forms.TableLayoutPanel pnlLayoutProduto;
        private System.Windows.Forms.Label lblProduto;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtProdutoDescricao;
        private Veltatec.Win.UI.Gui.Controls.SearchBox txtProduto;
        private System.Windows.Forms.TableLayoutPanel pnlLayoutTopo;
        private System.Windows.Forms.Label lblVendedor;
        private System.Windows.Forms.Label lblComanda;
        private System.Windows.Forms.TableLayoutPanel pnlVendedor;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtVendedorDescricao;
        private Veltatec.Win.UI.Gui.Controls.SearchBox txtVendedor;
        private System.Windows.Forms.TableLayoutPanel pnlComanda;
        private Veltatec.Win.UI.Gui.Controls.SearchBox txtComanda;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtComandaDescricao;
        private System.Windows.Forms.Panel pnlAtendimentoItemFundo;
        private System.Windows.Forms.TableLayoutPanel pnlAtendimentoItem;
        private System.Windows.Forms.TableLayoutPanel pnlTotalContent;
        private System.Windows.Forms.TableLayoutPanel pnlDetalhe;
        private RoundPictureBox imgConsumidor;
        private System.Windows.Forms.Label lblConsumidor;
        private System.Windows.Forms.Label lblDetalhe;
        private System.Windows.Forms.Label lblLocalizacao;
        private System.Windows.Forms.Panel pnlGridAtendimentoItem;
        private PelnoDex.PDV.Gui.Panels.GridPanel.UcGridPanelAtendimentoItem gridAtendimentoItem;
        private System.Windows.Forms.TableLayoutPanel pnlBotoes;
        private System.Windows.Forms.Button btnVoltar;
        private System.Windows.Forms.Button btnAcoes;
        private System.Windows.Forms.Button btnIncluirItem;
        private System.Windows.Forms.Button btnEnviarPedido;
        private System.Windows.Forms.Button btnCancelarPedido;
        private System.Windows.Forms.TableLayoutPanel pnlSubTotalInfo;
        private System.Windows.Forms.Label lblTotalItensInfo;
        private System.Windows.Forms.Label lblTotalItens;
        private System.Windows.Forms.Label lblTotalAtendimentoInfo;
        private System.Windows.Forms.Label lblTotalAtendimento;
        private System.Windows.Forms.Label lblTotalFaturamentosInfo;
        private System.Windows.Forms.Label lblTotalFaturamentos;
        private System.Windows.Forms.Label lblTotalPedido;
    }
}
