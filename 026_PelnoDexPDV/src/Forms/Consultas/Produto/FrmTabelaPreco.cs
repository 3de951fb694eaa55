/*
 * Price-table lookup built on the generic FrmConsulta. SelecionarTabelaPreco opens it over the
 * main form and fills the chosen entity. Consultar adds the columns and hooks SetCriteria before
 * delegating to the base query. Only tables without a plan are listed, and of those only the ones
 * with no client or the given client's.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Gui.Forms;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Consultas.Produto
{
    public class FrmTabelaPreco : FrmConsulta<TabelaPrecoVO>
    {
        public FrmTabelaPreco()
        {

        }

        public FrmTabelaPreco(double? clienteId) : this()
        {
            this.clienteId = clienteId;
        }

        #region [ Methods ]

        public static bool SelecionarTabelaPreco(double? clienteId, out TabelaPrecoVO tabelaPreco)
        {
            tabelaPreco = null;

            using (var frmTabelaPreco = new FrmTabelaPreco(clienteId))
            {
                frmTabelaPreco.Title = "Selecionar Tabela de Preços";

                var id = frmTabelaPreco.Consultar(PDV.Sistema.Global.FrmMain);

                // An empty or null id means nothing was chosen, so tabelaPreco stays null and
                // false is returned.
                if (!string.IsNullOrEmpty(id))
                {
                    tabelaPreco = frmTabelaPreco.Entity.FillEntity<TabelaPrecoVO>();
                }

                return tabelaPreco != null;
            }
        }

        public override string Consultar()
        {
            EfetuarConsultaOnFormShown = true;
            var entity = Entity;

            AddColumnWithFilter(() => entity.Id);
            AddColumnWithFilter(() => entity.Descricao, DataGridViewAutoSizeColumnMode.Fill);
            AddColumnWithFilter(() => entity.ClienteId);

            OnSetCriteria = SetCriteria;

            return base.Consultar();
        }

        private void SetCriteria(IEntityManager em, TabelaPrecoVO entity, string text, Conjunction preFilters, Disjunction filters)
        {
            // default(double?) is null, so this keeps only tables whose PlanoId is empty.
            preFilters.Add(() => entity.PlanoId == default(double?));

            Disjunction disjunction = Restrictions.Disjunction();

            disjunction.Add(() => entity.ClienteId == default(double?));

            // With clienteId 5, tables with ClienteId null or 5 pass. With null, only tables with
            // no client pass.
            if (clienteId != null)
                disjunction.Add(() => entity.ClienteId == clienteId);

            preFilters.Add(disjunction);
        }

        #endregion

        #region [ Properties ]
        /// <summary>
        /// Readonly and set only by the constructor taking a client id.
        /// </summary>
        private readonly double? clienteId;
        #endregion
    }
}
