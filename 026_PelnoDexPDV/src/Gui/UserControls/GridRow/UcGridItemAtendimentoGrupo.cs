/*
 * Displays one selectable list tile: an optional picture above a bold description, plus a numeric
 * Id that ToString returns as text. The constructor that takes a flag first runs the parameterless
 * one, which builds the designer layout and applies fonts. It then decides whether the picture row
 * is shown at all. Setting Imagem to null while pictures are enabled shrinks the tile to its
 * description alone.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Helpers;

namespace PelnoDex.PDV.Gui.UserControls.GridRow
{
    public class UcGridItemAtendimentoGrupo : Veltatec.Win.UI.Gui.Controls.UcListItem
    {
        /// <summary>
        /// Fixed at construction. SetImagem reads it so that a missing image only collapses the
        /// layout when the picture row was shown in the first place.
        /// </summary>
        private readonly bool isMostrarFotoNoGrid;

        public double Id { get; set; }
        public Image Imagem
        {
            get => img.Image;
            set => SetImagem(value);
        }
        public string Descricao
        {
            get => lblDescricao.Text;
            set => lblDescricao.Text = value;
        }

        public UcGridItemAtendimentoGrupo(bool isMostrarFotoNoGrid) : this()
        {
            this.isMostrarFotoNoGrid = isMostrarFotoNoGrid;

            img.Visible = isMostrarFotoNoGrid;
            if (!isMostrarFotoNoGrid)
            {
                // Replaces the picture's height with two label heights; with the designer sizes,
                // 61 - 42 + 2 × 13 gives 45.
                Height = Height - img.Height + lblDescricao.Height * 2;
                lblDescricao.Dock = DockStyle.Fill;
            }
        }

        #region components

        private IContainer components = null;

        private TableLayoutPanel pnlLayout;
        private Label lblDescricao;
        private PictureBox img;

        #endregion

        #region constructors and initializers

        public UcGridItemAtendimentoGrupo()
        {
            InitializeComponent();
            InitComponent();
        }

        private void InitComponent()
        {
            FontSizeHelper.SetDefaultFontSize(this, FontStyle.Regular);
            lblDescricao.Font = new Font(lblDescricao.Font.Name, lblDescricao.Font.Size, FontStyle.Bold);
            lblDescricao.ForeColor = Color.FromArgb(55, 55, 55);
        }

        private void SetImagem(Image value)
        {
            img.Image = value;
            if (value == null && isMostrarFotoNoGrid)
            {
                // Nothing here turns the picture back on, so it stays hidden even if a non-null
                // image is set later.
                img.BeginInvokeIfRequired(control => control.Visible = false);
                lblDescricao.BeginInvokeIfRequired(control => control.Dock = DockStyle.Fill);
            }
        }

        public override string ToString() => Convert.ToString(Id);

        #endregion

        #region default methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.img = new System.Windows.Forms.PictureBox();
            this.lblDescricao = new System.Windows.Forms.Label();
            this.pnlLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.img)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.img, 0, 0);
            this.pnlLayout.Controls.Add(this.lblDescricao, 0, 1);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(2, 2);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 2;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Size = new System.Drawing.Size(170, 57);
            this.pnlLayout.TabIndex = 0;
            // 
            // img
            // 
            this.img.Dock = System.Windows.Forms.DockStyle.Fill;
            this.img.Location = new System.Drawing.Point(0, 0);
            this.img.Margin = new System.Windows.Forms.Padding(0);
            this.img.Name = "img";
            this.img.Size = new System.Drawing.Size(170, 42);
            this.img.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.img.TabIndex = 3;
            this.img.TabStop = false;
            // 
            // lblDescricao
            // 
            this.lblDescricao.AutoSize = true;
            this.lblDescricao.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblDescricao.Location = new System.Drawing.Point(1, 43);
            this.lblDescricao.Margin = new System.Windows.Forms.Padding(1);
            this.lblDescricao.Name = "lblDescricao";
            this.lblDescricao.Size = new System.Drawing.Size(168, 13);
            this.lblDescricao.TabIndex = 1;
            this.lblDescricao.Text = "Descrição";
            this.lblDescricao.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // UcGridItemAtendimentoGrupo
            // 
            this.Controls.Add(this.pnlLayout);
            this.Name = "UcGridItemAtendimentoGrupo";
            this.Padding = new System.Windows.Forms.Padding(2);
            this.Size = new System.Drawing.Size(174, 61);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.img)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
        #endregion
    }
}
