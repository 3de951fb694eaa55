/*
 * Hides a form's border and shows it for a while when the mouse reaches the form's edge. Setting
 * TargetForm installs a message filter on the thread's message loop. On each mouse move, the
 * filter compares the cursor with the form's edges. On a match it gives the form a FixedSingle
 * border and raises MouseMoved, which starts the timer. The timer's first tick sets the border
 * back to None and stops the timer, so the border stays visible for about one Interval.
 */
namespace Veltatec.Util.Lib.Windows.Controls
{
    using System ;
    using System.ComponentModel ;
    using System.Windows.Forms ;



    [ToolboxItem(true)]
    public class AutoHideFormBorder : Component
    {
        /// <summary>
        /// One-shot countdown in milliseconds, 4000 by default, that ends the border's visible
        /// period; it is started by an edge touch or by setting Enabled to true.
        /// </summary>
        private readonly System.Windows.Forms.Timer timer ;
        private Form targetForm ;
        private MouseMoveMessageFilter mouseMessageFilter ;

        public Form TargetForm
        {
            get { return this.targetForm ; }
            set { this.SetForm(value) ; }
        }

        public bool Enabled
        {
            // Reports the timer's state, so it reads false again after every tick even while the
            // filter keeps watching.
            get { return this.timer.Enabled ; }
            set { this.SetEnabled(value) ; }
        }

        public int Interval
        {
            get { return this.timer.Interval ; }
            set { this.timer.Interval = value ; }
        }

        public AutoHideFormBorder()
        {
            this.timer= new System.Windows.Forms.Timer() ;
            this.timer.Enabled = false ;
            this.timer.Interval = 4000 ;
            this.timer.Tick += new EventHandler(this.timer_Tick);
        }

        private void SetForm(Form targetForm)
        {
            try
            {
                this.targetForm = targetForm ;

                this.timer.Enabled = false ;

                if(targetForm != null)
                {

                    this.mouseMessageFilter = new MouseMoveMessageFilter();
                    this.mouseMessageFilter.TargetForm = targetForm ;
                    this.mouseMessageFilter.MouseMoved += new EventHandler(this.mouseMessageFilter_MouseMoved);

                    // The filter only sees messages pumped by the thread that makes this call.
                    Application.AddMessageFilter(this.mouseMessageFilter);
                }

            }
            catch
            {
                // On failure the component has no filter, so Enabled later only drives the timer.
                this.timer.Enabled = false ;
                this.mouseMessageFilter = null ;
            }
        }

        private void SetEnabled(bool enabled)
        {
            try
            {
                this.timer.Enabled = enabled ;

                if(this.mouseMessageFilter == null) return ;
                if(this.targetForm == null) return ;

                // Removing before the conditional re-add stops this call from registering the
                // filter twice; false leaves it removed, and edges go undetected until Enabled is
                // set true again.
                Application.RemoveMessageFilter(this.mouseMessageFilter) ;
                if(enabled)
                    Application.AddMessageFilter(this.mouseMessageFilter);
            }
            catch
            {}

        }

        private void mouseMessageFilter_MouseMoved(object sender, EventArgs e)
        {
            // Each edge touch enables the timer, keeping the border up.
            this.timer.Enabled = true ;
        }

        internal class MouseMoveMessageFilter:IMessageFilter 
        {
            private const int WM_MOUSEMOVE= 0x0200 ;
            internal Form TargetForm { get ; set ; }

            internal event EventHandler MouseMoved ;
         
            public bool PreFilterMessage(ref Message m)
            {
                try
                {
                    int msg = m.Msg;

                    #region WM_MOUSEMOVE
                    if(msg == WM_MOUSEMOVE)
                    {

                        if(this.TargetForm == null)
                            return false ;

                        // A hit needs only one coordinate to match exactly: for a form at X=100
                        // with Width 300, a cursor X of 101 or 398 counts whatever the cursor's Y
                        // is.
                        if(this.TargetForm.Location.X+1== Control.MousePosition.X
                            || this.TargetForm.Location.X+this.TargetForm.Width-2== Control.MousePosition.X
                            || this.TargetForm.Location.Y+1== Control.MousePosition.Y
                            ||this.TargetForm.Location.Y+this.TargetForm.Height-2== Control.MousePosition.Y)
                        {
                            this.TargetForm.FormBorderStyle= FormBorderStyle.FixedSingle ;
                            if(this.MouseMoved != null)
                            {
                                this.MouseMoved(this.TargetForm, new EventArgs()) ;
                            }
                        }
                    }
                    #endregion

                    // Returning false lets every message go on to its window, so the filter only
                    // watches.
                    return false ;
            }

                catch
                {
                    return false ;
                }
            }
        }

        /// <summary>
        /// Hides the border only if it is still FixedSingle, and the finally stops the timer even
        /// when that fails.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    if(this.targetForm != null)
                    {
                        if(this.targetForm.FormBorderStyle.Equals(FormBorderStyle.FixedSingle))
                        {
                            this.targetForm.FormBorderStyle = FormBorderStyle.None ;
                        }
                    }
                }
                catch
                {}
            }
            finally
            {
                this.timer.Enabled= false ;
            }
        }
    }
}
