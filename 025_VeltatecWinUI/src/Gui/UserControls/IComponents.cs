using System.Windows.Forms;
using Veltatec.Util.Lib.Windows.Controls;

namespace Veltatec.Win.UI.Gui.UserControls
{
    /// <summary>
    /// Title bar drawn inside a borderless form.
    /// </summary>
    public interface IComponentTitleBar
    {
        string Title { get; set; }
    }

    /// <summary>
    /// Bar of action buttons at the bottom of a form.
    /// </summary>
    public interface IComponentBottomBar
    {
        void AddButton(PButton button);
    }

    /// <summary>
    /// Titled container whose children go in its content panel.
    /// </summary>
    public interface IComponentContainer
    {
        string Title { get; set; }
        Panel ContentPanel { get; set; }
    }

    /// <summary>
    /// "Please wait" indicator with a message.
    /// </summary>
    public interface ILoader
    {
        void ShowMessage(string msg);
    }
}
