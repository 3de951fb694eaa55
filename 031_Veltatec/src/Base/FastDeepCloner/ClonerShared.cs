/*
 * Performs the recursive deep copy behind DeepCloner, with Clone choosing a strategy from the
 * runtime type. Multi-rank arrays get a shallow Array.Clone, and values the IsInternalObject check
 * accepts come back unchanged. Lists, one-rank arrays and dictionaries are rebuilt item by item,
 * and other objects are filled member by member through ReferenceTypeClone. One instance carries
 * the settings and a map from source objects to their copies for the whole recursion, so an object
 * reached again through a member resolves to its existing copy. DeepCloner makes a fresh instance
 * for each call, so the map starts empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Veltatec.Base.FastDeepCloner
{
    internal class ClonerShared
    {
        private FastDeepClonerSettings _settings;        
        /// <summary>
        /// Maps each source object already copied to its copy. The comparer looks only at Value by
        /// reference identity, so the Key string never affects a match.
        /// </summary>
        private Dictionary<ClonedItems, object> _alreadyCloned = new Dictionary<ClonedItems, object>(new ClonedItemsComparer());
        /// <summary>
        /// RuntimeHelpers.GetHashCode ignores any overridden GetHashCode, so two distinct source
        /// objects that compare equal still get separate copies.
        /// </summary>
        private class ClonedItemsComparer : IEqualityComparer<ClonedItems>
        {
            public bool Equals(ClonedItems x, ClonedItems y) { return ReferenceEquals(x.Value, y.Value); }
            public int GetHashCode(ClonedItems obj) { return RuntimeHelpers.GetHashCode(obj.Value); }
        }
        /// <summary>
        /// Only FieldType is set here, so OnCreateInstance keeps the settings type's default.
        /// </summary>
        internal ClonerShared(FieldType fieldType)
        {
            _settings = new FastDeepClonerSettings { FieldType = fieldType };
        }
        internal ClonerShared(FastDeepClonerSettings settings)
        {
            _settings = settings;
        }
        /// <summary>
        /// Copies each readable member that is not ignored into a new instance, or into
        /// appendToValue when a second pass adds members to an existing copy. Only a fresh instance
        /// is registered. It is registered before any member is visited, so a member pointing back
        /// to the source finds this copy instead of recursing without end.
        /// </summary>
        private object ReferenceTypeClone(List<IFastDeepClonerProperty> properties, Type _primaryType, object objectToBeCloned, object appendToValue = null)
        {                
            var cloned = appendToValue == null ? _settings.OnCreateInstance(_primaryType) : appendToValue;
            var parentTypeName = _primaryType.Name;
            if (appendToValue == null) _alreadyCloned[new ClonedItems() {Value = objectToBeCloned, Key = parentTypeName}] = cloned;
            foreach (var prop in properties)
            {
                if (!prop.CanRead || prop.FastDeepClonerIgnore) continue;
                object objPropValue = prop.GetValue(objectToBeCloned);
                // A null member is skipped, so the target keeps whatever the created instance
                // already holds there.
                if (objPropValue == null) continue;
                var key = parentTypeName + prop.Name;
                var clonedKey = new ClonedItems() {Value = objPropValue, Key = key};
                // An object already copied anywhere in this clone is reused, so references shared
                // in the source stay shared in the copy.
                if (_alreadyCloned.ContainsKey(clonedKey))
                {
                    prop.SetValue(cloned, _alreadyCloned[clonedKey]);
                    continue;
                }
                // A member counts as internal by its declared type or by its value's runtime type,
                // and is then assigned as-is rather than copied.
                if (prop.IsInternalType || objPropValue.GetType().IsInternalType())
                    prop.SetValue(cloned, objPropValue);
                else
                {
                    var clonedObj = Clone(objPropValue);
                    // Recording the copy under the source value lets later members that point at
                    // the same object, including lists, reuse it.
                    _alreadyCloned[clonedKey] = clonedObj;
                    prop.SetValue(cloned, clonedObj);
                }
            }
            return cloned;
        }
        internal object Clone(object objectToBeCloned)
        {
            if (objectToBeCloned == null)
                return null;

            var _primaryType = objectToBeCloned.GetType();
            // Arrays of rank two or more are copied shallowly, so their elements are shared with
            // the source.
            if (_primaryType.IsArray && _primaryType.GetArrayRank() > 1)
                return ((Array)objectToBeCloned).Clone();
            if (objectToBeCloned.IsInternalObject())
                return objectToBeCloned;

            object cloned;
            // A one-rank array is recreated with the same length and the element type GetIListType
            // returns, then filled by index y. Any other IList gets a new instance of the
            // GetIListType result through its parameterless constructor and is filled with Add, in
            // source order.
            if (objectToBeCloned is IList || _primaryType.IsArray)
            {
                cloned = _primaryType.IsArray ? Array.CreateInstance(_primaryType.GetIListType(), ((Array)objectToBeCloned).Length) : Activator.CreateInstance(_primaryType.GetIListType());
                int y = 0;
                var _cloned_IList = cloned as IList;
                var _cloned_Array = cloned as Array;
                foreach (var item in objectToBeCloned as IList)
                {
                    object objValue = null;
                    // Null items stay null. Items of an internal type are kept as-is; all others
                    // are cloned recursively.
                    if (item != null)
                    {
                        objValue = item.GetType().IsInternalType() ? item : Clone(item);
                    }
                    if (!_primaryType.IsArray) _cloned_IList.Add(objValue);
                    else _cloned_Array.SetValue(objValue, y);
                    y++;
                }
            }
            else if (objectToBeCloned is IDictionary)
            {
                // The dictionary is created through OnCreateInstance. Keys are reused as-is and
                // only the values are cloned.
                cloned = _settings.OnCreateInstance(_primaryType);
                var _cloned_IDict = cloned as IDictionary;
                var _source_Dict = (IDictionary)objectToBeCloned;
                foreach (var key in _source_Dict.Keys)
                {
                    var value = _source_Dict[key];
                    object objValue = null;
                    if (value != null)
                    {
                        objValue = value.GetType().IsInternalType() ? value : Clone(value);
                    }
                    _cloned_IDict.Add(key, objValue);
                }

            }
            else
            {
                // With FieldInfo only fields are copied; otherwise properties are copied first.
                // For Both, a second pass appends the fields whose names match no property into
                // the same copy. Example: a type with property Name and field Age gets Name in
                // pass one and only Age in pass two.
                cloned = ReferenceTypeClone(_settings.FieldType == FieldType.FieldInfo ? _primaryType.GetFastDeepClonerFields() : _primaryType.GetFastDeepClonerProperties(), _primaryType, objectToBeCloned);
                if (_settings.FieldType == FieldType.Both)
                    cloned = ReferenceTypeClone(_primaryType.GetFastDeepClonerFields().FindAll(field => !_primaryType.GetFastDeepClonerProperties().Exists(property => property.Name == field.Name)), _primaryType, objectToBeCloned, cloned);
            }
            return cloned;
        }       
    }
}
