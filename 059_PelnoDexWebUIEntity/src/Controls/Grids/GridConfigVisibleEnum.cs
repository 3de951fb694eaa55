/*
 * Two-value switch, Show or Hidden, where Show is the default value 0.
 */
namespace PelnoDex.Web.UI.Entity.Controls.Grids
{
    public enum GridConfigVisibleEnum
    {
        Show,
        Hidden
    }
}
