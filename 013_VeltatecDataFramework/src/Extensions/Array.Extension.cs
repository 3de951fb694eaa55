/*
 * Bounds-checked indexing: an index outside the array yields default(T) instead of throwing.
 */
namespace Veltatec.Data.Framework.Extensions
{
    public static class ArrayExtension
    {
        public static T Get<T>(this T[] array, int index)
        {
            if (index < 0 || index >= array.Length) return default(T);

            return array[index];
        }
    }
}
