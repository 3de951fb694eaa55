/*
 * Lookup of FinanceiroBancoVO records with filterable Id and Descricao columns, with Descricao
 * taking the spare width. EfetuarConsultaOnFormShown and the columns are set before base.Consultar
 * runs.
 */
using System.Windows.Forms;
using Veltatec.Data.Framework.Enum;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;

namespace PelnoDex.PDV.Forms.Consultas.Financeiro
{
    public class FrmFinanceiroBanco : FrmConsulta<FinanceiroBancoVO>
    {
        #region Métodos da Super Class

        public override string Consultar()
        {
            EfetuarConsultaOnFormShown = true;

            var entity = Entity;

            AddColumnWithFilter(() => entity.Id);
            AddColumnWithFilter(() => entity.Descricao, DataGridViewAutoSizeColumnMode.Fill);

            return base.Consultar();
        }
        #endregion
    }
}
