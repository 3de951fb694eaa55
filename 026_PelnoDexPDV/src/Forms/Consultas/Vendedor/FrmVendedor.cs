/*
 * Lets the user pick a vendedor from a query grid of id and description, ordered by description.
 * Both static entry points open the same query and return its selected entity; SelecionarVendedor
 * only relabels the cancel button "Voltar".
 */
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Gui.Forms;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Consultas.Vendedor
{
    public class FrmVendedor : FrmConsulta<VendedorVO>
    {
        #region Eventos

        public static bool EfetuarConsulta(IWin32Window owner, out VendedorVO vendedor)
        {
            vendedor = null;

            using (FrmVendedor form = new FrmVendedor())
            {
                // A null or empty return from Consultar counts as no selection, and the method
                // returns false.
                string text = form.Consultar(owner);

                if (!string.IsNullOrEmpty(text))
                {
                    vendedor = form.Entity;
                }

                return vendedor != null;
            }
        }

        public static bool SelecionarVendedor(IWin32Window owner, out VendedorVO vendedor)
        {
            vendedor = null;

            using (FrmVendedor form = new FrmVendedor())
            {
                form.BtnCancelar.Text = "Voltar";
                string text = form.Consultar(owner);

                if (!string.IsNullOrEmpty(text))
                {
                    vendedor = form.Entity;
                }

                return vendedor != null;
            }
        }

        #endregion

        #region Overrides

        public override string Consultar()
        {
            // The query runs as soon as the form is shown, with no need to press search first.
            EfetuarConsultaOnFormShown = true;

            // Local copy used only so the lambdas can name Id and Descricao as the grid columns
            // and filters.
            VendedorVO entity = Entity;

            AddColumnWithFilter(() => entity.Id);
            AddColumnWithFilter(() => entity.Descricao, DataGridViewAutoSizeColumnMode.Fill);

            SetOrder(() => entity.Descricao);

            return base.Consultar();
        }

        #endregion
    }
}
