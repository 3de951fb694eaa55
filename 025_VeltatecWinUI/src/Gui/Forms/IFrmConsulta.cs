using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using Veltatec.Data.Framework.Enum;

namespace Veltatec.Win.UI.Gui.Forms
{
    /// <summary>
    /// A lookup opened without knowing its entity type, as SearchBox opens its FormSearchType.
    /// </summary>
    internal interface IFrmConsulta
    {
        void AddPreFilter(Expression<Func<object>> expression, object value, JunctionEnum junction);

        string Consultar(IWin32Window owner);
    }
}
