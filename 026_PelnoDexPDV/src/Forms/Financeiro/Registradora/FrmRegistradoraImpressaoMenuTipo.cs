/*
 * Shows a modal list of print types and returns the one the user picked. The static
 * SelecionarTipoImpressao opens the form over the main window and reads the selected item only
 * when the dialog closes with OK. The Shown handler fills the list from the enum values, dropping
 * the two partial types when the fuelling setting is off. The showDialog output comes from a
 * setting and does not depend on what the user chose.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;
using System;
using System.Linq;

namespace PelnoDex.PDV.Forms.Financeiro.Registradora
{
    public partial class FrmRegistradoraImpressaoMenuTipo : FrmSelecionaOpcao
    {
        /// <summary>
        /// Reads the selected list item as the enum, and is read only after the dialog returned OK.
        /// </summary>
        private RegistradoraMovimentacaoTipoImpressaoEnum TipoImpressao => this.GetSelectedItem<RegistradoraMovimentacaoTipoImpressaoEnum>();

        /// <summary>
        /// Passes false, so the dismiss button keeps the "Cancelar" caption.
        /// </summary>
        public static bool SelecionarTipoImpressao(out RegistradoraMovimentacaoTipoImpressaoEnum? tipoImpressao, out bool showDialog)
        {
            return SelecionarTipoImpressao(false, out tipoImpressao, out showDialog);
        }
        public static bool SelecionarTipoImpressao(bool isPodeIgnorar, out RegistradoraMovimentacaoTipoImpressaoEnum? tipoImpressao, out bool showDialog)
        {
            tipoImpressao = null;
            // Set before the form opens, so it holds the setting's value even when the user
            // cancels.
            showDialog = AppConfig.Financeiro.IsPermitirVisualizacaoMovRegistradora;
            using(var form = new FrmRegistradoraImpressaoMenuTipo(isPodeIgnorar))
            {
                if (form.ShowDialog(PDV.Sistema.Global.FrmMain) == System.Windows.Forms.DialogResult.OK)
                    tipoImpressao = form.TipoImpressao;
            }
            // True only on OK; any other close leaves tipoImpressao null.
            return tipoImpressao != null;
        }

        public FrmRegistradoraImpressaoMenuTipo(bool isPodeIgnorar)
        {
            InitializeComponent();
            this.Title = "Tipo de Impressão";
            // Only the caption changes; the button closes the dialog the same way either way.
            base.BtnCancelar.Text = isPodeIgnorar ? "Ignorar" : "Cancelar";
        }

        private void FrmRegistradoraImpressaoMenuTipo_Shown(object sender, EventArgs e)
        {
            try
            {
                var values = EnumUtils.GetValues<RegistradoraMovimentacaoTipoImpressaoEnum>();
                // With fuelling disabled, Parcial and ParcialFrentista are removed, so they can
                // never be chosen.
                if (!AppConfig.Abastecimento.IsHabilita)
                    values = values.Where(x => x.IsNotIn(RegistradoraMovimentacaoTipoImpressaoEnum.Parcial, RegistradoraMovimentacaoTipoImpressaoEnum.ParcialFrentista));
                this.PopulateListBox(values);
            }
            catch (Exception ex)
            {
                // Errors are shown rather than thrown, which can leave the list empty.
                this.ShowError(ex);
            }
        }
    }
}
