/*
 * Lookup of OperadorVO records with filterable Id and Nome columns, with Nome filling the spare
 * width and rows ordered by Nome ascending. All of this is set before base.Consultar runs.
 */
using System.Windows.Forms;
using Veltatec.Data.Framework.Enum;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;

namespace PelnoDex.PDV.Forms.Consultas.Operador
{
    public class FrmOperador : FrmConsulta<OperadorVO>
    {
        #region Métodos da Super Class

        public override string Consultar()
        {
            EfetuarConsultaOnFormShown = true;

            var entity = Entity;

            AddColumnWithFilter(() => entity.Id);
            AddColumnWithFilter(() => entity.Nome, DataGridViewAutoSizeColumnMode.Fill);

            SetOrder(() => entity.Nome, OrderByEnum.ASC);

            return base.Consultar();
        }
        #endregion
    }
}
