/*
 * Base model for grid pages over entity E; it starts with a freshly created E as Entity and an
 * empty ColumnData.
 */
using PelnoDex.Domain.Contracts;
using System;
using System.Web;

namespace PelnoDex.Web.Models
{
    public class GridViewModel<E> : PageViewModel where E : PelnoDexEntity, new()
    {
        public virtual E Entity { get; set; }
        public virtual ColumnData ColumnData { get; set; } = new ColumnData();

        public GridViewModel()
        {
            Entity = Activator.CreateInstance<E>();
        }
    }
}
