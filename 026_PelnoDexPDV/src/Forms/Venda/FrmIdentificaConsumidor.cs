/*
 * Collects a consumer's document, name, address and phone in a two-column grid of labelled text
 * boxes and returns them as a ClienteVO. The static entry points differ only in how they find the
 * starting consumer and whether an address is required. All of them end in Identificar, which
 * shows the dialog and, on OK, builds the result through GetCliente. The confirm handler checks
 * the document digits and, when the address is required, four mandatory fields before closing with
 * OK. GetCliente then writes the cleaned values onto the starting consumer, or onto a freshly
 * loaded default consumer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;

namespace PelnoDex.PDV.Forms.Venda
{
    /// <summary>
    /// Identifies the consumer of a sale or of a table service: document, name, address and
    /// phone. The consumer starts from the one already identified; with an address required
    /// (delivery) the street, district and town must be filled.
    /// </summary>
    public class FrmIdentificaConsumidor : FrmDialogConfirm
    {
        /// <summary>
        /// Sale identification uses the main form as owner and leaves the address optional.
        /// </summary>
        public static bool IdentificarConsumidorVenda(VendaVO venda, out ClienteVO cliente)
        {
            return IdentificarConsumidor(Global.FrmMain, venda, false, out cliente);
        }

        /// <summary>
        /// Delivery-control identification uses the same path but requires the address fields.
        /// </summary>
        public static bool IdentificarConsumidorControleEntrega(IWin32Window owner, VendaVO venda, out ClienteVO cliente)
        {
            return IdentificarConsumidor(owner, venda, true, out cliente);
        }

        /// <summary>
        /// No photo is taken here, so the photo comes back null.
        /// </summary>
        public static bool IdentificarConsumidorAtendimentoGourmet(AtendimentoTempVW atendimento, out ClienteVO cliente, out byte[] foto)
        {
            foto = null;
            // A service with a customer Id starts from that customer freshly loaded; a null
            // service, customer or Id starts from a blank form.
            var atual = atendimento?.Cliente?.Id != null ? ClienteBusiness.NewClienteVOLoaded(atendimento.Cliente.Id.Value) : null;
            return Identificar(Global.FrmMain, atual, false, out cliente);
        }

        private static bool IdentificarConsumidor(IWin32Window owner, VendaVO venda, bool isEnderecoObrigatorio, out ClienteVO cliente)
        {
            ClienteVO atual = null;
            // Only a consumer already identified on the sale prefills the form, after
            // PopularCliente turns it into a ClienteVO.
            var identificado = VendaBusiness.GetConsumidorIdentificado(venda);
            if (identificado != null)
                atual = VendaBusiness.PopularCliente(identificado);
            return Identificar(owner, atual, isEnderecoObrigatorio, out cliente);
        }

        /// <summary>
        /// On OK the result is the very object passed in as atual, edited in place, so the caller's
        /// instance changes too; when atual is null, a default consumer is loaded instead.
        /// </summary>
        internal static bool Identificar(IWin32Window owner, ClienteVO atual, bool isEnderecoObrigatorio, out ClienteVO cliente)
        {
            cliente = null;
            using (var frm = new FrmIdentificaConsumidor(atual, isEnderecoObrigatorio))
            {
                if (frm.ShowDialog(owner) != DialogResult.OK)
                    return false;

                cliente = frm.GetCliente(atual);
                return true;
            }
        }

        private readonly bool isEnderecoObrigatorio;
        private TableLayoutPanel pnlLayout;
        private TextBox txtCpfCnpj, txtNome, txtEndereco, txtNumero, txtBairro, txtCep, txtMunicipio, txtUf, txtFone;

        public FrmIdentificaConsumidor(ClienteVO atual, bool isEnderecoObrigatorio)
        {
            this.isEnderecoObrigatorio = isEnderecoObrigatorio;
            InitializeComponent();
            Title = "Identificar Consumidor";
            ActiveControl = txtCpfCnpj;
            BtnConfirmar.Click += BtnConfirmar_Click;

            // With no starting consumer, every box stays empty.
            if (atual == null)
                return;

            txtCpfCnpj.Text = atual.CpfCnpj;
            txtNome.Text = atual.NomeRazao;
            txtEndereco.Text = atual.Endereco;
            txtNumero.Text = atual.Numero;
            txtBairro.Text = atual.Bairro;
            txtCep.Text = atual.Cep;
            txtMunicipio.Text = atual.Municipio;
            txtUf.Text = atual.Uf;
            txtFone.Text = atual.Fone;
        }

        /// <summary>
        /// The consumer typed in, over the one identified before (or the default consumer).
        /// </summary>
        private ClienteVO GetCliente(ClienteVO atual)
        {
            // Every field is overwritten, blank ones included, so clearing a box clears the stored
            // value.
            var cliente = atual ?? ClienteBusiness.NewClienteVOLoaded(AppConfig.Ambiente.ClienteConsumidorId);
            // The document and postcode keep only their digits, so 12.345-678 becomes 12345678.
            // The other fields are trimmed and the state is upper-cased.
            cliente.CpfCnpj = StringUtils.OnlyNumericChars(txtCpfCnpj.Text);
            cliente.NomeRazao = txtNome.Text.Trim();
            cliente.Endereco = txtEndereco.Text.Trim();
            cliente.Numero = txtNumero.Text.Trim();
            cliente.Bairro = txtBairro.Text.Trim();
            cliente.Cep = StringUtils.OnlyNumericChars(txtCep.Text);
            cliente.Municipio = txtMunicipio.Text.Trim();
            cliente.Uf = txtUf.Text.Trim().ToUpper();
            cliente.Fone = txtFone.Text.Trim();
            return cliente;
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            var cpfCnpj = StringUtils.OnlyNumericChars(txtCpfCnpj.Text);
            // An empty document is allowed; any digits present must pass the CPF/CNPJ check before
            // anything else is checked.
            if (cpfCnpj.Length > 0 && !ValidatorHelper.ValidarCnpjCpf(cpfCnpj))
            {
                ShowWarning(nameof(BtnConfirmar_Click), "CPF/CNPJ inválido.");
                txtCpfCnpj.Focus();
                return;
            }

            if (isEnderecoObrigatorio)
            {
                // Fields are checked in screen order, and only the first blank one is reported and
                // focused; its caption comes from the Tag set in AddCampo. Number, postcode, state
                // and phone stay optional.
                foreach (var campo in new[] { txtNome, txtEndereco, txtBairro, txtMunicipio })
                {
                    if (campo.Text.Trim().Length == 0)
                    {
                        ShowWarning(nameof(BtnConfirmar_Click), $"{campo.Tag} não pode ser vázio.");
                        campo.Focus();
                        return;
                    }
                }
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            pnlLayout = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, AutoSize = true };
            pnlLayout.Font = new Font(Font.Name, FONT_SIZE_LARGE, FontStyle.Regular);
            txtCpfCnpj = AddCampo("CPF/CNPJ", 20);
            txtNome = AddCampo("Nome", 60);
            txtEndereco = AddCampo("Endereço", 60);
            txtNumero = AddCampo("Número", 10);
            txtBairro = AddCampo("Bairro", 40);
            txtCep = AddCampo("CEP", 9);
            txtMunicipio = AddCampo("Município", 40);
            txtUf = AddCampo("UF", 2);
            txtFone = AddCampo("Fone", 20);
            pnlContent.Controls.Add(pnlLayout);
            ClientSize = new Size(620, 420);
            Name = "FrmIdentificaConsumidor";
        }

        /// <summary>
        /// Each call appends a label and then a box. In a two-column table with no explicit cells
        /// they fill each row left to right, so every caption sits beside its box. MaxLength caps
        /// typing; the postcode allows 9 characters, room for a hyphen.
        /// </summary>
        private TextBox AddCampo(string rotulo, int tamanho)
        {
            var texto = new TextBox { MaxLength = tamanho, Width = 420, Tag = rotulo };
            pnlLayout.Controls.Add(new Label { Text = rotulo, AutoSize = true, Anchor = AnchorStyles.Left });
            pnlLayout.Controls.Add(texto);
            return texto;
        }
    }
}
