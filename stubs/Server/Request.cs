// Part of the stand-in for the call-centre server (stubs/Server): the parsed request and the multipart/form-data parser.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace SybeTecServer
{
    /// <summary>A file part of a multipart POST (the client names it "file").</summary>
    public class PostedFile
    {
        public string FieldName;
        public string FileName;
        public string ContentType;
        public byte[] Data;
    }

    /// <summary>One request, read whole: path, query, form fields (multipart or url-encoded, UTF-8) and files.</summary>
    public class Request
    {
        public string Method;
        /// <summary>Decoded path, "//" collapsed, no trailing "/" (e.g. "/api/login").</summary>
        public string Path;
        /// <summary>For a "/prefix/*" route: the rest of the path after the prefix (e.g. the account id).</summary>
        public string PathArg;
        /// <summary>Host header as the client sent it, e.g. "127.0.0.1:8086".</summary>
        public string Host;
        public string RemoteIp;
        /// <summary>The multipart field "action" (null when absent).</summary>
        public string Action;
        public List<KeyValuePair<string, string>> Query = new List<KeyValuePair<string, string>>();
        public List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
        public List<PostedFile> Files = new List<PostedFile>();

        /// <summary>Form field by name: exact name first, then ignoring case; null when absent.</summary>
        public string Field(string name)
        {
            return Find(Fields, name);
        }

        /// <summary>Query-string value by name: exact name first, then ignoring case; null when absent.</summary>
        public string Q(string name)
        {
            return Find(Query, name);
        }

        /// <summary>Form field, else query-string value.</summary>
        public string Param(string name)
        {
            return Field(name) ?? Q(name);
        }

        public long ParamLong(string name, long fallback = 0)
        {
            long v;
            return long.TryParse((Param(name) ?? "").Trim(), out v) ? v : fallback;
        }

        public PostedFile File(string fieldName = "file")
        {
            return Files.FirstOrDefault(f => f.FieldName == fieldName);
        }

        private static string Find(List<KeyValuePair<string, string>> list, string name)
        {
            foreach (KeyValuePair<string, string> kv in list) if (kv.Key == name) return kv.Value;
            foreach (KeyValuePair<string, string> kv in list) if (string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase)) return kv.Value;
            return null;
        }

        public static Request Read(HttpListenerRequest hr)
        {
            Request req = new Request();
            req.Method = hr.HttpMethod;
            req.Host = hr.Headers["Host"] ?? hr.UserHostName ?? "";
            req.RemoteIp = hr.RemoteEndPoint != null ? hr.RemoteEndPoint.Address.ToString() : "";
            string raw = hr.RawUrl ?? "/";
            int q = raw.IndexOf('?');
            req.Path = NormalizePath(Uri.UnescapeDataString(q < 0 ? raw : raw.Substring(0, q)));
            if (q >= 0) req.Query = ParseUrlEncoded(raw.Substring(q + 1));

            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                if (hr.HasEntityBody) hr.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            string contentType = hr.ContentType ?? "";
            if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                ParseMultipart(body, Boundary(contentType), req);
            }
            else if (contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
            {
                req.Fields = ParseUrlEncoded(Encoding.UTF8.GetString(body));
            }
            req.Action = req.Field("action");
            return req;
        }

        /// <summary>"//api//login/" -> "/api/login" (the client sometimes doubles the slash).</summary>
        public static string NormalizePath(string path)
        {
            string[] parts = (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            return "/" + string.Join("/", parts);
        }

        public static List<KeyValuePair<string, string>> ParseUrlEncoded(string s)
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            foreach (string pair in (s ?? "").Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string k = eq < 0 ? pair : pair.Substring(0, eq);
                string v = eq < 0 ? "" : pair.Substring(eq + 1);
                list.Add(new KeyValuePair<string, string>(Unescape(k), Unescape(v)));
            }
            return list;
        }

        private static string Unescape(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        private static string Boundary(string contentType)
        {
            foreach (string piece in contentType.Split(';'))
            {
                string p = piece.Trim();
                if (p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
                {
                    return p.Substring("boundary=".Length).Trim('"');
                }
            }
            throw new InvalidDataException("multipart request without boundary");
        }

        /// <summary>
        /// multipart/form-data: parts separated by "--boundary", each "headers CRLF CRLF content CRLF".
        /// Fields are UTF-8 text; a part with a filename goes to Files.
        /// </summary>
        public static void ParseMultipart(byte[] body, string boundary, Request req)
        {
            byte[] first = Encoding.ASCII.GetBytes("--" + boundary);
            byte[] next = Encoding.ASCII.GetBytes("\r\n--" + boundary);
            int pos = IndexOf(body, first, 0);
            if (pos < 0) return;
            pos += first.Length;
            while (true)
            {
                if (pos + 2 <= body.Length && body[pos] == '-' && body[pos + 1] == '-') break; // closing delimiter
                int lineEnd = IndexOf(body, new byte[] { 13, 10 }, pos);
                if (lineEnd < 0) break;
                int partStart = lineEnd + 2;
                int partEnd = IndexOf(body, next, partStart);
                if (partEnd < 0) break;
                AddPart(body, partStart, partEnd, req);
                pos = partEnd + next.Length;
            }
        }

        private static void AddPart(byte[] body, int start, int end, Request req)
        {
            int headEnd = IndexOf(body, new byte[] { 13, 10, 13, 10 }, start);
            if (headEnd < 0 || headEnd > end) return;
            string headers = Encoding.UTF8.GetString(body, start, headEnd - start);
            int dataStart = headEnd + 4;
            byte[] data = new byte[end - dataStart];
            Buffer.BlockCopy(body, dataStart, data, 0, data.Length);

            string name = null, fileName = null, type = null;
            foreach (string line in headers.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = line.IndexOf(':');
                if (colon < 0) continue;
                string hname = line.Substring(0, colon).Trim();
                string hvalue = line.Substring(colon + 1).Trim();
                if (hname.Equals("Content-Disposition", StringComparison.OrdinalIgnoreCase))
                {
                    name = HeaderParam(hvalue, "name");
                    fileName = HeaderParam(hvalue, "filename");
                    string extended = HeaderParam(hvalue, "filename*"); // RFC 5987: utf-8''%E5%A4%B4.png
                    if (extended != null && extended.IndexOf("''") > 0)
                    {
                        fileName = Uri.UnescapeDataString(extended.Substring(extended.IndexOf("''") + 2));
                    }
                    else if (fileName != null && fileName.StartsWith("=?utf-8?B?", StringComparison.OrdinalIgnoreCase) && fileName.EndsWith("?="))
                    {
                        fileName = Encoding.UTF8.GetString(Convert.FromBase64String(fileName.Substring(10, fileName.Length - 12))); // RFC 2047
                    }
                }
                else if (hname.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    type = hvalue;
                }
            }
            if (name == null) return;
            if (fileName != null)
            {
                req.Files.Add(new PostedFile { FieldName = name, FileName = fileName, ContentType = type, Data = data });
            }
            else
            {
                req.Fields.Add(new KeyValuePair<string, string>(name, Encoding.UTF8.GetString(data)));
            }
        }

        /// <summary>Value of name="..." (or name=...) in a Content-Disposition header.</summary>
        private static string HeaderParam(string header, string param)
        {
            foreach (string piece in header.Split(';'))
            {
                string p = piece.Trim();
                if (p.StartsWith(param + "=", StringComparison.OrdinalIgnoreCase))
                {
                    string v = p.Substring(param.Length + 1).Trim();
                    if (v.Length >= 2 && v[0] == '"' && v[v.Length - 1] == '"') v = v.Substring(1, v.Length - 2);
                    return v;
                }
            }
            return null;
        }

        private static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = Math.Max(from, 0); i <= hay.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }
    }
}
