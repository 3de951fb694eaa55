/*
 * Lookup of MunicipioVO records with filterable Id, Nome and UF columns, with Nome filling the
 * spare width. Unlike the other lookups here, it does not set EfetuarConsultaOnFormShown.
 */
using System.Windows.Forms;
using Veltatec.Data.Framework.Enum;
using PelnoDex.PDV.Domain.Entities.Cadastro.Municipio;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;

namespace PelnoDex.PDV.Forms.Consultas.Municipio
{
    public class FrmMunicipio : FrmConsulta<MunicipioVO>
    {
        #region Métodos da Super Class

        public override string Consultar()
        {
            var entity = Entity;

            AddColumnWithFilter(() => entity.Id);
            AddColumnWithFilter(() => entity.Nome, DataGridViewAutoSizeColumnMode.Fill);
            AddColumnWithFilter(() => entity.UF);

            return base.Consultar();
        }

        #endregion
    }
}
