/*
 * Asks for the buyer's name, and for a plain sale also a phone number, in a modal confirm dialog.
 * Each static entry point builds the form through the private constructor and, after OK, reads
 * back the trimmed name and the raw phone text. The constructor sets the title, the focused field
 * and the starting values, and hides the phone row for pre-sales and gourmet service. When focus
 * leaves the phone field, the phone is formatted and buyers are looked up by it, which can fill
 * the name. oldText remembers a phone already handled so the lookup can be skipped.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Forms.Consultas.Cliente;
using PelnoDex.PDV.Forms.Consultas.Venda;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;

using Veltatec.Base.Utils;
using Veltatec.Win.UI.Utils;

namespace PelnoDex.PDV.Forms.Venda
{
	public class FrmIdentificaComprador : FrmDialogConfirm
	{
		/// <summary>
		/// Phone that needs no new lookup while the name is filled: the initial phone for a sale,
		/// or the last phone resolved through the selection list.
		/// </summary>
		private string oldText;

		private TableLayoutPanel pnlLayout;
		private Label lblComprador;
		private Veltatec.Util.Lib.Windows.Controls.PTextBox txtComprador;
		private Veltatec.Util.Lib.Windows.Controls.PTextBox txtFone;
		private Label lblFone;

		private System.ComponentModel.IContainer components = null;


        #region Métodos Estaticos

        private enum TipoComprador
		{
            Venda,

			[System.ComponentModel.Description("Pré-Venda")]
			PreVendaGerada,

			[System.ComponentModel.Description("Atendimento")]
			AtendimentoGourmet
		}

        /// <summary>
        /// Returns true when either value is non-empty. Because Confirm requires a name, an OK
        /// result always carries a name here.
        /// </summary>
        public static bool IdentificarCompradorVenda(IWin32Window owner, VendaVO venda, out string comprador, out string compradorFone)
		{
			comprador = null;
			compradorFone = null;

			using (var frm = new FrmIdentificaComprador(TipoComprador.Venda, venda.Comprador, venda.CompradorFone))
            {
                var frmResult = frm.ShowDialog(owner);

				if (frmResult == DialogResult.OK)
				{
					comprador = frm.Comprador;
					compradorFone = frm.CompradorFone;

					return !(string.IsNullOrEmpty(comprador) && string.IsNullOrEmpty(compradorFone));
				}
			}

			return false;
		}


        public static bool IdentificarCompradorAtendimentoGourmet(AtendimentoTempVO atendimento, out string comprador)
		{
			return IdentificarCompradorAtendimentoGourmet(Global.FrmMain, atendimento, out comprador);
        }
		
        /// <summary>
        /// Hands the name back only on OK. Cancel, relabelled Ignorar, returns false with comprador
        /// null.
        /// </summary>
        public static bool IdentificarCompradorAtendimentoGourmet(IWin32Window owner, AtendimentoTempVO atendimento, out string comprador)
		{
			comprador = null;

			using (var frm = new FrmIdentificaComprador(TipoComprador.AtendimentoGourmet, atendimento.Comprador))
			{
                var frmResult = frm.ShowDialog(owner);

				if (frmResult == DialogResult.OK)
				{
					comprador = frm.Comprador;
					return !(string.IsNullOrEmpty(comprador));
				}
			}

			return false;
		}

        public static bool IdentificarCompradorPreVendaGerada(IWin32Window owner, VendaVO venda, out string comprador)
        {
            comprador = null;

            using (var frm = new FrmIdentificaComprador(TipoComprador.PreVendaGerada, venda.Comprador))
            {
                var frmResult = frm.ShowDialog(owner);

                if (frmResult == DialogResult.OK)
                {
                    comprador = frm.Comprador;
                    return !string.IsNullOrEmpty(comprador);
                }
            }

            return false;
        }


        #endregion
		#region Getters/Setters
		/// <summary>
		/// Trimmed, so a name of only spaces comes back empty and makes the entry points return
		/// false.
		/// </summary>
		private string Comprador => txtComprador.Text.Trim();

		private string CompradorFone => txtFone.Text;

        #endregion
        #region Construtores 

        public FrmIdentificaComprador()
		{
			this.InitializeComponent();
			this.InitComponent();
		}

		private FrmIdentificaComprador(TipoComprador tipoComprador, string comprador) : this(tipoComprador, comprador, null)
		{
        }

		/// <summary>
		/// Only the sale path shows the phone field, focuses it and fills it. The other types hide
		/// both phone controls and focus the name.
		/// </summary>
		private FrmIdentificaComprador(TipoComprador tipoComprador, string comprador, string compradorFone) : this()
		{
			this.Title = $"Identificação de comprador - {tipoComprador.Description()}";

			switch (tipoComprador)
			{
				case TipoComprador.PreVendaGerada:
				case TipoComprador.AtendimentoGourmet:
					this.ActiveControl = this.txtComprador;
					this.txtComprador.Text = comprador;
                    this.lblFone.EsconderControle();
                    this.txtFone.EsconderControle();
                    break;

				default:
					this.ActiveControl = this.txtFone;
					this.txtComprador.Text = comprador;
					this.txtFone.Text = compradorFone;
					this.oldText = compradorFone;
					break;
			}
		}

        #endregion


        #region Métodos

        private void InitComponent()
        {
            pnlLayout.Font = new System.Drawing.Font(Font.Name, FONT_SIZE_LARGE, System.Drawing.FontStyle.Regular);
            ControlUtils.SetAutoSizeModelWhithAllParents(pnlLayout, AutoSizeMode.GrowAndShrink);

            BtnConfirmar.Click += BtnConfirmar_Click;
            BtnCancelar.Text = "&Ignorar";
        }
        #endregion
        #region Eventos

        private void BtnConfirmar_Click(object sender, EventArgs e)
		{
			try
			{
				if (PdvControlUtils.IsEmpty(txtComprador, lblComprador))
				{
					return;
				}

				// Define que a tela retorna sucesso.
				this.DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}

		private void TxtComprador_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				// Enter in the name field confirms the dialog and is marked handled, so it does
				// not go on to its default handling.
				if (e.KeyCode == Keys.Return)
				{
					e.Handled = true;
					BtnConfirmar.PerformClick();
				}
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}

		private void TxtFone_Leave(object sender, EventArgs e)
		{
			try
			{
				var txtFone = (Veltatec.Util.Lib.Windows.Controls.PTextBox)sender;
				txtFone.MascararFone();
				PdvControlUtils.CompletaFone(txtFone);

				string fone = txtFone.Text;

				// Two characters or fewer are treated as no phone, and no lookup is made.
				if (fone.Length <= 2)
				{
					return;
				}

				// The same phone is looked up again only when the name field is blank.
				if (fone == oldText)
				{
					if (txtComprador.Text.Length > 0)
					{
						return;
                    }
				}

                var compradors = RunTask($"Obtendo comprador por {txtFone.Text}", () => ClienteHelper.ReceiveAndGetClienteCompradoresPorFone(fone), 0.5);

				if (compradors == null || compradors.Count == 0)
				{
					return;
				}
				
                // One match fills the name at once. Several matches go to a selection list, and
                // cancelling it leaves the name as it was.
                if (compradors.Count == 1)
				{
					txtComprador.Text = compradors.FirstOrDefault()?.Nome;
					txtComprador.SelectAll();
					return;
				}

				string nomeComprador;

				if (FrmCompradorSelecionaItemList.SelecionarComprador(this, fone, compradors, out nomeComprador))
				{
					txtComprador.Text = nomeComprador;
                }

				txtComprador.SelectAll();
				oldText = fone;
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}
        #endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.pnlLayout = new TableLayoutPanel();
			this.lblComprador = new Label();
			this.txtComprador = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
			this.txtFone = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
			this.lblFone = new Label();
			this.pnlMain.SuspendLayout();
			this.pnlContent.SuspendLayout();
			this.pnlLayout.SuspendLayout();
			this.SuspendLayout();

			this.pnlMain.Size = new System.Drawing.Size(518, 200);

			this.titleBar.Size = new System.Drawing.Size(518, 32);

			this.pnlContent.Controls.Add(this.pnlLayout);
			this.pnlContent.Size = new System.Drawing.Size(518, 112);

			this.bottomBar.Location = new System.Drawing.Point(0, 144);
			this.bottomBar.Size = new System.Drawing.Size(518, 56);

			this.pnlLayout.ColumnCount = 2;
			this.pnlLayout.ColumnStyles.Add(new ColumnStyle());
			this.pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.pnlLayout.Controls.Add(this.lblComprador, 0, 1);
			this.pnlLayout.Controls.Add(this.txtComprador, 1, 1);
			this.pnlLayout.Controls.Add(this.txtFone, 1, 0);
			this.pnlLayout.Controls.Add(this.lblFone, 0, 0);
			this.pnlLayout.Dock = DockStyle.Fill;
			this.pnlLayout.Location = new System.Drawing.Point(10, 10);
			this.pnlLayout.Margin = new Padding(0);
			this.pnlLayout.Name = "pnlLayout";
			this.pnlLayout.Padding = new Padding(0, 10, 0, 10);
			this.pnlLayout.RowCount = 3;
			this.pnlLayout.RowStyles.Add(new RowStyle());
			this.pnlLayout.RowStyles.Add(new RowStyle());
			this.pnlLayout.RowStyles.Add(new RowStyle());
			this.pnlLayout.Size = new System.Drawing.Size(498, 92);
			this.pnlLayout.TabIndex = 2;

			this.lblComprador.AutoSize = true;
			this.lblComprador.Dock = DockStyle.Fill;
			this.lblComprador.Location = new System.Drawing.Point(1, 39);
			this.lblComprador.Margin = new Padding(1);
			this.lblComprador.Name = "lblComprador";
			this.lblComprador.Size = new System.Drawing.Size(80, 26);
			this.lblComprador.TabIndex = 1;
			this.lblComprador.Text = "Comprador:";
			this.lblComprador.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

			this.txtComprador.BorderColor = System.Drawing.Color.Silver;
			this.txtComprador.BorderStyle = BorderStyle.FixedSingle;
			this.txtComprador.BorderWidth = 1;
			this.txtComprador.ColorEnabled = System.Drawing.SystemColors.Window;
			this.txtComprador.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
			this.txtComprador.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
			this.txtComprador.DataType = Veltatec.Base.Enums.DataType.String;
			this.txtComprador.Decimals = 2;
			this.txtComprador.Dock = DockStyle.Fill;
			this.txtComprador.IsEnterTab = true;
			this.txtComprador.IsRequired = false;
			this.txtComprador.IsSelctAllOnEnter = true;
			this.txtComprador.Location = new System.Drawing.Point(85, 41);
			this.txtComprador.Name = "txtComprador";
			this.txtComprador.Size = new System.Drawing.Size(410, 22);
			this.txtComprador.TabIndex = 3;
			this.txtComprador.TextMaxLength = 0;
			this.txtComprador.KeyDown += new KeyEventHandler(this.TxtComprador_KeyDown);

			this.txtFone.BorderColor = System.Drawing.Color.Silver;
			this.txtFone.BorderStyle = BorderStyle.FixedSingle;
			this.txtFone.BorderWidth = 1;
			this.txtFone.ColorEnabled = System.Drawing.SystemColors.Window;
			this.txtFone.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
			this.txtFone.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
			this.txtFone.DataType = Veltatec.Base.Enums.DataType.String;
			this.txtFone.Decimals = 2;
			this.txtFone.IsEnterTab = true;
			this.txtFone.IsRequired = false;
			this.txtFone.IsSelctAllOnEnter = true;
			this.txtFone.Location = new System.Drawing.Point(85, 13);
			this.txtFone.Name = "txtFone";
			this.txtFone.Size = new System.Drawing.Size(190, 22);
			this.txtFone.TabIndex = 2;
			this.txtFone.TextMaxLength = 0;
			this.txtFone.Leave += new EventHandler(this.TxtFone_Leave);

			this.lblFone.AutoSize = true;
			this.lblFone.Dock = DockStyle.Fill;
			this.lblFone.Location = new System.Drawing.Point(1, 11);
			this.lblFone.Margin = new Padding(1);
			this.lblFone.Name = "lblFone";
			this.lblFone.Size = new System.Drawing.Size(80, 26);
			this.lblFone.TabIndex = 0;
			this.lblFone.Text = "Fone:";
			this.lblFone.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

			this.ClientSize = new System.Drawing.Size(520, 202);
			this.Name = "FrmIdentificaComprador";
			this.pnlMain.ResumeLayout(false);
			this.pnlMain.PerformLayout();
			this.pnlContent.ResumeLayout(false);
			this.pnlLayout.ResumeLayout(false);
			this.pnlLayout.PerformLayout();
			this.ResumeLayout(false);
		}
    }
}
