namespace Veltatec.Base.FastDeepCloner
{
    /// <summary>
    /// One field or property of a type, as the cloner reads and writes it.
    /// </summary>
    public interface IFastDeepClonerProperty
    {
        string Name { get; }

        /// <summary>
        /// False for a property without a getter. Fields can always be read.
        /// </summary>
        bool CanRead { get; }

        /// <summary>
        /// True when the member carries [FastDeepClonerIgnore].
        /// </summary>
        bool FastDeepClonerIgnore { get; }

        /// <summary>
        /// True when the declared member type is one of the leaf types, whose values are assigned
        /// by reference instead of cloned.
        /// </summary>
        bool IsInternalType { get; }

        object GetValue(object o);

        void SetValue(object o, object value);
    }
}
