/*
 * Sends HTTP GET and POST requests and keeps the cookies that servers return, across calls on the
 * same instance. Each request method builds a new CookieContainer and fills it from the shared
 * _cookies collection. It then sends the request and merges the response's cookies back into
 * _cookies by name, so later requests carry them. Results come back as raw bytes (GET and
 * string-body POST) or as UTF-8 text (the form POSTs). Any exception is caught and returned as
 * null, or as an empty string for SendPost. GetCookie reads from that same shared collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;

namespace SybeTec.Code.Common
{
    public class HttpModule
    {
        /// <summary>
        /// Cookies gathered from all responses on this instance. It is null until the first
        /// response that sets a cookie, and from then on it is that response's own collection,
        /// updated in place by later responses.
        /// </summary>
        private CookieCollection _cookies;

        /// <summary>
        /// Sent as the User-Agent and Referer headers on every request. Nothing in this class
        /// assigns them, so both are sent as empty strings.
        /// </summary>
        private string _userAgent = "";
        private string _referer = "";

        public HttpModule()
        {
            // ServicePointManager.DefaultConnectionLimit is static and process-wide, so each
            // construction sets the per-host limit to 200 for every ServicePoint created
            // afterward, not just for this instance.
            ServicePointManager.DefaultConnectionLimit = 200;
        }

        /// <summary>
        /// Has the RemoteCertificateValidationCallback signature and accepts a server certificate
        /// only when the policy check reports no errors at all.
        /// </summary>
        private static bool OnValidationCallback(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        public byte[] SendGetRequest(string url)
        {
            try
            {
                // The `as` cast gives null for URLs that are not HTTP or HTTPS. The next line then
                // throws, and the catch below turns that into a null return.
                var webRequest = WebRequest.Create(url) as HttpWebRequest;
                webRequest.Method = "GET";
                webRequest.KeepAlive = true;
                webRequest.Timeout = 60000;
                webRequest.UserAgent = _userAgent;
                webRequest.Referer = _referer;
                webRequest.Accept = "Keep-Alive";
                // A new container is built per request and filled from _cookies. Between calls,
                // cookies live only in _cookies, not in any container.
                webRequest.CookieContainer = new CookieContainer();
                

                if ((_cookies != null) && (_cookies.Count > 0))
                {
                    webRequest.CookieContainer.Add(_cookies);
                }

                // For 4xx and 5xx statuses GetResponse throws WebException, which the catch turns
                // into null. Callers therefore cannot tell an HTTP error from a network failure.
                var response = webRequest.GetResponse() as HttpWebResponse;
                if (response.Cookies.Count > 0)
                {
                    // The first cookie-bearing response's collection is adopted as is. After that,
                    // each incoming cookie either overwrites the value of a stored cookie with the
                    // same name or is appended. Matching looks at the name only, so same-named
                    // cookies from different domains or paths share one entry. Example: stored
                    // {sid=a} plus response {sid=b, lang=en} gives {sid=b, lang=en}.
                    if (_cookies == null)
                    {
                        _cookies = response.Cookies;
                    }
                    else
                    {
                        foreach (Cookie cookie in response.Cookies)
                        {
                            bool _Exist = false;
                            foreach (Cookie c in _cookies)
                            {
                                if (c.Name == cookie.Name)
                                {
                                    c.Value = cookie.Value;
                                    _Exist = true;
                                    break;
                                }
                            }

                            if (!_Exist) _cookies.Add(cookie);
                        }
                    }
                }

                Stream s = response.GetResponseStream();
                // ContentLength is -1 when the server sends no Content-Length header. In that case
                // ReadToEnd drains the stream, and because Length stays negative the read loop
                // below is skipped.
                int Length = (int)response.ContentLength;
                int offset = 0;
                var buffer = Length < 0 ? ReadToEnd(s) : new byte[Length];
                while (Length > 0)
                {
                    // Read can return fewer bytes than requested, so the loop continues at the new
                    // offset. Example: with Content-Length 1000, a first read of 600 leaves offset
                    // 600 and Length 400 for the next call. If the stream ends early (len 0), the
                    // loop stops and the unread tail of the buffer stays zero.
                    int len = s.Read(buffer, offset, Length);
                    if (len == 0) break;
                    Length -= len;
                    offset += len;
                }
                s.Close();
                response.Close();

                return buffer;
            }
            catch
            {
                return null;
            }
        }

        //没有Content-Length（如分块传输）时读到流结束
        private static byte[] ReadToEnd(Stream s)
        {
            // Copies whatever remains in the stream into memory and returns exactly those bytes;
            // an empty body gives an empty array.
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }

        public byte[] SendPostRequest(string url, string body)
        {
            try
            {
                // ContentLength is the UTF-8 byte count, not the character count. For example,
                // "名=1" is 3 characters but 5 bytes.
                Byte[] bytes = Encoding.UTF8.GetBytes(body);

                var webRequest = WebRequest.Create(url) as HttpWebRequest;
                webRequest.Method = "POST";
                webRequest.ContentLength = bytes.Length;
                webRequest.KeepAlive = true;
                webRequest.UserAgent = _userAgent;
                webRequest.Referer = _referer;
                webRequest.Timeout = 60000;
                webRequest.CookieContainer = new CookieContainer();
                if ((_cookies != null) && (_cookies.Count > 0))
                {
                    webRequest.CookieContainer.Add(_cookies);
                }

                // HttpWebRequest requires ContentLength to be set before the request stream is
                // obtained, so the header setup above must come first.
                Stream stream = webRequest.GetRequestStream();
                stream.Write(bytes, 0, bytes.Length);

                var response = webRequest.GetResponse() as HttpWebResponse;
                if (response.Cookies.Count > 0)
                {
                    if (_cookies == null)
                    {
                        _cookies = response.Cookies;
                    }
                    else
                    {
                        foreach (Cookie cookie in response.Cookies)
                        {
                            bool _Exist = false;
                            foreach (Cookie c in _cookies)
                            {
                                if (c.Name == cookie.Name)
                                {
                                    c.Value = cookie.Value;
                                    _Exist = true;
                                    break;
                                }
                            }

                            if (!_Exist) _cookies.Add(cookie);
                        }
                    }
                }


                Stream s = response.GetResponseStream();
                int Length = (int)response.ContentLength;
                int offset = 0;
                var buffer = Length < 0 ? ReadToEnd(s) : new byte[Length];
                while (Length > 0)
                {
                    int len = s.Read(buffer, offset, Length);
                    if (len == 0) break;
                    Length -= len;
                    offset += len;
                }
                s.Close();
                response.Close();

                return buffer;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Posts form data and returns the response as text. Values are URL-encoded but keys are
        /// sent as given. For example, {a:"x y", b:"1&amp;2"} becomes "a=x+y&amp;b=1%262". When the
        /// dictionary is null or empty, str stays null and no body is written.
        /// </summary>
        public string SendPostRequest(string url, Dictionary<string, string> keyvalues)
        {
            try
            {
                // Build a string with all the params, properly encoded.
                string str = null;
                if (keyvalues != null && keyvalues.Count > 0)
                {
                    foreach (var item in keyvalues)
                    {
                        str += item.Key + "=" + HttpUtility.UrlEncode(item.Value) + "&";
                    }
                    // Removes the '&' that was appended after the last pair.
                    str = str.TrimEnd('&');
                }

                // Encode the parameters as form data:
                Encoding enc = Encoding.UTF8;


                // Configure the request:
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.KeepAlive = true;
                request.UserAgent = _userAgent;
                request.Timeout = 60000;
                // Redirects are not followed, so a 3xx response is read here directly, and any
                // cookies it sets are merged into _cookies.
                request.AllowAutoRedirect = false;
                request.Referer = _referer;
                request.CookieContainer = new CookieContainer();
                if ((_cookies != null) && (_cookies.Count > 0))
                {
                    request.CookieContainer.Add(_cookies);
                }

                // Write the request params to the request stream:
                if (str != null)
                {
                    byte[] bytes = enc.GetBytes(str);
                    Stream s = request.GetRequestStream();
                    s.Write(bytes, 0, bytes.Length);
                    s.Close();
                }

                // Execute the query:
                string textResult = string.Empty;
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                if (response.Cookies.Count > 0)
                {
                    if (_cookies == null)
                    {
                        _cookies = response.Cookies;
                    }
                    else
                    {
                        foreach (Cookie cookie in response.Cookies)
                        {
                            bool _Exist = false;
                            foreach (Cookie c in _cookies)
                            {
                                if (c.Name == cookie.Name)
                                {
                                    c.Value = cookie.Value;
                                    _Exist = true;
                                    break;
                                }
                            }

                            if (!_Exist) _cookies.Add(cookie);
                        }
                    }
                }

                Stream stream = response.GetResponseStream();
                // The body is decoded as UTF-8 whatever charset the response's Content-Type
                // declares.
                using (StreamReader sr = new StreamReader(stream, enc))
                {
                    textResult = sr.ReadToEnd();
                }
                stream.Close();
                response.Close();
                return textResult;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Posts an already-encoded form body and returns the final page as UTF-8 text. Unlike the
        /// dictionary overload, it follows redirects and returns an empty string rather than null
        /// on failure.
        /// </summary>
        public string SendPost(string posturl, string postData)
        {
            try
            {
                Stream outstream = null;

                Encoding encoding = Encoding.UTF8;
                byte[] data = encoding.GetBytes(postData);
                // 准备请求...
                // 设置参数
                HttpWebRequest request = null;
                request = WebRequest.Create(posturl) as HttpWebRequest;
                request.CookieContainer = new CookieContainer();
                if ((_cookies != null) && (_cookies.Count > 0))
                {
                    request.CookieContainer.Add(_cookies);
                }
                // With automatic redirects, the merged cookies and the returned text come from the
                // final response after all redirects.
                request.AllowAutoRedirect = true;
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = data.Length;

                request.UserAgent = _userAgent;
                request.Timeout = 60000;
                request.Referer = _referer;


                outstream = request.GetRequestStream();
                outstream.Write(data, 0, data.Length);
                outstream.Close();

                //发送请求并获取相应回应数据
                string result = string.Empty;

                HttpWebResponse response = request.GetResponse() as HttpWebResponse;

                if (response.Cookies.Count > 0)
                {
                    if (_cookies == null)
                    {
                        _cookies = response.Cookies;
                    }
                    else
                    {
                        foreach (Cookie cookie in response.Cookies)
                        {
                            bool _Exist = false;
                            foreach (Cookie c in _cookies)
                            {
                                if (c.Name == cookie.Name)
                                {
                                    c.Value = cookie.Value;
                                    _Exist = true;
                                    break;
                                }
                            }

                            if (!_Exist) _cookies.Add(cookie);
                        }
                    }
                }

                Stream instream = response.GetResponseStream();

                using (StreamReader sr = new StreamReader(instream, encoding))
                {
                    //返回结果网页（html）代码
                    result = sr.ReadToEnd();
                }
                instream.Close();

                response.Close();

                return result;
            }
            catch
            {
                // Failure returns an empty string, which a caller cannot tell apart from a
                // successful response with an empty body.
                return string.Empty;
            }



        }

        /// <summary>
        /// Returns the first stored cookie whose name matches exactly, or null if there is none or
        /// no cookies have been received yet. The returned object is the instance held in _cookies,
        /// so changing its Value changes what later requests send.
        /// </summary>
        public Cookie GetCookie(string name)
        {
            Cookie _cookie = null;
            if (_cookies != null && _cookies.Count > 0)
            {
                foreach (Cookie c in _cookies)
                {
                    if (c.Name == name)
                    {
                        _cookie = c;
                        break;
                    }
                }
            }
            return _cookie;
        }

        /// <summary>
        /// Lists every cookie in a CookieContainer by reading its non-public fields through
        /// reflection. It reads m_domainTable, a Hashtable of per-domain path lists, and then each
        /// list's m_list, a SortedList of CookieCollections. It depends on those private fields
        /// existing with exactly these names and types in the runtime's CookieContainer.
        /// </summary>
        private List<Cookie> GetAllCookies(CookieContainer cc)
        {
            List<Cookie> lstCookies = new List<Cookie>();

            Hashtable table = (Hashtable)cc.GetType().InvokeMember("m_domainTable",
                        System.Reflection.BindingFlags.NonPublic |
                        System.Reflection.BindingFlags.GetField |
                        System.Reflection.BindingFlags.Instance,
                        null,
                        cc,
                        new object[] { });

            foreach (object pathList in table.Values)
            {
                SortedList lstCookieCol = (SortedList)pathList.GetType().InvokeMember("m_list",
                            System.Reflection.BindingFlags.NonPublic |
                            System.Reflection.BindingFlags.GetField
                            | System.Reflection.BindingFlags.Instance,
                            null,
                            pathList,
                            new object[] { });
                // The flattened order follows Hashtable enumeration across domains, so no
                // particular domain order is guaranteed.
                foreach (CookieCollection colCookies in lstCookieCol.Values)
                    foreach (Cookie c in colCookies) lstCookies.Add(c);
            }

            return lstCookies;
        }
    }
}
