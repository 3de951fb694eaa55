/*
 * Holds an object met during cloning plus a string key; ClonerShared matches these by Value
 * reference alone.
 */
namespace Veltatec.Base.FastDeepCloner
{
    class ClonedItems
    {
        public object Value { get; set; }
        public string Key { get; set; }
    }
}
