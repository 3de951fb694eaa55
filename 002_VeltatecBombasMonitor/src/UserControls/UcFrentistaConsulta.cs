using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Bombas.Monitor.Integrator.TecnologiaIntegrator;
using Veltatec.Win.UI.Utils;

namespace Veltatec.Bombas.Monitor.UserControls
{
    /// <summary>
    /// The Frentistas tab: the attendants and their identification cards; a card presented at a
    /// nozzle is read from the controller, written to it for the selected attendant, or erased.
    /// </summary>
    public class UcFrentistaConsulta : UserControl
    {
        private readonly DataGridView grdFrentistas;
        private readonly TextBox txtCartao;
        private ITecnologia tecnologia;

        public UcFrentistaConsulta(Control owner)
        {
            Font = new Font(owner.Font, FontStyle.Regular);
            grdFrentistas = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, MultiSelect = false, RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            txtCartao = new TextBox { Width = 160, MaxLength = 16 };
            var btnLer = new Button { Text = "Ler cartão", AutoSize = true };
            var btnGravar = new Button { Text = "Gravar cartão", AutoSize = true };
            var btnApagar = new Button { Text = "Apagar cartão", AutoSize = true };
            btnLer.Click += (s, e) => Executar(LerCartao);
            btnGravar.Click += (s, e) => Executar(GravarCartao);
            btnApagar.Click += (s, e) => Executar(ApagarCartao);
            var pnlAcoes = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            pnlAcoes.Controls.AddRange(new Control[] { new Label { Text = "Cartão ID:", AutoSize = true, Margin = new Padding(3, 8, 3, 3) }, txtCartao, btnLer, btnGravar, btnApagar });
            Controls.Add(grdFrentistas);
            Controls.Add(pnlAcoes);
        }

        public void CarregarFrentistas(ITecnologia tecnologia)
        {
            this.tecnologia = tecnologia;
            grdFrentistas.DataSource = tecnologia?.Aplicacao.GetFrentistas();
        }

        private void LerCartao()
        {
            if (tecnologia.LerIdentificador(out string cartaoId, out string mensagem))
            {
                txtCartao.Text = cartaoId;
                MessageBox.Show(FindForm(), mensagem, "Frentistas", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
                ControlUtils.ShowWarning(FindForm(), mensagem);
        }

        /// <summary>
        /// Writes the card on the controller, then keeps it and its record on the attendant.
        /// </summary>
        private void GravarCartao()
        {
            var frentista = GetFrentista();
            if (frentista == null || string.IsNullOrEmpty(txtCartao.Text))
                return;

            if (tecnologia.GravarIdentificador(txtCartao.Text, GetTexto(frentista["CartaoRegistroID"]), out string registroId, out string mensagem))
            {
                tecnologia.Aplicacao.SalvarIdentificador(Convert.ToDouble(frentista["Codigo"]), txtCartao.Text, registroId);
                CarregarFrentistas(tecnologia);
            }
            else
                ControlUtils.ShowWarning(FindForm(), mensagem);
        }

        private void ApagarCartao()
        {
            var frentista = GetFrentista();
            if (frentista == null || frentista["CartaoID"] == DBNull.Value)
                return;

            if (tecnologia.ApagarIdentificador(GetTexto(frentista["CartaoID"]), GetTexto(frentista["CartaoRegistroID"]), out string mensagem))
            {
                tecnologia.Aplicacao.SalvarIdentificador(Convert.ToDouble(frentista["Codigo"]), null, null);
                CarregarFrentistas(tecnologia);
            }
            else
                ControlUtils.ShowWarning(FindForm(), mensagem ?? "Falha ao apagar o cartão na automação.");
        }

        private DataRowView GetFrentista() => grdFrentistas.CurrentRow?.DataBoundItem as DataRowView;

        private static string GetTexto(object valor) => valor == DBNull.Value ? null : Convert.ToString(valor);

        private void Executar(Action acao)
        {
            try
            {
                if (tecnologia != null)
                    acao();
            }
            catch (Exception erro)
            {
                ControlUtils.ShowError(FindForm(), erro.Message);
            }
        }
    }
}
