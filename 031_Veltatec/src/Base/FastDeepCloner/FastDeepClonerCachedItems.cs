using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Veltatec.Base.FastDeepCloner
{
    /// <summary>
    /// Per-type caches of the members the cloner copies, plus the instance creator. Each list is
    /// built once per type and shared, so callers must not change it.
    /// </summary>
    public static class FastDeepClonerCachedItems
    {
        private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly ConcurrentDictionary<Type, List<IFastDeepClonerProperty>> cachedFields = new ConcurrentDictionary<Type, List<IFastDeepClonerProperty>>();
        private static readonly ConcurrentDictionary<Type, List<IFastDeepClonerProperty>> cachedProperties = new ConcurrentDictionary<Type, List<IFastDeepClonerProperty>>();
        private static readonly ConcurrentDictionary<Type, Func<object>> cachedConstructors = new ConcurrentDictionary<Type, Func<object>>();

        /// <summary>
        /// Uses the parameterless constructor, public or not, when the type has one. Otherwise the
        /// object is created without running any constructor.
        /// </summary>
        public static object Creator(Type type)
        {
            var creator = cachedConstructors.GetOrAdd(type, t =>
            {
                if (t.IsValueType)
                    return () => Activator.CreateInstance(t);

                var constructor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (constructor != null && !t.IsAbstract)
                    return () => constructor.Invoke(null);

                return () => FormatterServices.GetUninitializedObject(t);
            });
            return creator();
        }

        /// <summary>
        /// Every instance field of the type and of its base types, private ones included, so the
        /// whole state is copied. Fields hidden by a derived class appear once per declaring type.
        /// </summary>
        public static List<IFastDeepClonerProperty> GetFastDeepClonerFields(this Type type)
        {
            return cachedFields.GetOrAdd(type, t =>
            {
                var result = new List<IFastDeepClonerProperty>();
                for (var current = t; current != null && current != typeof(object); current = current.BaseType)
                {
                    result.AddRange(current.GetFields(InstanceMembers)
                        .Where(field => !field.FieldType.IsPointer)
                        .Select(field => (IFastDeepClonerProperty)new FastDeepClonerProperty(field)));
                }
                return result;
            });
        }

        /// <summary>
        /// The public instance properties that can be both read and written and take no index.
        /// A property redeclared with new keeps only its most derived form.
        /// </summary>
        public static List<IFastDeepClonerProperty> GetFastDeepClonerProperties(this Type type)
        {
            return cachedProperties.GetOrAdd(type, t =>
            {
                var result = new List<IFastDeepClonerProperty>();
                var names = new HashSet<string>();
                for (var current = t; current != null && current != typeof(object); current = current.BaseType)
                {
                    foreach (var property in current.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    {
                        if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0)
                            continue;
                        if (!names.Add(property.Name))
                            continue;
                        result.Add(new FastDeepClonerProperty(property));
                    }
                }
                return result;
            });
        }

        /// <summary>
        /// For an array, the element type, which Array.CreateInstance needs. For any other list,
        /// the list type itself, which Activator.CreateInstance builds.
        /// </summary>
        public static Type GetIListType(this Type type)
        {
            if (type.IsArray)
                return type.GetElementType();

            return type;
        }
    }
}
