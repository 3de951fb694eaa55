/*
 * Lookup of FinanceiroFormaPagamentoVO records that also serves as a picker.
 * SelecionarFormaPagamento relabels the cancel button and sets the title, then runs Consultar
 * against the owner. On a non-empty result it builds the returned value from the form's Entity.
 * Consultar adds filterable Id and Descricao columns plus an unfiltered MeioPagamento.Descricao
 * column.
 */
using System.Windows.Forms;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;

namespace PelnoDex.PDV.Forms.Consultas.Financeiro
{
    public class FrmFinanceiroFormaPagamento : FrmConsulta<FinanceiroFormaPagamentoVO>
    {
        #region Métodos

        public static bool SelecionarFormaPagamento(out FinanceiroFormaPagamentoVO formaPagamento)
        {
            // Overload that uses the main form from PDV.Sistema.Global as the owner.
            return SelecionarFormaPagamento(PDV.Sistema.Global.FrmMain, out formaPagamento);
        }

        public static bool SelecionarFormaPagamento(IWin32Window owner, out FinanceiroFormaPagamentoVO formaPagamento)
        {
            formaPagamento = null;

            using (var frmConsulta = new FrmFinanceiroFormaPagamento())
            {
                frmConsulta.BtnCancelar.Text = "Voltar";
                frmConsulta.Title = "Selecionar Forma de Pagamento";

                string result = frmConsulta.Consultar(owner);
                // A null or empty result means nothing was chosen, so formaPagamento stays null
                // and false is returned.
                if (!string.IsNullOrEmpty(result))
                {
                    formaPagamento = EntityUtils.FillEntity<FinanceiroFormaPagamentoVO>(frmConsulta.Entity);
                }

                return formaPagamento != null;
            }
        }
        #endregion

        #region Métodos da Super Class

        public override string Consultar()
        {
            EfetuarConsultaOnFormShown = true;

            var entity = Entity;

            AddColumnWithFilter(() => entity.Id);
            AddColumnWithFilter(() => entity.Descricao, DataGridViewAutoSizeColumnMode.Fill);
            // Nested path showing the payment means' Descricao, sized to its header and added
            // without a filter.
            AddColumn(() => entity.MeioPagamento.Descricao, DataGridViewAutoSizeColumnMode.ColumnHeader);

            return base.Consultar();
        }
        #endregion
    }
}
