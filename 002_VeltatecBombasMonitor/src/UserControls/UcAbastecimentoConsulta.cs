using System;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Bombas.Monitor.Integrator.TecnologiaIntegrator;
using Veltatec.Win.UI.Utils;

namespace Veltatec.Bombas.Monitor.UserControls
{
    /// <summary>
    /// The Abastecimentos tab: the latest deliveries in the management system, and a new read of a
    /// range of the controller's records.
    /// </summary>
    public class UcAbastecimentoConsulta : UserControl
    {
        private readonly DataGridView grdAbastecimentos;
        private readonly TextBox txtRegistroInicial;
        private readonly TextBox txtRegistroFinal;
        private ITecnologia tecnologia;

        public UcAbastecimentoConsulta(Control owner)
        {
            Font = new Font(owner.Font, FontStyle.Regular);
            grdAbastecimentos = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, MultiSelect = false, RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            txtRegistroInicial = new TextBox { Width = 60, MaxLength = 4 };
            txtRegistroFinal = new TextBox { Width = 60, MaxLength = 4 };
            var btnLerRegistros = new Button { Text = "Ler registros", AutoSize = true };
            btnLerRegistros.Click += BtnLerRegistros_Click;
            var pnlAcoes = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            pnlAcoes.Controls.AddRange(new Control[] {
                new Label { Text = "Registro inicial:", AutoSize = true, Margin = new Padding(3, 8, 3, 3) }, txtRegistroInicial,
                new Label { Text = "final:", AutoSize = true, Margin = new Padding(3, 8, 3, 3) }, txtRegistroFinal, btnLerRegistros });
            Controls.Add(grdAbastecimentos);
            Controls.Add(pnlAcoes);
        }

        public void CarregarAbastecimentos(ITecnologia tecnologia)
        {
            this.tecnologia = tecnologia;
            grdAbastecimentos.DataSource = tecnologia?.Aplicacao.GetAbastecimentos();
        }

        private void BtnLerRegistros_Click(object sender, EventArgs e)
        {
            try
            {
                if (tecnologia == null)
                    return;

                if (tecnologia.LerAbastecimento(txtRegistroInicial.Text, txtRegistroFinal.Text, out string mensagem))
                    CarregarAbastecimentos(tecnologia);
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
