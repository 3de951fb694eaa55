/*
 * Extension helpers that add, replace, rename and look up dictionary entries without throwing on
 * existing or missing keys, plus key tests for NameValueCollection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Veltatec.Base.Utils
{
    public static class DictionaryUtils
    {
        public static V AddUnique<K, V>(this IDictionary<K, V> dictionary, K key, V value)
        {
            // An existing entry wins: the passed value is ignored and the stored one is returned.
            if (dictionary.ContainsKey(key))
                return dictionary[key];

            dictionary.Add(key, value);
            return value;
        }

        public static V AddOverride<K, V>(this IDictionary<K, V> dictionary, K key, V value)
        {
            if (dictionary.ContainsKey(key))
            {
                dictionary[key] = value;
            }
            else
            {
                dictionary.Add(key, value);
            }

            return value;
        }

        public static void RenameKey<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey fromKey, TKey toKey)
        {
            // The value is read before anything is removed, so a missing fromKey fails with the
            // dictionary unchanged. An existing toKey is overwritten.
            var value = dictionary[fromKey];
            dictionary.Remove(fromKey);
            dictionary[toKey] = value;
        }

        public static bool HasKey(this NameValueCollection nameValueCollection, string key)
        {
            // Get returns null both for an absent key and for a key whose value is null, so a null
            // value also reports false.
            return nameValueCollection.Get(key) != null;
        }

        public static bool HasKey(this NameValueCollection nameValueCollection, int index)
        {
            var key = nameValueCollection.GetKey(index);
            return HasKey(nameValueCollection, key);
        }

        public static V Get<K, V>(this IDictionary<K, V> dictionary, K key)
        {
            if (!dictionary.ContainsKey(key))
                return default;

            return dictionary[key];
        }
    }
}
