/*
 * Reads a seekable stream into an array sized by its Length, in one Read call, throwing
 * IOException on a short read.
 */
using System.IO;

namespace Veltatec.Base.Utils
{
	public static class StreamUtils
	{
		public static byte[] GetBytes(this Stream stream)
		{
			byte[] bytesInStream = new byte[stream.Length];

			int read = stream.Read(bytesInStream, 0, (int)stream.Length);

			if (read != bytesInStream.Length)
			{
				throw new IOException();
			}

			return bytesInStream;
		}
	}
}
