/*
 * Builds and shows the modal help screen of the point of sale. The public static entry creates the
 * form, shows it modally and disposes it on close. The constructor runs the designer layout first,
 * then fills every label from code. The header shows the assembly name and version and, outside
 * intervention mode, the company line. The four tabs hold fixed key and code lists, plus a list of
 * supervisor credentials generated from their enum.
 */
using Veltatec.Base.Utils;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Gui.Forms;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FormaterUtils = Veltatec.Base.Utils.FormaterUtils;

namespace PelnoDex.PDV.Forms.Sistema
{
    [ExcludeFromCodeCoverage]
    public partial class FrmAjuda : FrmDialog
    {
        /// <summary>
        /// Mostra a tela de ajuda.
        /// </summary>
        /// <param name="owner"></param>
        public static void MostrarAjuda(IWin32Window owner)
        {
            // The using block disposes the form once the modal dialog closes, and its dialog
            // result is ignored.
            using (var frm = new FrmAjuda())
            {
                frm.ShowDialog(owner);
            }
        }

        public FrmAjuda()
        {
            // This must run first, because the designer creates the labels and picture box that
            // InitComponent writes into.
            InitializeComponent();
            InitComponent();
        }

        /// <summary>
        /// Inicializa componentes.
        /// </summary>
        private void InitComponent()
        {
            Title = "Ajuda";
            // BtnOk comes from the base dialog, so focus starts on it rather than on the tab
            // strip.
            ActiveControl = BtnOk;

            //Obtém assembly
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();

            // Versão do assembly
            var version = AssemblyUtils.GetVersion(assembly, true);
            var friendlyName = AssemblyUtils.GetFriendlyName(assembly);

            var infoVersao = new StringBuilder();
            // Each entry is wrapped in brackets and followed by NewLine(1), so the label shows the
            // name on one line and the version on the next.
            infoVersao.AppendFormat("[{0}]{1}", friendlyName, NewLine(1));
            infoVersao.AppendFormat("[{0}]{1}", version, NewLine(1));

            // TrimEnd removes the trailing whitespace left after the version line, so the label
            // does not end with an empty line.
            lblVersao.Text = infoVersao.ToString().TrimEnd();

            lblEmpresaFantasia.Text = GetEmpresaFantasia();
            // The label is hidden only when GetEmpresaFantasia returns an empty string, which
            // happens in intervention mode; otherwise the text always starts with "Empresa:".
            lblEmpresaFantasia.Visible = !string.IsNullOrEmpty(lblEmpresaFantasia.Text);
            // A new bold font is built from the label's current font, keeping its family and size.
            lblEmpresaFantasia.Font = new System.Drawing.Font(lblEmpresaFantasia.Font, System.Drawing.FontStyle.Bold);

            // Funções
            var comandosFuncoes = new StringBuilder();
            comandosFuncoes.AppendLine("F1  - Ajuda");
            comandosFuncoes.AppendLine("F2  - PDV");
            comandosFuncoes.AppendLine("F3  - Menu");
            comandosFuncoes.AppendLine("F5  - Pré-Venda");
            comandosFuncoes.AppendLine("F6  - Cancela item");
            comandosFuncoes.AppendLine("F7  - Efetua pagamento com opção de acréscimo e ou desconto");
            comandosFuncoes.AppendLine("F8  - Efetua pagamento");
            comandosFuncoes.AppendLine("F9  - Localiza produto");
            comandosFuncoes.AppendLine("F10 - Abre gaveta de dinheiro");
            comandosFuncoes.AppendLine("F11 - Identifica consumidor");
            comandosFuncoes.AppendLine("F12 - Identifica vendedor");
            // This empty line puts a visual gap between the F-key list and the Ctrl combinations.
            comandosFuncoes.AppendLine("");
            comandosFuncoes.AppendLine("Ctrl + F9 - Consulta preço");
            comandosFuncoes.AppendLine("Ctrl + F11 - (Livre) Consulta cliente");
            // Ctrl + F11 appears twice on purpose; the text in parentheses tells the two modes
            // apart.
            comandosFuncoes.AppendLine("Ctrl + F11 - (Venda) CPF na nota");
            // Trim trims both ends but keeps the blank separator line in the middle.
            lblComandosFuncoesInfo.Text = comandosFuncoes.ToString().Trim();

            // Letras
            var comandosLetras = new StringBuilder();
            comandosLetras.AppendLine("A - Abastecimento");
            comandosLetras.AppendLine("G - Gourmet");
            comandosLetras.AppendLine("R - (Livre) Recebimento de Títulos");
            comandosLetras.AppendLine("");
            comandosLetras.AppendLine("* - Após digitar um valor, informa a quantidade do item");
            comandosLetras.AppendLine("D - Antes de digitar um item, efetua desconto");
            // R is also listed above for the other mode.
            comandosLetras.AppendLine("R - (Venda) Repete o último item");
            comandosLetras.AppendLine("B - Aciona balança de checkout");
            comandosLetras.AppendLine("P - Aciona balança de checkout com monitoração");
            comandosLetras.AppendLine("E - Controle de entrega");
            comandosLetras.AppendLine("T - Tabela de preços");
            comandosLetras.AppendLine("C - Recarga de celular");
            comandosLetras.AppendLine("I - Importa/Clona venda");
            comandosLetras.AppendLine("K - Identifica veículo");
            comandosLetras.AppendLine("L - Identifica informações complementares");
            comandosLetras.AppendLine("M - Venda PBM e-Pharma");
            comandosLetras.AppendLine("Alt + C - Calculadora");
            comandosLetras.AppendLine("Alt + D - Demonstra item(s) com desconto");
            lblComandosAtalhosInfo.Text = comandosLetras.ToString().TrimEnd();

            // Códigos
            var codigos = new StringBuilder();
            codigos.AppendLine("Situação de Cliente");
            codigos.AppendLine(" - 1: Ativo");
            codigos.AppendLine(" - 2: Inativo");
            codigos.AppendLine(" - 3: Bloqueado");
            codigos.AppendLine(" - 4: Titulo(s) em atraso");
            codigos.AppendLine(" - 5: Limite excedido");
            codigos.AppendLine(" - 6: Cheque(s) devolvido(s)");
            lblCodigosInfo.Text = codigos.ToString().TrimEnd();

            // Credenciais
            var credenciais = EnumUtils.GetValues<SupervisorCredencialEnum>()
                .Where(x => x != default);

            var credenciaisInfo = new StringBuilder();
            credenciaisInfo.AppendLine("Credenciais de Supervisor");
            // The enum's default value is filtered out above, so only the real credentials are
            // listed.
            foreach (var item in credenciais)
            {
                // Each line shows the numeric value and the description. For example, a member
                // with value 3 and description X renders as " - 3: X".
                credenciaisInfo.AppendLine($" - {(int)item}: {item.Description()}");
            }
            lblCredenciaisInfo.Text = credenciaisInfo.ToString().TrimEnd();

            // Logo Veltatec Tech
            imgLogoVeltatec.Image = Veltatec.Win.UI.Properties.Resources.ImgLogoCalsalio1FundoBranco;
            imgLogoVeltatec.Visible = true;
        }

        /// <summary>
        /// Mostra nome fantasia da empresa cliente
        /// </summary>
        /// <returns></returns>
        private static string GetEmpresaFantasia()
        {
            // In intervention mode no company data is shown, and the caller then hides the label.
            if (AppConfig.Ambiente.IsModoIntervencao)
            {
                return string.Empty;
            }

            // For company Id 12, the result is "Empresa: 12 (" followed by the formatted trade
            // name and ")".
            return $"Empresa: {AppConfig.Empresa.Id} ({AppConfig.Empresa.Fantasia.FormatString()})";
        }
    }
}
