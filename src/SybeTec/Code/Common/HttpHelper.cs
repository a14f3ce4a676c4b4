using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace SybeTec.Code.Common
{
    /// <summary>
    /// HTTP请求：添加了提交字段时POST（PostMode 1 表单编码，2 multipart），否则GET；每次请求后清空提交字段
    /// </summary>
    public class HttpHelper
    {
        readonly List<KeyValuePair<string, string>> postKeys = new List<KeyValuePair<string, string>>();
        readonly List<KeyValuePair<string, string>> postFiles = new List<KeyValuePair<string, string>>();
        CookieContainer cookies = new CookieContainer();

        public int PostMode { get; set; } = 1;
        public bool HandleCookies { get; set; }
        public bool KeepAlive { get; set; } = true;
        /// <summary>超时(秒)</summary>
        public int Timeout { get; set; } = 100;
        public bool Error { get; private set; }
        public string ErrorMsg { get; private set; } = string.Empty;

        public void AddPostKey(string key, string value)
        {
            postKeys.Add(new KeyValuePair<string, string>(key, value ?? string.Empty));
        }

        public bool AddPostFile(string key, string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                Error = true;
                ErrorMsg = "File not found: " + filePath;
                return false;
            }
            postFiles.Add(new KeyValuePair<string, string>(key, filePath));
            return true;
        }

        public string GetUrl(string url)
        {
            StreamReader reader = GetUrlStream(url);
            if (reader == null)
            {
                return string.Empty;
            }
            using (reader)
            {
                return reader.ReadToEnd();
            }
        }

        public StreamReader GetUrlStream(string url)
        {
            Error = false;
            ErrorMsg = string.Empty;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = Timeout * 1000;
                request.ReadWriteTimeout = Timeout * 1000;
                request.KeepAlive = KeepAlive;
                if (HandleCookies)
                {
                    request.CookieContainer = cookies;
                }
                if (postKeys.Count > 0 || postFiles.Count > 0)
                {
                    request.Method = "POST";
                    byte[] body = PostMode == 2 ? Multipart(request) : UrlEncoded(request);
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                return new StreamReader(response.GetResponseStream(), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                Error = true;
                ErrorMsg = ex.Message;
                WebException webEx = ex as WebException;
                if (webEx != null && webEx.Response != null) webEx.Response.Close();
                return null;
            }
            finally
            {
                postKeys.Clear();
                postFiles.Clear();
            }
        }

        byte[] UrlEncoded(HttpWebRequest request)
        {
            request.ContentType = "application/x-www-form-urlencoded";
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in postKeys)
            {
                sb.Append(sb.Length > 0 ? "&" : "").Append(HttpUtility.UrlEncode(pair.Key)).Append('=').Append(HttpUtility.UrlEncode(pair.Value));
            }
            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        byte[] Multipart(HttpWebRequest request)
        {
            string boundary = "----SybeTec" + DateTime.Now.Ticks.ToString("x");
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            using (MemoryStream ms = new MemoryStream())
            {
                Action<string> write = text => { byte[] b = Encoding.UTF8.GetBytes(text); ms.Write(b, 0, b.Length); };
                foreach (KeyValuePair<string, string> pair in postKeys)
                {
                    write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + pair.Key + "\"\r\n\r\n" + pair.Value + "\r\n");
                }
                foreach (KeyValuePair<string, string> file in postFiles)
                {
                    write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + file.Key + "\"; filename=\"" + Path.GetFileName(file.Value) + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                    byte[] data = File.ReadAllBytes(file.Value);
                    ms.Write(data, 0, data.Length);
                    write("\r\n");
                }
                write("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }
}
