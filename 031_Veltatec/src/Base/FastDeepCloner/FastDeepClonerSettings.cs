/*
 * Cloner options: which kind of member to copy and how new instances are made, defaulting to
 * fields and the cached creator.
 */
using System.Reflection;
namespace Veltatec.Base.FastDeepCloner
{
    public class FastDeepClonerSettings
    {
        public FieldType FieldType { get; set; }
        public Extensions.CreateInstance OnCreateInstance { get; set; }

        public FastDeepClonerSettings()
        {
            FieldType = FieldType.FieldInfo;

            // The lambda calls the cached creator at clone time; assign another delegate to
            // control construction.
            OnCreateInstance = (type) =>
            {
                return FastDeepClonerCachedItems.Creator(type);
            };

        }

    }

    public enum FieldType
    {
        PropertyInfo,
        FieldInfo,
        Both
    }

}
