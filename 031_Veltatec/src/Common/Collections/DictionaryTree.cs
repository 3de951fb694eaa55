/*
 * Builds a tree of nodes addressed by key paths, each level a dictionary of children keyed by one
 * key. Add walks the path's prefix down from Root and attaches the last key to the parent it
 * reaches; Get walks the same way and returns the node. GetSortedValues flattens the tree
 * depth-first with siblings ordered by key. Parents must be added before their children, since Add
 * stops when part of the prefix is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Veltatec.Common.Collections
{
    public class DictionaryTree<K, V> : DictionaryTree<K, V, object>
    {
    }

    public class DictionaryTree<K, V, O>   
    {
        public DictionaryTreeNode<K, V, O> Root { get; protected set; }

        public event Action<DictionaryTreeNode<K, V, O>, DictionaryTreeNode<K, V, O>> AfterAdd;

        public DictionaryTree()
        {
            Root = new DictionaryTreeNode<K, V, O>();
        }

        public void Add(K key, V value)
        {
            Add(new K[] { key }, value);
        }

        public void Add(K[] keyPath, V value)
        {
            Add(keyPath, value, default(O));
        }

        /// <summary>
        /// An empty path reaches keyPath.Last() and throws InvalidOperationException.
        /// </summary>
        public void Add(K[] keyPath, V value, O objectValue)
        {
            var father = Root;

            // A single-key path goes under Root with a null Father and returns before AfterAdd is
            // raised.
            if(keyPath.Length == 1)
            {
                father.Add(null, keyPath, keyPath[0], value, objectValue);
                return;
            }

            for (int i = 0; i < keyPath.Length - 1; i++)
            {
                // A missing ancestor drops the add silently: adding [a,b,c] before [a,b] exists
                // does nothing.
                if (!father.Nodes.ContainsKey(keyPath[i])) return;

                father = father.Nodes[keyPath[i]];
            }

            
            // The parent that was found becomes Father; a last key that already exists there makes
            // Dictionary.Add throw.
            var node = father.Add(father, keyPath, keyPath.Last(), value, objectValue);

            // Raised only for paths of two or more keys, with the parent and the new node.
            AfterAdd?.Invoke(father, node);
               
        }

        public DictionaryTreeNode<K, V, O> Get(K key)
        {
            return Get(new K[] { key });
        }

        public DictionaryTreeNode<K, V, O> Get(K[] keyPath)
        {
            var father = Root;

            if (keyPath.Length == 1)
            {
                // Unlike Add, Get throws KeyNotFoundException on any missing key instead of
                // returning null.
                return father.Nodes[keyPath[0]];
            }

            for (int i = 0; i < keyPath.Length - 1; i++)
            {
                father = father.Nodes[keyPath[i]];
            }

            return father.Nodes[keyPath.Last()];
        }

        public List<V> GetSortedValues()
        {
            List<V> fields = new List<V>();

            GetSortedValuesRecursive(Root, fields);

            return fields;
        }

        private void GetSortedValuesRecursive(DictionaryTreeNode<K, V, O> node, List<V> list)
        {
            
            // Pre-order: a node's value comes before its children's, and Root's own value is left
            // out. With keys b, a and a.x the result is a, a.x, b.
            foreach (var item in node.Nodes.OrderBy(x=>x.Key))
            {
                list.Add(item.Value.Value);

                GetSortedValuesRecursive(item.Value, list);
            }
        }
    }
}
