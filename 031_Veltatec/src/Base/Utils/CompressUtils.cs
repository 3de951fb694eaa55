/*
 * GZip compression for strings, byte arrays, streams and files, plus a Base64 wrapper for text.
 * String methods encode as UTF-8 before zipping and decode as UTF-8 after unzipping. All paths
 * copy data through the private CopyTo loop. File compression writes a sibling ".gz" file unless a
 * name is given, and decompression strips the last extension.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Veltatec.Base.Utils {
    public static class CompressUtils {
        /// <summary>
        /// Any read or write error propagates to the caller.
        /// </summary>
        private static void CopyTo(Stream src, Stream dest) {
            try {
                // A 4096-byte buffer moves data in chunks, so the input is never loaded whole into
                // the buffer.
                var bytes = new byte[4096];

                int cnt;

                // Read returns 0 only at end of stream, which ends the loop.
                while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0) {
                    dest.Write(bytes, 0, cnt);
                }

            }
            catch {
                throw;
            }
        }

        public static byte[] Zip(this string str) {
            var bytes = Encoding.UTF8.GetBytes(str);
            return Zip(bytes);
        }

        public static byte[] Zip(this byte[] bytes) {
            using (var msi = new MemoryStream(bytes)) {
                using (var mso = new MemoryStream()) {
                    // The GZipStream must be disposed before ToArray so that its final block and
                    // footer are written to mso.
                    using (var gs = new GZipStream(mso, CompressionMode.Compress)) {
                        CopyTo(msi, gs);
                    }

                    return mso.ToArray();
                }
            }
        }

        public static string UnZip(this byte[] bytes) {
            return Encoding.UTF8.GetString(UnZipToBytes(bytes));
        }

        public static Stream UnZip(this Stream msi) {
            var ms = new MemoryStream();
            // Disposing the GZipStream also closes msi, so the caller's input stream is unusable
            // after this call.
            using (var gs = new GZipStream(msi, CompressionMode.Decompress)) {
                CopyTo(gs, ms);
            }

            // The result is rewound so callers can read it from the start.
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }

        public static byte[] UnZipToBytes(this byte[] bytes) {

            // A null input returns null instead of throwing, and UnZip(byte[]) inherits this only
            // up to the UTF-8 decode.
            if (bytes == null) {
                return null;
            }

            using (var msi = new MemoryStream(bytes)) {
                using (var mso = new MemoryStream()) {
                    using (var gs = new GZipStream(msi, CompressionMode.Decompress)) {
                        CopyTo(gs, mso);
                    }

                    return mso.ToArray();
                }
            }
        }

        public static string Compress(string fullName, string compressedFileName = null) {
            return Compress(new FileInfo(fullName), compressedFileName);
        }

        public static string Compress(FileInfo fi, string compressedFileName = null) {

            if (string.IsNullOrEmpty(compressedFileName)) {
                // For example "C:\data\log.txt" becomes "C:\data\log.txt.gz".
                compressedFileName = fi.FullName + ".gz";
            }

            using (var originalFileStream = fi.OpenRead()) {

                // Hidden files and files already ending in ".gz" are skipped: the target name is
                // returned but nothing is written.
                if ((File.GetAttributes(fi.FullName) & FileAttributes.Hidden) == FileAttributes.Hidden || (fi.Extension == ".gz")) {

                    return compressedFileName;

                }

                using (var compressedFileStream = File.Create(compressedFileName)) {
                    using (var zipStream = new GZipStream(compressedFileStream, CompressionMode.Compress)) {
                        CopyTo(originalFileStream, zipStream);
                        // Returning inside the using blocks still disposes both streams, which
                        // flushes the gzip footer to disk.
                        return compressedFileName;
                    }
                }
            }
        }

        public static void Decompress(FileInfo fi) {
            using (var originalFileStream = fi.OpenRead()) {
                string currentFileName = fi.FullName;
                // Removes the extension: "report.txt.gz" becomes "report.txt".
                string newFileName = currentFileName.Remove(currentFileName.Length - fi.Extension.Length);

                using (var decompressedFileStream = File.Create(newFileName)) {
                    using (var decompressionStream = new GZipStream(originalFileStream, CompressionMode.Decompress)) {
                        CopyTo(decompressionStream, decompressedFileStream);
                    }
                }
            }
        }

        /// <summary>
        /// Produces text that UnZipFromBase64String reverses: UTF-8, gzip, then Base64.
        /// </summary>
        public static string ZipToBase64String(this string value) {
            var bytes = Zip(value);
            return Convert.ToBase64String(bytes);
        }

        public static string UnZipFromBase64String(this string base64String) {
            // Throws FormatException when the input is not valid Base64.
            var bytes = Convert.FromBase64String(base64String);
            return UnZip(bytes);
        }
    }
}
