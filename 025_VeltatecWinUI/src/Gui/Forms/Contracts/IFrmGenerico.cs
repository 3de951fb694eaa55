using System.Collections.Generic;

namespace Veltatec.Win.UI.Gui.Forms.Contracts
{
    /// <summary>
    /// Main window that keeps the toasts it shows, so new ones stack above the open ones.
    /// </summary>
    public interface IFrmGenerico
    {
        Queue<Toast> ToastQueue { get; }
    }
}
