// Stand-in for Ext.NET 1.x item collections: lists of child components or configs, owned by a control.
// A collection of controls adds each one to its owner's Controls, so it renders inside it.
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace Ext.Net
{
    public class ItemsCollection<T> : List<T>
    {
        private readonly Control owner;

        public ItemsCollection() { }

        public ItemsCollection(Control owner)
        {
            this.owner = owner;
        }

        /// <summary>The first item (null when empty).</summary>
        public T Primary => Count > 0 ? this[0] : default(T);

        public new void Add(T item)
        {
            base.Add(item);
            Attach(item);
        }

        public new void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items.ToList())
            {
                Add(item);
            }
        }

        /// <summary>
        /// Adds the items of another collection, in their order.
        /// </summary>
        public void Add(IEnumerable<T> items) => AddRange(items);

        public new void Insert(int index, T item)
        {
            base.Insert(index, item);
            Attach(item);
        }

        public void AddAt(int index, T item) => Insert(index, item);

        public new bool Remove(T item)
        {
            Detach(item);
            return base.Remove(item);
        }

        public new void RemoveAt(int index)
        {
            Detach(this[index]);
            base.RemoveAt(index);
        }

        public new void Clear()
        {
            ForEach(Detach);
            base.Clear();
        }

        private void Attach(T item)
        {
            if (owner != null && item is Control control && control.Parent != owner)
            {
                owner.Controls.Add(control);
            }
        }

        private void Detach(T item)
        {
            if (owner != null && item is Control control && control.Parent == owner)
            {
                owner.Controls.Remove(control);
            }
        }
    }
}
