/*
 * A date/time entry control made of a text box and a button. The constructor marks the inner text
 * box as DATETIME input and wires both clicks. A button click creates a picker panel anchored to
 * this control and shows it modally or modelessly, depending on ShowModal. A text-box click closes
 * a panel that was opened.
 */
using Veltatec.Util.Lib.Windows.Gui;
using System;

namespace Veltatec.Util.Lib.Windows.Controls {

	public class PDateTimePicker : PTextBoxButton {
		private bool isAberto = false;
		private bool showModal = false;
		private PDateTimePickerPanel dateTimepickerPanel;
		public bool ShowModal { get => showModal; set => showModal = value; }

		public PDateTimePicker() {
			textBox.DataType = Base.Enums.DataType.DATETIME;
			textBox.Click += textBox_Click;
			button.Click += button_Click;
			button.Image = Properties.Resources.Calendario;
		}
		
		private void textBox_Click(object sender, EventArgs e) {
			if (isAberto) {
				if (dateTimepickerPanel != null) {
					dateTimepickerPanel.Close();
					isAberto = false;
				}
			}
		}
		
		private void button_Click(object sender, EventArgs e) {
			// A fresh panel is built on each button click, and isAberto records that one was shown
			// so the text-box handler knows to close it.
			dateTimepickerPanel = new PDateTimePickerPanel();
			dateTimepickerPanel.AnchorControl = this;
			isAberto = true;
			if (showModal) dateTimepickerPanel.ShowDialog();
			else dateTimepickerPanel.Show();
		}
	}
}
