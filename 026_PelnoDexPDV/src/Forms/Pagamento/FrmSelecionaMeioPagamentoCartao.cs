/*
 * Asks whether a card payment goes through the plain card option or TEF, using two buttons bound
 * to NumPad1 and NumPad2. Each button click stores the chosen type in the form's preferences. When
 * the form is shown again, the stored value decides which button gets focus, so Enter repeats the
 * last choice.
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
    public class FrmSelecionaMeioPagamentoCartao : FrmSelecionaOpcaoPorBotoes<MenuPagamentoItemEnum?>
    {
        private const string TIPO_MEIO_PAGAMENTO_CARTAO_SECTION = "TipoMeioPagamentoCartao";
        public static bool SelecionarMeioPagamento(out MenuPagamentoItemEnum? meioPagamentoCartaoTipo)
        {
            // Same as the owner overload, with the main form as owner.
            return SelecionarMeioPagamentoCartao(Global.FrmMain, out meioPagamentoCartaoTipo);
        }

        public static bool SelecionarMeioPagamentoCartao(IWin32Window owner, out MenuPagamentoItemEnum? meioPagamentoCartaoTipo)
        {
            meioPagamentoCartaoTipo = null;

            using (var frm = new FrmSelecionaMeioPagamentoCartao())
            {
                var dialogResult = frm.ShowDialog(owner);
                if (dialogResult == DialogResult.OK)
                {
                    // Result is nullable, so an OK with no value still leads to a false return.
                    meioPagamentoCartaoTipo = frm.Result;
                }
            }

            return meioPagamentoCartaoTipo.HasValue;
        }

        public FrmSelecionaMeioPagamentoCartao()
            : base()
        {
            this.Title = "Pagamento com Cartão";

            this.Shown += Frm_Shown;
            // Saves whichever option is clicked, so the next opening can preselect it.
            this.ButtonClick += GravaTipoMeioPagamento;
        }

        private void Frm_Shown(object sender, EventArgs e)
        {
            try
            {
                // Buttons are built on Shown, and their indexes follow the AddButton order: 0 is
                // Cartao and 1 is Tef.
                MontarTela(OnMontarTela);
                // With nothing stored, the default Cartao is used, which focuses button 0. A
                // stored Tef focuses button 1.
                MenuPagamentoItemEnum ultimoMeioPagamento = LerTipoMeioPagamento();
                if (ultimoMeioPagamento == MenuPagamentoItemEnum.Cartao)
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

        private void OnMontarTela()
        {
            AddButton(MenuPagamentoItemEnum.Cartao, Keys.NumPad1);
            AddButton(MenuPagamentoItemEnum.Tef, Keys.NumPad2);
        }

        private void GravaTipoMeioPagamento(MenuPagamentoItemEnum? tipo)
        {
            // Stored under a fixed section name scoped to this form, the same one
            // LerTipoMeioPagamento reads.
            AppConfig.FormPreferences.WriteValue(this, TIPO_MEIO_PAGAMENTO_CARTAO_SECTION, tipo.GetValueAsString());
        }

        private MenuPagamentoItemEnum LerTipoMeioPagamento()
        {
            return AppConfig.FormPreferences.ReadValue(this, TIPO_MEIO_PAGAMENTO_CARTAO_SECTION, MenuPagamentoItemEnum.Cartao);
        }
    }

}
