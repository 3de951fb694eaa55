/*
 * Lookup of FinanceiroCentroCustoGestorVO records with filterable Id and Descricao columns, with
 * Descricao filling the spare width and a fixed pre-filter on IsDebito.
 */
using System.Windows.Forms;
using Veltatec.Data.Framework.Enum;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;

namespace PelnoDex.PDV.Forms.Consultas.Financeiro
{
    public class FrmFinanceiroCentroCustoSangria : FrmConsulta<FinanceiroCentroCustoGestorVO>
    {
        #region Métodos da Super Class

        public override string Consultar()
        {
            EfetuarConsultaOnFormShown = true;

            var entity = Entity;

            AddColumnWithFilter(() => entity.Id);
            AddColumnWithFilter(() => entity.Descricao, DataGridViewAutoSizeColumnMode.Fill);
            // Pre-filter of IsDebito equal to true, joined with AND.
            AddPreFilter(() => entity.IsDebito, true, JunctionEnum.AND);

            return base.Consultar();
        }
        #endregion
    }
}
