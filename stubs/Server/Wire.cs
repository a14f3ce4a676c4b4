// Part of the stand-in for the call-centre server (stubs/Server): reply bodies and the client's wire encodings.
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace SybeTecServer
{
    /// <summary>What a handler sends back.</summary>
    public class Reply
    {
        public int Status = 200;
        public string ContentType = "text/plain; charset=utf-8";
        public byte[] Body = new byte[0];

        /// <summary>Plain JSON (API replies, the dispatch lookup).</summary>
        public static Reply Json(object value, int status = 200)
        {
            return new Reply { Status = status, ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(Wire.ToJson(value)) };
        }

        /// <summary>base64(gzip(UTF-8 JSON)): what the client reads with GZipUtil.DecompressString (login and sync replies).</summary>
        public static Reply Packed(object value)
        {
            return Text(Wire.CompressString(Wire.ToJson(value)));
        }

        public static Reply Text(string text, int status = 200)
        {
            return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(text ?? "") };
        }
    }

    /// <summary>The client's encodings, done the same way on this side.</summary>
    public static class Wire
    {
        /// <summary>Dates as the client's Newtonsoft reads them back into DateTime ("2024-01-01T08:00:00", no offset).</summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            DateFormatString = "yyyy-MM-dd'T'HH:mm:ss",
        };

        public static string ToJson(object value)
        {
            return JsonConvert.SerializeObject(value, Formatting.None, Settings);
        }

        /// <summary>= the client's Encryption.Encrypt32Bit: MD5 of the UTF-8 bytes, each byte as upper-case hex WITHOUT zero padding ("X", not "X2").</summary>
        public static string Encrypt32Bit(string password)
        {
            StringBuilder sb = new StringBuilder();
            using (MD5 md5 = MD5.Create())
            {
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(password ?? "")))
                {
                    sb.Append(b.ToString("X"));
                }
            }
            return sb.ToString();
        }

        /// <summary>= the client's GZipUtil.CompressString: UTF-8, GZip, Base64.</summary>
        public static string CompressString(string text)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress, true))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
                    gz.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>= the client's GZipUtil.DecompressString (for tests reading replies).</summary>
        public static string DecompressString(string base64)
        {
            using (MemoryStream input = new MemoryStream(Convert.FromBase64String(base64)))
            using (GZipStream gz = new GZipStream(input, CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(gz, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
