/*
 * Handler signature that takes a column metadata dictionary, a row id and an entity instance, and
 * returns nothing.
 */
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;   

namespace PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates
{
    public delegate void DoAddGridOrUpdateGridEventHandler(ColumnMetaDataDictionary items, string id, IEntity entityInstance);
}
