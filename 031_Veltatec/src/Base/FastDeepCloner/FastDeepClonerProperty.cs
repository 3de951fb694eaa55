/*
 * Gives the cloner one way to read and write a member, whether it is a field or a property. Its
 * name, readability, FastDeepClonerIgnore attribute and IsInternalType flag are captured once at
 * construction, so reflection is not queried again per use.
 */
using System;
using System.Reflection;

namespace Veltatec.Base.FastDeepCloner
{
    /// <summary>
    /// Wraps a FieldInfo or a PropertyInfo. Exactly one of the two is set.
    /// </summary>
    internal class FastDeepClonerProperty : IFastDeepClonerProperty
    {
        private readonly FieldInfo _field;
        private readonly PropertyInfo _property;

        public string Name { get; private set; }

        public bool CanRead { get; private set; }

        public bool FastDeepClonerIgnore { get; private set; }

        public bool IsInternalType { get; private set; }

        internal FastDeepClonerProperty(FieldInfo field)
        {
            _field = field;
            Name = field.Name;
            // A field can always be read, unlike a property, which may lack a getter.
            CanRead = true;
            FastDeepClonerIgnore = field.GetCustomAttribute<FastDeepClonerIgnore>() != null;
            IsInternalType = field.FieldType.IsInternalType();
        }

        internal FastDeepClonerProperty(PropertyInfo property)
        {
            _property = property;
            Name = property.Name;
            CanRead = property.CanRead;
            FastDeepClonerIgnore = property.GetCustomAttribute<FastDeepClonerIgnore>() != null;
            IsInternalType = property.PropertyType.IsInternalType();
        }

        public object GetValue(object o)
        {
            // The null index argument suits ordinary, non-indexed properties.
            return _field != null ? _field.GetValue(o) : _property.GetValue(o, null);
        }

        public void SetValue(object o, object value)
        {
            if (_field != null)
            {
                // Readonly fields are written too: the clone must carry the same state as the
                // source.
                _field.SetValue(o, value);
            }
            else if (_property.CanWrite)
            {
                // A property without a setter is skipped silently, so the target keeps whatever
                // value it already had.
                _property.SetValue(o, value, null);
            }
        }
    }
}
