/*
 * Loads a sale by id and shows one button for each extra report whose template is present, each
 * bound to a keypad key in order. The buttons are built when the form is shown, through MontarTela
 * and AdicionarBotoes. A click raises ButtonClick with the enum value, and Imprimir prints the
 * matching report for the loaded sale. GetRpt maps each value to its template name, which is used
 * only to decide which buttons appear.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Resources.Constants;
using PelnoDex.PDV.Sistema;

namespace PelnoDex.PDV.Forms.Venda
{
    /// <summary>
    /// The extra reports of a sale (A4, instalment booklet, contract, DPL, gift and exchange
    /// receipts), one button for each template found in the RPT folder; a button prints its report.
    /// </summary>
    public class FrmPainelImpressoesExtras : FrmSelecionaOpcaoPorBotoes<FrmPainelImpressoesExtras.ImpressaoExtra?>
    {
        /// <summary>
        /// Declaration order is the order AdicionarBotoes walks, so it sets both the order of the
        /// buttons and their keys.
        /// </summary>
        public enum ImpressaoExtra
        {
            [Description("Venda A4")]
            VendaA4,
            [Description("Carnê")]
            Carne,
            [Description("Contrato")]
            Contrato,
            [Description("Duplicata")]
            Dpl,
            [Description("Presente")]
            Presente,
            [Description("Troca")]
            Troca
        }

        private readonly VendaVO venda;

        /// <summary>
        /// The sale is loaded once and shared by every print the user triggers before closing the
        /// form.
        /// </summary>
        public static void MostrarImpresoes(double vendaId)
        {
            var venda = EntityUtils.NewLoaded<VendaVO>(vendaId);
            using (var frm = new FrmPainelImpressoesExtras(venda))
            {
                frm.ShowDialog(Global.FrmMain);
            }
        }

        public FrmPainelImpressoesExtras()
        {
            Title = "Impressões";
            // Buttons are added only once the form is on screen, through the base's MontarTela.
            Shown += (sender, e) => MontarTela(AdicionarBotoes);
            ButtonClick += Imprimir;
        }

        private FrmPainelImpressoesExtras(VendaVO venda) : this()
        {
            this.venda = venda;
        }

        private void AdicionarBotoes()
        {
            // The template list is read once, and each report's name is checked against it.
            var rpts = PrintEngineHelper.GetRptExtras();
            // The key advances only when a button is added, so keys stay consecutive: with no
            // Carnê template, VendaA4 gets NumPad1 and Contrato gets NumPad2.
            var tecla = Keys.NumPad1;
            foreach (ImpressaoExtra impressao in Enum.GetValues(typeof(ImpressaoExtra)))
            {
                if (PrintEngineHelper.ContemRpt(rpts, GetRpt(impressao)))
                {
                    AddButton(impressao, tecla++);
                }
            }
        }

        private static string GetRpt(ImpressaoExtra impressao)
        {
            switch (impressao)
            {
                case ImpressaoExtra.VendaA4: return Consts.RPT_EXTRA_VENDA_A4;
                case ImpressaoExtra.Carne: return Consts.RPT_EXTRA_VENDA_CARNE;
                case ImpressaoExtra.Contrato: return Consts.RPT_EXTRA_VENDA_CONTRATO;
                case ImpressaoExtra.Dpl: return Consts.RPT_EXTRA_VENDA_DPL;
                case ImpressaoExtra.Presente: return Consts.RPT_EXTRA_VENDA_PRESENTE;
                // Troca is the default branch, so any value not listed above maps to the
                // exchange-receipt template.
                default: return Consts.RPT_EXTRA_VENDA_TROCA;
            }
        }

        private void Imprimir(ImpressaoExtra? impressao)
        {
            // A null value matches no case and prints nothing; the DPL print alone passes an extra
            // argument, true.
            switch (impressao)
            {
                case ImpressaoExtra.VendaA4: PrintEngineHelper.ImprimirVendaA4(venda); break;
                case ImpressaoExtra.Carne: PrintEngineHelper.ImprimirVendaCarne(venda); break;
                case ImpressaoExtra.Contrato: PrintEngineHelper.ImprimirVendaContrato(venda); break;
                case ImpressaoExtra.Dpl: PrintEngineHelper.ImprimirVendaDpl(venda, true); break;
                case ImpressaoExtra.Presente: PrintEngineHelper.ImprimirVendaPresente(venda); break;
                case ImpressaoExtra.Troca: PrintEngineHelper.ImprimirVendaTroca(venda); break;
            }
        }
    }
}
