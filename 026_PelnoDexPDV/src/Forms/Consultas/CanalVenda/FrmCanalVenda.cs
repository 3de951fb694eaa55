/*
 * Shows a lookup grid of sales channels, with filterable id and description columns ordered by
 * description, and hands the chosen channel back to the caller through an out parameter.
 */
using System;
using System.Windows.Forms;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Gui.Forms;

namespace PelnoDex.PDV.Forms.Consultas.CanalVenda
{
    public class FrmCanalVenda : FrmConsulta<CanalVendaVO>
    {
        public static bool SelecionarCanalVenda(IWin32Window owner, out CanalVendaVO canalVenda)
        {
            canalVenda = null;

            using (FrmCanalVenda form = new FrmCanalVenda())
            {
                // Only this form's cancel button is relabelled, for the picker opened here.
                form.BtnCancelar.Text = "Voltar";
                
                String result = form.Consultar(owner);
                if (!String.IsNullOrEmpty(result))
                {
                    canalVenda = form.Entity;
                }

                // False both when the query result is empty and when it is non-empty but Entity is
                // still null.
                return canalVenda != null;
            }
        }

        public override string Consultar()
        {
            EfetuarConsultaOnFormShown = true;
            CanalVendaVO entity = Entity;

            AddColumnWithFilter(() => entity.Id);
            AddColumnWithFilter(() => entity.Descricao, DataGridViewAutoSizeColumnMode.Fill);
            SetOrder(() => entity.Descricao);

            return base.Consultar();
        }
    }
}
