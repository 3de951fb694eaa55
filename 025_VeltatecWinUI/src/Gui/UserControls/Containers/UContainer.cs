/*
 * Base user control for the titled containers. It declares virtual title, border, header and
 * content properties that subclasses override. On paint it draws a BorderSize-wide rectangle in
 * BorderColor through the DrawRectangle extension. The designer attribute lets controls be dropped
 * into a subclass's content panel.
 */
using Veltatec.Win.UI.Extensions;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Veltatec.Win.UI.Gui.UserControls.Containers
{
    [Designer(typeof(UcPanelDesigner))]
    public class UContainer : UserControl, IComponentContainer
    {
        public virtual string Title { get; set; }
        public virtual Color BorderColor { get; set;}
        public virtual int BorderSize { get; set;}
        public virtual Label HeaderLabel { get; set; }
        public virtual Panel ContentPanel { get; set; }

        public UContainer()
        {
            // These defaults run before a subclass constructor, so any subclass override of these
            // setters is reached before that subclass has built its child controls.
            BorderColor = Color.Black;
            BorderSize = 2;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // A size of zero or less skips the frame entirely. UcPanel relies on this by forcing
            // BorderSize to 0.
            if(BorderSize > 0)
            {
                this.DrawRectangle(e.Graphics, BorderColor, BorderSize);
            }
        }
    }
}
