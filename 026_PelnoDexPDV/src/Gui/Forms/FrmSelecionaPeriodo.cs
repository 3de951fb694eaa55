/*
 * Asks the user for a start and end date in a modal dialog. The static entry creates the form,
 * shows it modally and, only on OK, copies the two dates into its out parameters. The confirm
 * click checks that both fields are filled and that the start is not after the end before it
 * closes the dialog with OK. Both dates are parsed from the masked text each time their properties
 * are read.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using ControlUtils = Veltatec.Win.UI.Utils.ControlUtils;

namespace PelnoDex.PDV.Gui.Forms
{
    [ExcludeFromCodeCoverage]
    public partial class FrmSelecionaPeriodo : FrmDialogConfirm
    {
        /// <summary>
        /// Seleciona período
        /// </summary>
        /// <param name="dataInicial"></param>
        /// <param name="dataFinal"></param>
        /// <returns></returns>
        public static bool SelecionarPeriodo(out DateTime? dataInicial, out DateTime? dataFinal)
            => SelecionarPeriodo(Global.FrmMain, out dataInicial, out dataFinal);

        /// <summary>
        /// Seleciona período
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="dataInicial"></param>
        /// <param name="dataFinal"></param>
        /// <returns></returns>
        public static bool SelecionarPeriodo(IWin32Window owner, out DateTime? dataInicial, out DateTime? dataFinal)
        {
            // The out parameters start as null, so cancelling or closing the dialog makes the
            // method return false.
            dataInicial = default;
            dataFinal = default;

            using (var frm = new FrmSelecionaPeriodo())
            {
                if (frm.ShowDialog(owner) == DialogResult.OK)
                {
                    // The dates are read inside the using block, while the form's controls have
                    // not yet been disposed.
                    dataInicial = frm.DataInicial;
                    dataFinal = frm.DataFinal;
                }
            }

            // The result is true only when both dates parsed to a value.
            return dataInicial.HasValue && dataFinal.HasValue;
        }

        public FrmSelecionaPeriodo()
        {
            InitializeComponent();
            InitComponent();
        }

        /// <summary>
        /// Inicializa componentes.
        /// </summary>
        private void InitComponent()
        {
            Title = "Período";
            ActiveControl = txtDataInicial;
            // Sets the minimum width to the designer width; a height of zero sets no minimum
            // height.
            MinimumSize = new System.Drawing.Size(Width, 0);

            FontSizeHelper.SetLargeFontSize(pnlLayout);
            // This runs after the font enlargement, so it works on the resized controls.
            pnlLayout.SetAutoSizeModelWhithAllParents();

            // Eventos
            BtnConfirmar.Click += BtnConfirmar_Click;
        }

        /// <summary>
        /// Evento click do botão de confirmar
        /// </summary>
        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            // Any parse failure, such as Convert.ToDateTime rejecting day 31 in a 30-day month, is
            // caught and shown by ShowError, and the dialog stays open.
            try
            {
                //Confirma se todos os campos estão preenchidos.
                if (ControlUtils.FieldIsNull(txtDataInicial, lblDataInicial))
                {
                    // When FieldIsNull reports the field as empty, the handler stops here and the
                    // dialog stays open.
                    return;
                }

                if (ControlUtils.FieldIsNull(txtDataFinal, lblDataFinal))
                {
                    return;
                }

                // Both dates have values by this point. Equal dates pass, so a one-day period is
                // valid.
                if (DataInicial > DataFinal)
                {
                    ShowWarning(string.Format("Período [Dt Inicial: {0} - Dt Final: {1}] inválido.", DataInicial.Value.FormatDate(), DataFinal.Value.FormatDate()));
                    txtDataInicial.Focus();
                    return;
                }

                // Setting DialogResult closes the modal form and makes ShowDialog return OK.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Obtém datas utilizadas no filtro.
        /// </summary>
        private DateTime? GetDataInicial()
        {
            DateTime? data = default;

            // A blank mask holds only separators and no digits, so it yields null instead of
            // reaching Convert.ToDateTime.
            if (txtDataInicial.Text.OnlyNumericChars().Length > 0)
            {
                // The text is parsed with the current culture's date format.
                data = Convert.ToDateTime(txtDataInicial.Text);
            }

            return data;
        }

        private DateTime? GetDataFinal()
        {
            DateTime? data = default;

            // The same rule applies as for the start date: a field with no digits gives null.
            if (txtDataFinal.Text.OnlyNumericChars().Length > 0)
            {
                data = Convert.ToDateTime(txtDataFinal.Text);
            }

            return data;
        }


        /// <summary>
        /// Retorna a data inicial
        /// </summary>
        private DateTime? DataInicial
        {
            get
            {
                // There is no cache, so every read parses the current text again, including the
                // several reads in the confirm handler.
                return GetDataInicial();
            }
        }

        /// <summary>
        /// Retorna a data final
        /// </summary>
        private DateTime? DataFinal
        {
            get
            {
                return GetDataFinal();
            }
        }
    }
}
