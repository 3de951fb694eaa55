/*
 * Implements a list tile that shows one product's id, an optional picture, its description, unit
 * and formatted price, and a clickable icon that toggles Favorito. The Favorito state lives in
 * imgFavorito.Tag, and the icon image mirrors it. A click on the icon flips the state, sets
 * SupressClick and raises FavoritarItem with the new value. Whether the picture is shown is
 * decided at construction, and a later null image hides the picture so the description fills the
 * space.
 */
using Veltatec.Base.Utils;
using Veltatec.Win.UI;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PelnoDex.PDV.Helpers;
using Veltatec.Win.UI.Gui.Forms;

namespace PelnoDex.PDV.Gui.UserControls.GridRow
{
    public class UcGridItemAtendimentoProduto : UcListItem
    {
        /// <summary>
        /// Raised after the flag has flipped; the sender is the clicked PictureBox, not this
        /// control.
        /// </summary>
        public event EventHandler<FavoritoEventArgs> FavoritarItem;

        private double id;
        private decimal valor;

        /// <summary>
        /// Set only by the parameterized constructor; with the parameterless one it stays false, so
        /// SetImagem never hides the picture.
        /// </summary>
        private readonly bool isMostrarFotoNoGrid;

        private IContainer components = null;
        private TableLayoutPanel pnlLayout;
        private PictureBox img;
        private Label lblDescricao;
        private Label lblValor;
        private Label lblId;
        private Label lblUnidade;
        private PictureBox imgFavorito;

        public double Id { get => id; set => SetId(value); }
        public Image Imagem { get => img.Image; set => SetImagem(value); }
        public string Descricao { get => lblDescricao.Text; set => lblDescricao.Text = value; }
        public PictureBoxSizeMode SizeMode { get => img.SizeMode; set => img.SizeMode = value; }
        public decimal Valor { get => valor; set => SetValor(value); }
        public string Unidade { get => lblUnidade.Text; set => lblUnidade.Text = value; }
        /// <summary>
        /// A plain stored flag that is not linked to img.
        /// </summary>
        public bool ContemImagem { get; set; }

        /// <summary>
        /// Backed by imgFavorito.Tag, which InitComponent initializes to false.
        /// </summary>
        public bool Favorito { get => GetFavorito(); set => SetFavorito(value); }

        /// <summary>
        /// this() builds the controls first. Without a photo, the height shrinks by the picture
        /// height, from 94 to 94 - 42 = 52 with the designer sizes, and the description fills the
        /// freed space.
        /// </summary>
        public UcGridItemAtendimentoProduto(bool isMostrarFotoNoGrid) : this()
        {
            this.isMostrarFotoNoGrid = isMostrarFotoNoGrid;
            img.Visible = isMostrarFotoNoGrid;
            if (!isMostrarFotoNoGrid)
            {
                Height -= img.Height;
                lblDescricao.Dock = DockStyle.Fill;
            }
        }

        public UcGridItemAtendimentoProduto()
        {
            InitializeComponent();
            InitComponent();
        }

        private void InitComponent()
        {
            FontSizeHelper.SetDefaultFontSize(this);

            Color TextColorBlack = Color.FromArgb(55, 55, 55);

            lblDescricao.Font = new Font(lblDescricao.Font.Name, 9, FontStyle.Bold);
            lblDescricao.ForeColor = TextColorBlack;

            lblUnidade.Font = new Font(lblUnidade.Font.Name, 9, FontStyle.Bold);
            lblUnidade.ForeColor = TextColorBlack;

            lblId.Font = new Font(lblId.Font.Name, 9, FontStyle.Bold);
            lblId.ForeColor = TextColorBlack;

            lblValor.Font = new Font(lblValor.Font.Name, 9.75f, FontStyle.Bold);
            lblValor.ForeColor = TextColorBlack;

            // The price label ends up with the theme's FontFeaturedColor.
            lblValor.ForeColor = Tema.FontFeaturedColor;

            imgFavorito.Image = Veltatec.Win.UI.Properties.Resources.ImgBtnFavoritoVazado;
            // The Tag must hold a bool, because GetFavorito unboxes it with a direct cast that
            // would throw on null.
            imgFavorito.Tag = false;
        }



        private void SetValor(decimal value)
        {
            valor = value;
            // The raw decimal is kept in valor, and the label shows the FormatCurrency text.
            lblValor.Text = FormaterUtils.FormatCurrency(value);
        }

        private void SetId(double value)
        {
            id = value;
            // double.ToString uses the current culture to format the id.
            lblId.Text = value.ToString();
        }

        private void SetImagem(Image value)
        {
            img.Image = value;
            // Only a null image with the photo enabled changes the layout; a non-null image is
            // just assigned.
            if (value == null && isMostrarFotoNoGrid)
            {
                img.BeginInvokeIfRequired(control => control.Visible = false);
                lblDescricao.BeginInvokeIfRequired(control => control.Dock = DockStyle.Fill);
            }
        }
        private void ImgFavorito_Click(object sender, EventArgs e)
        {
            // Sets the inherited SupressClick flag before toggling.
            SupressClick = true;
            OnFavoritarItem(sender, Id);
        }

        private void OnFavoritarItem(object sender, double id)
        {
            // Reads the current state from the sender's Tag. For example, false makes Favorito
            // true, switches to the filled image and raises the event with true.
            bool favorito = Convert.ToBoolean(((PictureBox)sender).Tag);
            Favorito = !favorito;
            FavoritarItem?.Invoke(sender, new FavoritoEventArgs { Id = id, Favorito = Favorito });
        }

        private bool GetFavorito()
        {
            return (bool)imgFavorito.Tag;
        }

        private void SetFavorito(bool value)
        {
            imgFavorito.Tag = value;
            imgFavorito.Image = value ? Veltatec.Win.UI.Properties.Resources.ImgBtnFavorito : Veltatec.Win.UI.Properties.Resources.ImgBtnFavoritoVazado;
        }

        /// <summary>
        /// The id is rendered through Convert.ToString.
        /// </summary>
        public override string ToString() => Convert.ToString(Id);

        /// <summary>
        /// Disposes the designer container, if any, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            pnlLayout = new TableLayoutPanel();
            imgFavorito = new PictureBox();
            img = new PictureBox();
            lblDescricao = new Label();
            lblValor = new Label();
            lblId = new Label();
            lblUnidade = new Label();
            pnlLayout.SuspendLayout();
            ((ISupportInitialize)imgFavorito).BeginInit();
            ((ISupportInitialize)img).BeginInit();
            SuspendLayout();
            // 
            // pnlLayout
            // 
            pnlLayout.ColumnCount = 3;
            pnlLayout.ColumnStyles.Add(new ColumnStyle());
            pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlLayout.ColumnStyles.Add(new ColumnStyle());
            pnlLayout.Controls.Add(imgFavorito, 2, 0);
            pnlLayout.Controls.Add(img, 0, 1);
            pnlLayout.Controls.Add(lblDescricao, 0, 2);
            pnlLayout.Controls.Add(lblValor, 1, 3);
            pnlLayout.Controls.Add(lblId, 0, 0);
            pnlLayout.Controls.Add(lblUnidade, 0, 3);
            pnlLayout.Dock = DockStyle.Fill;
            pnlLayout.Location = new Point(2, 2);
            pnlLayout.Margin = new Padding(0);
            pnlLayout.Name = "pnlLayout";
            pnlLayout.RowCount = 4;
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.Size = new Size(170, 90);
            pnlLayout.TabIndex = 1;
            // 
            // imgFavorito
            // 
            imgFavorito.Cursor = Cursors.Hand;
            imgFavorito.Dock = DockStyle.Right;
            imgFavorito.Location = new Point(145, 0);
            imgFavorito.Margin = new Padding(0);
            imgFavorito.Name = "imgFavorito";
            imgFavorito.Size = new Size(25, 15);
            imgFavorito.SizeMode = PictureBoxSizeMode.CenterImage;
            imgFavorito.TabIndex = 7;
            imgFavorito.TabStop = false;
            imgFavorito.Click += new EventHandler(ImgFavorito_Click);
            // 
            // img
            // 
            pnlLayout.SetColumnSpan(img, 3);
            img.Dock = DockStyle.Fill;
            img.Location = new Point(0, 15);
            img.Margin = new Padding(0);
            img.Name = "img";
            img.Size = new Size(170, 42);
            img.SizeMode = PictureBoxSizeMode.Zoom;
            img.TabIndex = 3;
            img.TabStop = false;
            // 
            // lblDescricao
            // 
            lblDescricao.AutoSize = true;
            pnlLayout.SetColumnSpan(lblDescricao, 3);
            lblDescricao.Dock = DockStyle.Bottom;
            lblDescricao.Location = new Point(1, 61);
            lblDescricao.Margin = new Padding(1);
            lblDescricao.Name = "lblDescricao";
            lblDescricao.Size = new Size(168, 13);
            lblDescricao.TabIndex = 1;
            lblDescricao.Text = "Descrição";
            lblDescricao.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblValor
            // 
            lblValor.AutoSize = true;
            pnlLayout.SetColumnSpan(lblValor, 2);
            lblValor.Dock = DockStyle.Bottom;
            lblValor.Location = new Point(26, 76);
            lblValor.Margin = new Padding(1);
            lblValor.Name = "lblValor";
            lblValor.Size = new Size(143, 13);
            lblValor.TabIndex = 3;
            lblValor.Text = "0,00";
            lblValor.TextAlign = ContentAlignment.TopRight;
            // 
            // lblId
            // 
            lblId.AutoSize = true;
            pnlLayout.SetColumnSpan(lblId, 2);
            lblId.Dock = DockStyle.Top;
            lblId.Location = new Point(1, 1);
            lblId.Margin = new Padding(1);
            lblId.Name = "lblId";
            lblId.Size = new Size(143, 13);
            lblId.TabIndex = 0;
            lblId.Text = "1";
            // 
            // lblUnidade
            // 
            lblUnidade.AutoSize = true;
            lblUnidade.Dock = DockStyle.Bottom;
            lblUnidade.Location = new Point(1, 76);
            lblUnidade.Margin = new Padding(1);
            lblUnidade.Name = "lblUnidade";
            lblUnidade.Size = new Size(23, 13);
            lblUnidade.TabIndex = 2;
            lblUnidade.Text = "UN";
            // 
            // UcGridItemAtendimentoProduto
            // 
            Controls.Add(pnlLayout);
            Name = "UcGridItemAtendimentoProduto";
            Padding = new Padding(2);
            Size = new Size(174, 94);
            pnlLayout.ResumeLayout(false);
            pnlLayout.PerformLayout();
            ((ISupportInitialize)imgFavorito).EndInit();
            ((ISupportInitialize)img).EndInit();
            ResumeLayout(false);
        }
    }
}
