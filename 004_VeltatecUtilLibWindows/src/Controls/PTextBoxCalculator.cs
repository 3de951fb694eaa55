/*
 * Turns the button box into a currency field whose button opens a calculator panel anchored to
 * this control. Each click creates a new PCalcPanel and keeps only the latest, which
 * CloseCalculator can then accept or close.
 */
using System;
using System.Windows.Forms;

using Veltatec.Util.Lib.Windows.Gui;
using Veltatec.Util.Lib.Windows.Properties;
using Veltatec.Base.Enums;

namespace Veltatec.Util.Lib.Windows.Controls
{
    public class PTextBoxCalculator : PTextBoxButton
    {
        #region Atributos

        private PCalcPanel calcPanel;
        private bool showModal = false;

        #endregion

        #region Propriedade

        public bool ShowModal
        {
            get { return showModal; }
            set { showModal = value; }
        }

        #endregion

        public PTextBoxCalculator() : base()
        {
            textBox.DataType = DataType.Currency;
            button.Click += button_Click;
            button.Image = Resources.Calculadora;
        }

        #region Eventos

        private void button_Click(object sender, EventArgs e)
        {
            calcPanel = new PCalcPanel();
            calcPanel.AnchorControl = this;

            // With ShowModal true, ShowDialog blocks until the panel closes.
            if (showModal)
                calcPanel.ShowDialog();
            else
                calcPanel.Show();              
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Does nothing before the first button click; neither branch clears the stored panel.
        /// </summary>
        public void CloseCalculator(bool acceptResult)
        {
            if (calcPanel != null)
            {
                if (acceptResult)
                    calcPanel.Accept();

                if (!acceptResult)
                    calcPanel.Close();
            }     
        }

        #endregion
    }
}
