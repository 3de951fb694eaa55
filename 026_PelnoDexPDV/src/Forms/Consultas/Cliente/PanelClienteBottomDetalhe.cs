/*
 * Shows four caption and value label pairs (address, district, postcode and town) in a two-row,
 * four-column table. The two value columns share the spare width 60/40. Values are written only
 * through the setters, which replace the label text. ClearAllFields blanks all four and is also
 * called once on construction, so the panel starts empty.
 */
using System.Drawing;
using System.Windows.Forms;
using PelnoDex.PDV.Helpers;

namespace PelnoDex.PDV.Forms.Consultas.Cliente
{
    /// <summary>
    /// Bottom of the customer lookup: the address of the customer on the current row.
    /// </summary>
    public class PanelClienteBottomDetalhe : UserControl
    {
        private TableLayoutPanel pnlLayout;
        private Label lblEnderecoTitle;
        private Label lblEndereco;
        private Label lblBairroTitle;
        private Label lblBairro;
        private Label lblCepTitle;
        private Label lblCep;
        private Label lblMunicipioTitle;
        private Label lblMunicipio;

        public PanelClienteBottomDetalhe()
        {
            InitializeComponent();

            FontSizeHelper.SetContentFontSize(this, FontStyle.Regular);
            BackColor = Color.WhiteSmoke;

            // Bold values are built from the adjusted font, so they come after SetContentFontSize.
            foreach (var label in new[] { lblEndereco, lblBairro, lblCep, lblMunicipio })
            {
                // Each bold font is derived from the label's current font, so it keeps the family
                // and size that SetContentFontSize left.
                label.Font = new Font(label.Font, FontStyle.Bold);
            }

            // Clearing here replaces anything set during construction, so the panel always opens
            // with blank values.
            ClearAllFields();
        }

        public void SetEndereco(string value) => lblEndereco.Text = value;

        public void SetBairro(string value) => lblBairro.Text = value;

        public void SetCep(string value) => lblCep.Text = value;

        public void SetMunicipio(string value) => lblMunicipio.Text = value;

        public void ClearAllFields()
        {
            SetEndereco(string.Empty);
            SetBairro(string.Empty);
            SetCep(string.Empty);
            SetMunicipio(string.Empty);
        }

        private void InitializeComponent()
        {
            pnlLayout = new TableLayoutPanel();
            lblEnderecoTitle = NewLabel("Endereço:");
            lblEndereco = NewLabel(string.Empty);
            lblBairroTitle = NewLabel("Bairro:");
            lblBairro = NewLabel(string.Empty);
            lblCepTitle = NewLabel("CEP:");
            lblCep = NewLabel(string.Empty);
            lblMunicipioTitle = NewLabel("Município:");
            lblMunicipio = NewLabel(string.Empty);

            pnlLayout.SuspendLayout();
            SuspendLayout();

            pnlLayout.AutoSize = true;
            pnlLayout.ColumnCount = 4;
            pnlLayout.ColumnStyles.Add(new ColumnStyle());
            pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 60F));
            pnlLayout.ColumnStyles.Add(new ColumnStyle());
            pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40F));
            pnlLayout.RowCount = 2;
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.Controls.Add(lblEnderecoTitle, 0, 0);
            pnlLayout.Controls.Add(lblEndereco, 1, 0);
            pnlLayout.Controls.Add(lblBairroTitle, 2, 0);
            pnlLayout.Controls.Add(lblBairro, 3, 0);
            pnlLayout.Controls.Add(lblMunicipioTitle, 0, 1);
            pnlLayout.Controls.Add(lblMunicipio, 1, 1);
            pnlLayout.Controls.Add(lblCepTitle, 2, 1);
            pnlLayout.Controls.Add(lblCep, 3, 1);
            pnlLayout.Dock = DockStyle.Fill;
            pnlLayout.Name = "pnlLayout";

            Controls.Add(pnlLayout);
            Name = "PanelClienteBottomDetalhe";
            Size = new Size(700, 50);

            pnlLayout.ResumeLayout(false);
            pnlLayout.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Every label auto-sizes and is anchored only to the left, so in its table cell it sits at
        /// the left edge, centred vertically.
        /// </summary>
        private static Label NewLabel(string text)
        {
            return new Label
            {
                AutoSize = true,
                Anchor = AnchorStyles.Left,
                Text = text
            };
        }
    }
}
