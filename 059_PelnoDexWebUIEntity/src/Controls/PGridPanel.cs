/*
 * Grid panel with unstriped rows, mouse-over tracking and no border, plus helpers that hide the
 * footer, empty the primary store and clear row selections.
 */
using Ext.Net;
using System.Web.UI;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [System.Web.UI.ToolboxData("<{0}:PGridPanel runat=\"server\" />")]
    public class PGridPanel : GridPanel
    {
        public PGridPanel()
        {
            this.StripeRows = false;
            this.TrackMouseOver = true;
            this.Border = false;
        }

        /// <summary>
        /// Esconde a barra de paginação
        /// </summary>
        public virtual void HidePagination()
        {
            // Hides every item in FooterBar.
            this.FooterBar.ForEach(x => x.Hidden = true);
        }

        public virtual void ClearData()
        {
            if (this.Store.Primary != null)
            {
                this.Store.Primary.RemoveAll();
            }
        }

        public virtual void ClearSelectionModel()
        {
            // Only a row selection model is cleared; with any other selection model type the call
            // does nothing.
            RowSelectionModel rm = this.SelectionModel.Primary as RowSelectionModel;
            if (rm != null)
            {
                rm.ClearSelections();
            }
        }
    }
}
