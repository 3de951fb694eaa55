/*
 * Makes the inner content panel of a UcPanel or UcGroupBox a design surface once the base designer
 * has initialized. Controls dropped on the container in the designer then land inside that panel.
 */
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace Veltatec.Win.UI.Gui.UserControls.Containers
{
    internal class UcPanelDesigner : ParentControlDesigner
    {
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            var control = this.Control as UcPanel;
            if (control != null)
            {
                // The surface name is the lower-cased control name plus "Content", for example
                // "UcPanel1" becomes "ucpanel1Content".
                this.EnableDesignMode(control.pnlContent, $"{control.Name.ToLower()}Content");
            }
            else
            {
                var grp = this.Control as UcGroupBox;
                if (grp != null)
                {
                    this.EnableDesignMode(grp.pnlContent, $"{grp.Name.ToLower()}Content");
                }
            }
        }
    }
}
