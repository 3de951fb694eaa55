/*
 * Wraps one ControleObrigatorio so required fields can be registered as a fluent chain and then
 * validated against that same instance.
 */
using System.Windows.Forms;

namespace Veltatec.Win.UI.Gui
{
    public sealed class ControleObrigatorioBuilder
    {
        private readonly ControleObrigatorio controleObrigatorio;

        public ControleObrigatorioBuilder() => controleObrigatorio = new ControleObrigatorio();

        public ControleObrigatorioBuilder Add(TextBoxBase textBox, string controlLabel)
        {
            controleObrigatorio.Add(textBox, controlLabel);
            // Returning this lets calls chain, for example new
            // ControleObrigatorioBuilder().Add(txtNome, "Nome").Add(txtCpf,
            // lblCpf).ValidarControles().
            return this;
        }

        public ControleObrigatorioBuilder Add(TextBoxBase textBox, Label label)
        {
            controleObrigatorio.Add(textBox, label);
            return this;
        }

        public bool ValidarControles()
            => controleObrigatorio.ValidarControles();
    }
}
