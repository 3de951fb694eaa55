using System;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Bombas.Monitor.Integrator.TecnologiaIntegrator;
using Veltatec.Win.UI.Utils;

namespace Veltatec.Bombas.Monitor.UserControls
{
    /// <summary>
    /// The Bicos tab: the nozzles registered in the management system, and the price change of the
    /// selected nozzle on the controller, allowed by the supervisor.
    /// </summary>
    public class UcBicoConsulta : UserControl
    {
        private readonly DataGridView grdBicos;
        private readonly NumericUpDown txtPreco;
        private ITecnologia tecnologia;

        public UcBicoConsulta(Control owner)
        {
            Font = new Font(owner.Font, FontStyle.Regular);
            grdBicos = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, MultiSelect = false, RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            txtPreco = new NumericUpDown { DecimalPlaces = 2, Maximum = 99, Increment = 0.01m };
            var btnAlterarPreco = new Button { Text = "Alterar preço", AutoSize = true };
            btnAlterarPreco.Click += BtnAlterarPreco_Click;
            var pnlAcoes = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            pnlAcoes.Controls.AddRange(new Control[] { new Label { Text = "Novo preço:", AutoSize = true, Margin = new Padding(3, 8, 3, 3) }, txtPreco, btnAlterarPreco });
            Controls.Add(grdBicos);
            Controls.Add(pnlAcoes);
        }

        /// <summary>
        /// tecnologia is null until the first connection: the grid is then left empty.
        /// </summary>
        public void CarregarBicos(ITecnologia tecnologia)
        {
            this.tecnologia = tecnologia;
            grdBicos.DataSource = tecnologia?.Aplicacao.GetBicos();
        }

        private void BtnAlterarPreco_Click(object sender, EventArgs e)
        {
            try
            {
                if (tecnologia == null || grdBicos.CurrentRow == null)
                    return;

                var bico = Convert.ToString(grdBicos.CurrentRow.Cells["Bico"].Value);
                if (!tecnologia.Aplicacao.ValidarSupervisor(FindForm(), "Alterar preço do bico " + bico))
                    return;

                if (tecnologia.AlterarPreco(bico, txtPreco.Value, out string mensagem))
                    MessageBox.Show(FindForm(), "Preço do bico " + bico + " alterado na automação.", "Bicos", MessageBoxButtons.OK, MessageBoxIcon.Information);
                else
                    ControlUtils.ShowWarning(FindForm(), mensagem);
            }
            catch (Exception erro)
            {
                ControlUtils.ShowError(FindForm(), erro.Message);
            }
        }
    }
}
