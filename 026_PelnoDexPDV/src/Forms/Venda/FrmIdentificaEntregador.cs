/*
 * Shows a modal dialog where the operator picks a delivery person through a search box, optionally
 * preloaded with the current one, and hands the chosen entity back to the caller.
 * SelecionarEntregador builds the form, the constructor preloads the entity, and InitComponent
 * wires the search box and the confirm button. Filling the search box triggers the confirm click
 * at once. The click closes the dialog with OK only when the field is not empty, and the entity is
 * read from the search box before the form is disposed.
 */
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using System;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Venda
{
    public partial class FrmIdentificaEntregador : PelnoDex.PDV.Gui.Forms.FrmDialogConfirm
    {
        #region Controles

        private TableLayoutPanel pnlLayout;

        private Label lblEntregador;
        private TableLayoutPanel pnlEntregador;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtEntregadorDescricao;
        private Veltatec.Win.UI.Gui.Controls.SearchBox txtEntregador;

        #endregion
        #region Propriedades

        /// <summary>
        /// Entregador informado na janela
        /// </summary>
        private EntregadorVO EntregadorResult => txtEntregador.GetEntity<EntregadorVO>();

        #endregion
        #region Construtores

        /// <summary>
        /// Método chamado para identificar o entregador
        /// </summary>
        /// <param name="entregadorAtual">Entregador do cupom atual</param>
        /// <param name="entregadorResult">Entregador selecionado pelo operador</param>
        /// <returns>
        /// Verdadeiro se um entregador foi selecionado pelo operador
        /// </returns>
        public static bool SelecionarEntregador(EntregadorVO entregadorAtual, out EntregadorVO entregadorResult)
        {
            // Cleared first so every path that is not OK, such as cancelling or closing the
            // window, returns false with a null result.
            entregadorResult = null;

            using (var frm = new FrmIdentificaEntregador(entregadorAtual))
            {
                if (frm.ShowDialog(Global.FrmMain) == DialogResult.OK)
                    entregadorResult = frm.EntregadorResult;

                // An OK result whose search box yields no entity still returns false.
                return entregadorResult != null;
            }
        }
        /// <summary>
        /// Construtor
        /// </summary>
        public FrmIdentificaEntregador()
        {
            InitializeComponent();
            InitComponent();
        }
        /// <summary>
        /// Construtor com entregador inicial informado
        /// </summary>
        public FrmIdentificaEntregador(EntregadorVO entregadorAtual) : this()
        {
            // The null-conditional comparison is false both for a null entregador and for an Id of
            // zero or less, so only a positive Id is loaded.
            if (entregadorAtual?.Id > 0)
                txtEntregador.LoadEntity(entregadorAtual.Id);
        }

        #endregion
        #region Métodos

        private void InitComponent()
        {
            Title = "Entregador";
            ActiveControl = txtEntregador;
            pnlLayout.Font = new System.Drawing.Font(Font.Name, FONT_SIZE_LARGE, System.Drawing.FontStyle.Regular);

            Veltatec.Win.UI.Utils.ControlUtils.SetAutoSizeModelWhithAllParents(pnlLayout, AutoSizeMode.GrowAndShrink);

            // Configures the search box for EntregadorVO entities, looked up through
            // FrmEntregador, with their text shown in the disabled description box.
            txtEntregador.EntityType = typeof(EntregadorVO);
            txtEntregador.FormSearchType = typeof(Consultas.Entregador.FrmEntregador);
            txtEntregador.DefaultTextControl = txtEntregadorDescricao;
            txtEntregador.FillEntity += TxtEntregador_FillEntity;

            BtnConfirmar.Click += BtnConfirmar_Click;
        }

        private void TxtEntregador_FillEntity(object sender, Veltatec.Win.UI.Args.SearchBoxFillEntityEventArgs e)
        {
            // Confirming as soon as an entity is filled lets one selection close the dialog
            // without an extra click; if that throws, the search box entity is cleared and keeps
            // focus.
            try
            {
                BtnConfirmar.Focus();
                BtnConfirmar.PerformClick();
            }
            catch
            {
                Veltatec.Win.UI.Gui.Controls.SearchBox.TryClearEntityWhitFocus(sender);
                return;
            }
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                // Leaves the dialog open when the search box is empty; otherwise setting
                // DialogResult closes the modal dialog.
                if (PdvControlUtils.IsEmpty(txtEntregador, lblEntregador))
                {
                    return;
                }

                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        #endregion
    }
}
