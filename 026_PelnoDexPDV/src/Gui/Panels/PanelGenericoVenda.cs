/*
 * Extends the base panel with sale context taken from Global: the current sale, the sale state and
 * the TEF state. Writing EstadoVenda stores the value globally and then asks the main form to
 * refresh its tab visibility, while writing EstadoTef only stores the value. Every read goes
 * straight to Global, so all panels share one state.
 */
using Veltatec.Win.UI.Gui.Forms;
using Veltatec.Win.UI.Gui.UserControls;
using Veltatec.Win.UI.Helpers;
using Veltatec.Win.UI.Theme;
using Veltatec.Win.UI.Utils;
using System.ComponentModel;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using OpenAC.Net.TEF;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Gui.Panels
{
    public class PanelGenericoVenda : PanelGenerico
    {
        #region Propriedades

        [Browsable(false)]
        public VendaVO Venda => Global.Venda;


        /// <summary>
        /// Virtual, so an override that bypasses SetEstadoVenda also bypasses the tab refresh.
        /// </summary>
        [Browsable(false)]
        public virtual EstadoVenda EstadoVenda
        {
            get => Global.EstadoVenda;
            set => SetEstadoVenda(value);
        }

        [Browsable(false)]
        public EstadoVenda EstadoTef
        {
            get => Global.EstadoTef;
            set => Global.EstadoTef = value;
        }
        #endregion

        #region Métodos


        /// <summary>
        /// The global state is written before the main form is asked to refresh its tabs.
        /// </summary>
        private void SetEstadoVenda(EstadoVenda value)
        {
            Global.EstadoVenda = value;
            FrmMain.AtualizarVisibilidadesDasTabs();
        }


        #endregion
    }

}
