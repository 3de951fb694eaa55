/*
 * Subclass of the ASP.NET PlaceHolder that adds no behaviour of its own.
 */
using System.Web.UI.WebControls;

namespace PelnoDex.Web.UI.Entity.Controls
{
    public class PPlaceHolder : PlaceHolder
    {
        public PPlaceHolder()
            : base()
        {
        }
    }
}
