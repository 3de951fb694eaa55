using Veltatec.Win.UI.Extensions;
using System.Drawing;
using System.Windows.Forms;

namespace Veltatec.NFe.Monitor.Panels
{
    /// <summary>
    /// Content of the monitor and pipeline windows: a status line for the invoice being processed
    /// and, when the items are shown, one row per finished invoice, newest first. The integrator
    /// raises its events off the UI thread, so every change is marshalled to it.
    /// </summary>
    public class UcNFCe : UserControl
    {
        private readonly Label lblStatus;
        private readonly FlowLayoutPanel pnlItens;

        public UcNFCe(Form owner, bool isExibirItens = true)
        {
            Font = owner.Font;
            AutoSize = !isExibirItens;

            pnlItens = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoScroll = true,
                Visible = isExibirItens
            };
            lblStatus = new Label
            {
                Dock = DockStyle.Top,
                AutoEllipsis = true,
                Height = 24,
                TextAlign = ContentAlignment.MiddleLeft,
                Visible = false
            };

            Controls.Add(pnlItens);
            Controls.Add(lblStatus);
        }

        /// <summary>
        /// Marshalled through this panel, whose handle is made with the window: the label starts
        /// hidden and has none, so under Mono it would get its handle on the calling worker.
        /// </summary>
        public void ShowStatus(string msg)
        {
            this.InvokeIfRequired(() =>
            {
                lblStatus.Text = msg;
                lblStatus.Visible = true;
                lblStatus.Update();
            });
        }

        public void HideStatus()
        {
            this.InvokeIfRequired(() => lblStatus.Visible = false);
        }

        public void HideStatus(UcNFCeItem item)
        {
            HideStatus();
            pnlItens.InvokeIfRequired(pnl =>
            {
                item.Width = pnl.ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
                pnl.Controls.Add(item);
                pnl.Controls.SetChildIndex(item, 0);
            });
        }
    }
}
