/*
 * Public entry points for deep cloning. Each Clone overload builds a new ClonerShared from a
 * FieldType or a settings object and returns its result, cast back for the generic forms. The
 * other members pass instance creation and member lookup on to FastDeepClonerCachedItems.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Veltatec.Base.FastDeepCloner
{
    public static class DeepCloner
    {
        public static T Clone<T>(T objectToBeCloned, FastDeepClonerSettings settings) where T : class
        {
            var cloner = new ClonerShared(settings);
            return (T)cloner.Clone(objectToBeCloned);
        }

        /// <summary>
        /// Unlike the generic overload, this one sets no OnCreateInstance, so instance creation
        /// follows the settings default.
        /// </summary>
        public static object Clone(object objectToBeCloned, FieldType fieldType = FieldType.Both)
        {
            var cloner = new ClonerShared(fieldType);
            return cloner.Clone(objectToBeCloned);
        }
        public static T Clone<T>(T objectToBeCloned, FieldType fieldType = FieldType.Both) where T : class
        {
            // GetUninitializedObject creates each copy without running any constructor or field
            // initializer. Members the clone skips, such as null or ignored ones, stay zero or
            // null.
            var settings = new FastDeepClonerSettings { FieldType = fieldType, OnCreateInstance = (type => FormatterServices.GetUninitializedObject(type)) };
            return Clone(objectToBeCloned, settings);
        }

        public static T CreateInstance<T>() where T : class, new()
        {
            return (T)FastDeepClonerCachedItems.Creator(typeof(T));
        }
        public static object CreateInstance(Type type)
        {
            return FastDeepClonerCachedItems.Creator(type);
        }
        public static List<IFastDeepClonerProperty> GetFastDeepClonerFields(Type type)
        {
            return FastDeepClonerCachedItems.GetFastDeepClonerFields(type);
        }
        public static List<IFastDeepClonerProperty> GetFastDeepClonerProperties(Type type)
        {
            return FastDeepClonerCachedItems.GetFastDeepClonerProperties(type);
        }
    }
}
