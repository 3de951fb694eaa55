/*
 * Menu panel adding only a parameterless constructor to PanelGenerico.
 */
namespace PelnoDex.PDV.Gui.Panels
{
    public class PanelMenuGenerico : PanelGenerico
    {
        public PanelMenuGenerico()
            : base()
        {
        }
    }
}
