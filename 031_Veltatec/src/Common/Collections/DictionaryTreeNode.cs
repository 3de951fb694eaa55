/*
 * Node of the key-path tree, holding its key, full path, value, an extra object, its parent and a
 * dictionary of children. Add makes a child from the parts it is given and stores it under its
 * key. The caller supplies the parent and path, because the node does not derive them from itself.
 * GetKeyPathString joins the stored path for display.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Veltatec.Common.Collections
{
    public class DictionaryTreeNode<K, V> : DictionaryTreeNode<K, V, object>
    {
    }

    public class DictionaryTreeNode<K, V, O>
    {
        public K Key { get; set; }
        public K[] KeyPath { get; set; }
        public V Value { get; set; }
        public O Object { get; set; }
        public Dictionary<K, DictionaryTreeNode<K, V, O>> Nodes { get; set; }
        public DictionaryTreeNode<K, V, O> Father { get; set; }

        public DictionaryTreeNode()
        {
            Nodes = new Dictionary<K, DictionaryTreeNode<K, V, O>>();
        }

        /// <summary>
        /// Root never gets a KeyPath, so calling this on Root throws NullReferenceException in the
        /// loop.
        /// </summary>
        public string GetKeyPathString(string separator = ".")
        {
            StringBuilder str2 = new StringBuilder();
            // A separator follows every key, the last one included: [a,b] builds "a.b." first.
            foreach (var i in KeyPath) str2.Append(i).Append(separator);

            return Veltatec.Base.Utils.StringUtils.LeftBut(str2.ToString(), 1);
        }

        public DictionaryTreeNode<K, V, O> Add(DictionaryTreeNode<K, V, O> father, K[] keyPath, K key, V value)
        {
            return Add(father, keyPath, key, value, default(O));
        }

        /// <summary>
        /// father and keyPath are stored as given and not checked against this node; DictionaryTree
        /// passes null as the father for top-level nodes.
        /// </summary>
        public DictionaryTreeNode<K, V, O> Add(DictionaryTreeNode<K, V, O> father, K[] keyPath, K key, V value, O objectValue)
        {
            var node = new DictionaryTreeNode<K, V, O>()
            {
                Key = key,
                KeyPath = keyPath,
                Value = value,
                Father = father,
                Object = objectValue
            };

            // Dictionary.Add throws on an existing key, so a child cannot be replaced this way; a
            // null key also throws.
            Nodes.Add(key, node);
            
            return node;
        }

        /// <summary>
        /// Convert.ToString turns a null Value into an empty string.
        /// </summary>
        public override string ToString()
        {
            return Convert.ToString(Value);
        }
    }
}
