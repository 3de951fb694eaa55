/*
 * Returns the params argument list as an object array, the same array when one is passed.
 */
namespace Veltatec.Common.Collections
{
    public static class ObjectArray
    {
        public static object[] New(params object[] array) => array;
    }
}
