// Stand-in for Ext.NET 1.x item collections: lists of child components or configs, owned by a control.
// A collection of controls adds each one to its owner's Controls, so it renders inside it.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web.UI;

namespace Ext.Net
{
    public class ItemsCollection<T> : Collection<T>
    {
        private readonly Control owner;

        public ItemsCollection() { }

        public ItemsCollection(Control owner)
        {
            this.owner = owner;
        }

        /// <summary>The first item (null when empty).</summary>
        public T Primary => Count > 0 ? this[0] : default(T);

        public void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items.ToList())
            {
                Add(item);
            }
        }

        public void ForEach(System.Action<T> action)
        {
            foreach (T item in this.ToList())
            {
                action(item);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (owner != null && item is Control control && control.Parent != owner)
            {
                owner.Controls.Add(control);
            }
        }

        protected override void RemoveItem(int index)
        {
            if (owner != null && this[index] is Control control)
            {
                owner.Controls.Remove(control);
            }
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (T item in this)
            {
                if (owner != null && item is Control control)
                {
                    owner.Controls.Remove(control);
                }
            }
            base.ClearItems();
        }
    }
}
