/*
 * Converts bytes to and from GZip format using in-memory streams. For text, it chains UTF-8
 * encoding, compression and Base64 so that compressed data can be held in a string.
 * DecompressString reverses CompressString step by step, so a round trip returns the original
 * text.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace SybeTec.Code.Common
{
    public class GZipUtil
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] Compress(byte[] data)
        {
            try
            {
                MemoryStream ms = new MemoryStream();
                // The true argument leaves ms open after the GZip stream closes, so the compressed
                // bytes can still be read from it.
                GZipStream compressedzipStream = new GZipStream(ms, CompressionMode.Compress, true);
                compressedzipStream.Write(data, 0, data.Length);
                // Closing flushes the last block and the GZip footer, so ms.Length is complete
                // only after this call.
                compressedzipStream.Close();
                byte[] buffer = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(buffer, 0, buffer.Length);
                ms.Close();
                return buffer;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception that carries only the original
                // message.
                throw new Exception(ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] Decompress(byte[] data)
        {
            try
            {
                MemoryStream ms = new MemoryStream(data);
                GZipStream compressedzipStream = new GZipStream(ms, CompressionMode.Decompress, true);
                MemoryStream decompressedStream = new MemoryStream();
                byte[] buffer = new byte[4096];
                // The output size is not known in advance, so this reads 4096-byte chunks until
                // Read returns 0.
                while (true)
                {
                    int n = compressedzipStream.Read(buffer, 0, buffer.Length);
                    if (n <= 0) { break; }
                    decompressedStream.Write(buffer, 0, n);
                }
                compressedzipStream.Close();
                ms.Close();
                decompressedStream.Position = 0;
                buffer = decompressedStream.ToArray();
                decompressedStream.Close();
                return buffer;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CompressString(string str)
        {
            // For example, "abc" becomes 3 UTF-8 bytes, which are gzipped and then Base64-encoded.
            // An empty string still gives non-empty output, because GZip writes a header and
            // footer.
            byte[] compressBeforeByte = Encoding.UTF8.GetBytes(str);
            byte[] compressAfterByte = Compress(compressBeforeByte);
            string strAfter = Convert.ToBase64String(compressAfterByte);
            return strAfter;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DecompressString(string str)
        {
            byte[] compressBeforeByte = Convert.FromBase64String(str);
            byte[] compressAfterByte = Decompress(compressBeforeByte);
            string strAfter = Encoding.UTF8.GetString(compressAfterByte);
            return strAfter;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GZipUtil()
        {
            
        }
    }
}
