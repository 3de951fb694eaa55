/*
 * Shows a borderless, topmost notice that does not take focus, coloured from the current theme,
 * and closes it when its timer ticks or its text is clicked. Exibir finds the owner's form; when
 * that form is an IFrmGenerico it uses its ToastQueue, placing the new toast above those already
 * queued, enqueuing it, and removing it again when it closes. Without a form the notice sits at
 * the bottom left of the primary screen's working area.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Veltatec.Win.UI.Constants;
using Veltatec.Win.UI.Gui.Forms.Contracts;
using Veltatec.Win.UI.Theme;

namespace Veltatec.Win.UI.Gui.Forms
{
    /// <summary>
    /// Short notice at the bottom left of the owner that closes itself after the duration. On an
    /// IFrmGenerico owner the open toasts stack upwards.
    /// </summary>
    public class Toast : Form
    {
        private const int LARGURA = 360;
        private const int ESPACO = 5;

        private readonly Timer timer = new Timer();
        private readonly Label lblMensagem = new Label();

        protected override bool ShowWithoutActivation => true;

        private Toast(string msg, Color color, int duration)
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = color;
            Padding = new Padding(10);
            Width = LARGURA;

            lblMensagem.Text = msg;
            lblMensagem.ForeColor = Color.White;
            lblMensagem.Font = new Font(Consts.FONT_NAME, Consts.CONTENT_FONT_SIZE, FontStyle.Bold);
            lblMensagem.AutoSize = true;
            // Caps the label's width so long text wraps; a height of 0 leaves height free, so
            // PreferredHeight gives the wrapped height used just below.
            lblMensagem.MaximumSize = new Size(LARGURA - Padding.Horizontal, 0);
            lblMensagem.Location = new Point(Padding.Left, Padding.Top);
            lblMensagem.Click += (sender, e) => Close();
            Controls.Add(lblMensagem);
            Height = lblMensagem.PreferredHeight + Padding.Vertical;

            // Timer.Interval must be positive, so a zero or negative duration becomes 1 ms and the
            // toast closes almost at once.
            timer.Interval = Math.Max(1, duration);
            timer.Tick += (sender, e) => Close();
        }

        public static void Show(IWin32Window owner, string msg, int duration = 5000, int margemX = 10, int margemY = 10)
            => Exibir(owner, msg, VeltatecColorThemeEnviroment.Tema.MainColor, duration, margemX, margemY);

        public static void ShowInfo(IWin32Window owner, string msg, int duration = 5000, int margemX = 10, int margemY = 10)
            => Exibir(owner, msg, VeltatecColorThemeEnviroment.Tema.InfoColor, duration, margemX, margemY);

        public static void ShowSucess(IWin32Window owner, string msg, int duration = 5000, int margemX = 10, int margemY = 10)
            => Exibir(owner, msg, VeltatecColorThemeEnviroment.Tema.SucessColor, duration, margemX, margemY);

        public static void ShowWarning(IWin32Window owner, string msg, int duration = 5000, int margemX = 10, int margemY = 10)
            => Exibir(owner, msg, VeltatecColorThemeEnviroment.Tema.WarningColor, duration, margemX, margemY);

        public static void ShowError(IWin32Window owner, string msg, int duration = 5000, int margemX = 10, int margemY = 10)
            => Exibir(owner, msg, VeltatecColorThemeEnviroment.Tema.ErrorColor, duration, margemX, margemY);

        private static void Exibir(IWin32Window owner, string msg, Color color, int duration, int margemX, int margemY)
        {
            // Accepts a form or any control inside one; any other owner gives null and the toast
            // falls back to the screen.
            var form = owner as Form ?? (owner as Control)?.FindForm();
            var toast = new Toast(msg, color, duration);
            var fila = (form as IFrmGenerico)?.ToastQueue;

            // Placed above the toasts still open on the owner.
            var acima = fila?.Sum(t => t.Height + ESPACO) ?? 0;
            var area = form != null ? form.RectangleToScreen(form.ClientRectangle) : Screen.PrimaryScreen.WorkingArea;

            toast.Location = new Point(area.Left + margemX, area.Bottom - margemY - toast.Height - acima);
            toast.FormClosed += (sender, e) =>
            {
                toast.timer.Dispose();

                if (fila == null)
                    return;

                // Rebuilds the queue without this toast, keeping the order of the others.
                var abertos = fila.Where(t => t != toast).ToList();
                fila.Clear();
                abertos.ForEach(fila.Enqueue);
            };

            fila?.Enqueue(toast);

            if (form != null)
                toast.Show(form);
            else
                toast.Show();

            // Started only after Show, so the duration counts from when the toast is visible.
            toast.timer.Start();
        }
    }
}
