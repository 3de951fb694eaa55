/*
 * Lets the operator choose between Pix and TEF for a Pix payment through two buttons bound to
 * NumPad1 and NumPad2. Every click records the option in form preferences. On the next display the
 * recorded option decides which button receives focus.
 */
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;
using System;
using Veltatec.Base.Utils;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Pagamento
{
    public class FrmSelecionaMeioPagamentoPix : FrmSelecionaOpcaoPorBotoes<MenuPagamentoItemEnum?>
    {
        private const string TIPO_MEIO_PAGAMENTO_PIX_SECTION = "TipoMeioPagamentoPix";

        /// <summary>
        /// Delegates to SelecionarMeioPagamentoCartao with the main form as owner.
        /// </summary>
        public static bool SelecionarMeioPagamento(out MenuPagamentoItemEnum? meioPagamentoCartaoTipo)
        {
            return SelecionarMeioPagamentoCartao(Global.FrmMain, out meioPagamentoCartaoTipo);
        }

        public static bool SelecionarMeioPagamentoCartao(IWin32Window owner, out MenuPagamentoItemEnum? meioPagamentoPixTipo)
        {
            // Reset first so a cancelled dialog reports null and a false return.
            meioPagamentoPixTipo = null;

            using (var frm = new FrmSelecionaMeioPagamentoPix())
            {
                var dialogResult = frm.ShowDialog(owner);
                if (dialogResult == DialogResult.OK)
                {
                    meioPagamentoPixTipo = frm.Result;
                }
            }

            return meioPagamentoPixTipo.HasValue;
        }

        public FrmSelecionaMeioPagamentoPix()
            : base()
        {
            this.Title = "Pagamento com Pix";

            // Shown builds the buttons; ButtonClick persists the selection.
            this.Shown += Frm_Shown;
            this.ButtonClick += GravaTipoMeioPagamento;
        }

        private void Frm_Shown(object sender, EventArgs e)
        {
            try
            {
                MontarTela(OnMontarTela);

                MenuPagamentoItemEnum ultimoMeioPag = LerTipoMeioPagamento();
                // A stored or default Pix focuses button 0. Any other stored value focuses button
                // 1, which is Tef because of the AddButton order.
                if (ultimoMeioPag == MenuPagamentoItemEnum.Pix)
                {
                    GetButton(0).Focus();
                }
                else
                {
                    GetButton(1).Focus();
                }
            }
            catch (Exception exc)
            {
                this.ShowError(exc);
            }
        }

        private void GravaTipoMeioPagamento(MenuPagamentoItemEnum? tipo)
        {
            // Writes the clicked option as a string under the Pix section, keeping it apart from
            // the card dialog's stored value.
            AppConfig.FormPreferences.WriteValue(this, TIPO_MEIO_PAGAMENTO_PIX_SECTION, tipo.GetValueAsString());
        }

        private void OnMontarTela()
        {
            AddButton(MenuPagamentoItemEnum.Pix, Keys.NumPad1);
            AddButton(MenuPagamentoItemEnum.Tef, Keys.NumPad2);
        }
        private MenuPagamentoItemEnum LerTipoMeioPagamento()
        {
            // Falls back to Pix when no value has been saved yet.
            return AppConfig.FormPreferences.ReadValue(this, TIPO_MEIO_PAGAMENTO_PIX_SECTION, MenuPagamentoItemEnum.Pix);
        }
    }

}
