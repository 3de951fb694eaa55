/*
 * Deep-copies an object by serializing it with BinaryFormatter into memory and deserializing the
 * result.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;

namespace Veltatec.Data.Framework.Util
{
	public static class ObjectCopier
	{
        /// <summary> Perform a deep Copy of the object. </summary>
        /// <typeparam name="T">The type of object being copied.</typeparam>
        /// <param name="source">The object instance to copy.</param>
        /// <returns>The copied object.</returns>
        public static T Clone<T>(T source)
		{
			// The check uses the static type T and runs before the null check, so a null source of
			// a non-serializable type still throws.
			if (!typeof(T).IsSerializable)
			{
				throw new ArgumentException("The type must be serializable.", nameof(source));
			}

			// Don't serialize a null object, simply return the default for that object
            if (source == null)
            {
                return default(T);
            }

            var formatter = new BinaryFormatter();

            using (var stream = new MemoryStream())
			{
				formatter.Serialize(stream, source);
				// The stream must be rewound to the start before deserializing what was just
				// written.
				stream.Seek(0, SeekOrigin.Begin);
                var result = (T)formatter.Deserialize(stream);

                return result;
            }
        }

      
    }
}
