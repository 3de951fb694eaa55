/*
 * Shows a modal choice between two sale finalization types, each bound to a numpad key, and
 * returns the one the operator picks. The static entry point opens the dialog. When the dialog is
 * shown, the shared button base builds the buttons and focus goes to a suggested option. Each
 * button click saves the chosen type as a per-form preference, so the next opening suggests it
 * again. A sale that is already of the open-tab type always gets that option focused, whatever was
 * saved.
 */
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Gui.Forms;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Veltatec.Base.Utils;

namespace PelnoDex.PDV.Forms.Venda
{
    public class FrmSelecionaFinalizacaoTipo : FrmSelecionaOpcaoPorBotoes<VendaTipoEnum?>
    {
        /// <summary>
        /// The sale being finalized. Only its Tipo is read, to pick which button starts focused.
        /// </summary>
        private readonly VendaVO venda;
        /// <summary>
        /// Preference key under which the last chosen type is saved and read back.
        /// </summary>
        private const string TIPO_VENDA_SECTION = "TipoVenda";

        /// <summary>
        /// formulario para selecionar a finalizacao da venda
        /// </summary>     
        /// <param name="owner"></param>
        /// <param name="venda"></param>
        /// <param name="vendaTipo"></param>
        /// <returns></returns>
        public static bool SelecionarFinalizacao(IWin32Window owner, VendaVO venda, out VendaTipoEnum? vendaTipo)
        {
            vendaTipo = null;

            // The form is disposed when the block ends, but Result is read inside the block while
            // the form still exists.
            using (FrmSelecionaFinalizacaoTipo frm = new FrmSelecionaFinalizacaoTipo(venda))
            {
                DialogResult result = frm.ShowDialog(owner);

                if (result == DialogResult.OK)
                {
                    vendaTipo = frm.Result;
                }
            }

            // True only when the dialog closed with OK and a non-null type, so callers can rely on
            // vendaTipo having a value when this returns true.
            return vendaTipo != null;
        }

        #region ==================================================== CONSTRUTOR

        public FrmSelecionaFinalizacaoTipo()
        {
            InitializeComponent();
            InitComponent();
        }

        public FrmSelecionaFinalizacaoTipo(VendaVO venda) : this()
        {
            this.venda = venda;
        }

        #region ====================================================== CONFIGS

        private void InitComponent()
        {
            this.Title = "Finalização da Venda";
            this.Shown += Frm_Shown;
            // Each button click saves its type before the base class closes the dialog with it.
            this.ButtonClick += GravaTipoVenda;
        }

        private void OnMontarTela()
        {
            AddButton(VendaTipoEnum.Vista, Keys.NumPad1);
            AddButton(VendaTipoEnum.ComandaAberta, Keys.NumPad2);
        }

        #endregion

        #region ================================================= OPERAÇÕES

        private void Frm_Shown(object sender, EventArgs e)
        {
            try
            {
                // Buttons are built only once the form is shown, so GetButton below is valid only
                // after this call.
                this.MontarTela(OnMontarTela);

                VendaTipoEnum vendaTipo = LerTipoVenda(venda);

                // Index 0 is paired with Vista and index 1 with ComandaAberta, matching the order
                // of the AddButton calls in OnMontarTela. Reordering those calls changes which
                // option gets focus.
                if (VendaTipoEnum.Vista == vendaTipo)
                {
                    GetButton(0).Focus();
                }
                else
                {
                    GetButton(1).Focus();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        void GravaTipoVenda(VendaTipoEnum? tipo)
        {
            AppConfig.FormPreferences.WriteValue(this, TIPO_VENDA_SECTION, EnumUtils.GetValueAsString(tipo));
        }


        VendaTipoEnum LerTipoVenda(VendaVO venda)
        {
            // An open-tab sale keeps its own type and skips the saved preference. Any other type
            // falls back to the last saved choice, or to Vista if nothing is saved yet.
            if (VendaTipoEnum.ComandaAberta == venda.Tipo)
            {
                return venda.Tipo;
            }

            return AppConfig.FormPreferences.ReadValue(this, TIPO_VENDA_SECTION, VendaTipoEnum.Vista);
        }

        #endregion

        #endregion

        #region ===================================================== DESIGN

        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
