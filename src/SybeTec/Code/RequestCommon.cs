/*
 * Sends form requests through HttpHelper and returns the server's response text, or a fixed
 * Chinese error message when the request or a file attachment fails; the detail of the failure
 * goes to LogHelper. The HttpGetData overloads add OperatorID and SID from Config and an action
 * field before the caller's fields. HttpGet sends only action, or nothing, plus the caller's
 * fields. Each call builds its own HttpHelper, so nothing carries over between requests.
 * TestPageURL is separate: it issues a HEAD request and reports only whether the server answers
 * 200 OK.
 */
using SybeTec.Code.Common;
using System.Collections.Generic;  

namespace SybeTec.Code 
{
    /// <summary>
    /// Callers can tell a failure from a response only by comparing the returned text with the
    /// error messages set below.
    /// </summary>
    public class RequestCommon
    {  
        /// <summary>
        /// 通过HTTP请求服务器并且返回结果
        /// </summary> 
        /// <returns></returns>
        public static string HttpGetData(string url, string act,Dictionary<string,string> dicData =null)
        {
            string result = string.Empty;
            var http = new HttpHelper(); 
            http.PostMode = 2;
            // The identity fields are read from Config on each call, so they carry its current
            // values.
            http.AddPostKey("OperatorID", Config.OperatorID.ToString());
            http.AddPostKey("SID", Config.SID.ToString());
            http.AddPostKey("action", act);
            if (dicData != null)
            {
                foreach (var item in dicData)
                {
                    // This overload sends null values as empty strings. The other HttpGetData
                    // overloads pass them to AddPostKey unchanged.
                    http.AddPostKey(item.Key, item.Value == null ? string.Empty : item.Value);
                }
            }
          
            // A failed request is reported through http.Error after GetUrl returns, not by an
            // exception, so the flag must be checked before the result is used.
            result = http.GetUrl(url);
            if (http.Error)
            {
                // The message replaces whatever GetUrl returned, and the technical detail goes
                // only to the log.
                result = "连接服务器发生异常";
                LogHelper.Log("HTTP请求错误:" + http.ErrorMsg);
                return result;
            }
            
            return result; 
        }


        /// <summary>
        /// 通过HTTP请求服务器并且返回结果
        /// </summary> 
        /// <param name="url"></param>
        /// <param name="act"></param>
        /// <param name="dicData"></param>
        /// <param name="uploadfile"></param>
        /// <returns></returns>
        public static string HttpGetData(string url, string act, string uploadfile,Dictionary<string, string> dicData = null)
        {
            string result = string.Empty;
            var http = new HttpHelper();
            http.PostMode = 2;
            // Unlike the first overload, this one sets Timeout to 30, so the request runs with
            // that limit rather than HttpHelper's default.
            http.Timeout = 30;
            http.AddPostKey("OperatorID", Config.OperatorID.ToString());
            http.AddPostKey("SID", Config.SID.ToString());
            http.AddPostKey("action", act);
            // A call of the form HttpGetData(url, act, dict) binds to the first overload, because
            // C# prefers the candidate that needs no default arguments. This overload is reached
            // by passing a file path as the third argument.
            if(dicData!=null)
            {
                foreach (var item in dicData)
                {
                    http.AddPostKey(item.Key, item.Value);
                }
            }  
            // A null or empty path sends no file. A file that cannot be attached ends the call
            // before any request is made and returns its own error text.
            if (!string.IsNullOrEmpty(uploadfile))
            {
                if (!http.AddPostFile( "file",uploadfile))
                {
                    result = "上传文件发生异常!";
                    LogHelper.Log("上传文件发生异常:" + http.ErrorMsg);
                    return result;
                }
            }
            result = http.GetUrl(url);
            if (http.Error)
            {
                result = "连接服务器发生异常";
                LogHelper.Log("HTTP请求错误:" + http.ErrorMsg);
                return result;
            }
            return result;
        }

        /// <summary>
        /// 通过HTTP请求服务器并且返回结果
        /// </summary>
        /// <param name="url"></param>
        /// <param name="act"></param>
        /// <param name="dicData"></param>
        /// <param name="uploadfile"></param>
        /// <returns></returns>
        public static string HttpGetData(string url, string act, Dictionary<string, string> dicData, string uploadfile = "")
        {
            // Same steps as the previous overload with the dictionary and file in the other order,
            // so callers can pass the file last or leave it out.
            string result = string.Empty;
            var http = new HttpHelper();
            http.PostMode = 2;
            http.Timeout = 30;
            http.AddPostKey("OperatorID", Config.OperatorID.ToString());
            http.AddPostKey("SID", Config.SID.ToString());
            http.AddPostKey("action", act);
            if (dicData != null)
            {
                foreach (var item in dicData)
                {
                    http.AddPostKey(item.Key, item.Value);
                }
            }
            if (!string.IsNullOrEmpty(uploadfile))
            {
                if (!http.AddPostFile("file", uploadfile))
                {
                    result = "上传文件发生异常!";
                    LogHelper.Log("上传文件发生异常:" + http.ErrorMsg);
                    return result;
                }
            }
            result = http.GetUrl(url);
            if (http.Error)
            {
                result = "连接服务器发生异常";
                LogHelper.Log("HTTP请求错误:" + http.ErrorMsg);
                return result;
            }
            return result;
        }

        /// <summary>
        /// 通过HTTP请求服务器并且返回结果
        /// </summary> 
        /// <param name="url"></param>
        /// <param name="act"></param>
        /// <param name="dicData"></param>
        /// <param name="uploadfile"></param>
        /// <returns></returns>
        public static string HttpGet(string url, string act, Dictionary<string, string> dicData = null,string uploadfile = "")
        {
            string result = string.Empty;
            var http = new HttpHelper();
            http.PostMode = 2;
            // Unlike HttpGetData, no OperatorID or SID fields are sent, only action and the
            // caller's fields.
            http.AddPostKey( "action", act);
            if (dicData != null)
            {
                foreach (var item in dicData)
                {
                    http.AddPostKey(item.Key, item.Value == null ? string.Empty : item.Value);
                }
            }
            if(!string.IsNullOrEmpty(uploadfile))
            {
                if (!http.AddPostFile("file", uploadfile))
                {
                    result = "上传文件发生异常!";
                    LogHelper.Log("上传文件发生异常:" + http.ErrorMsg);
                    return result;
                }
            }
            result = http.GetUrl(url);
            if (http.Error)
            {
                result = "连接服务器发生异常";
                LogHelper.Log("HTTP请求错误:" + http.ErrorMsg);
                return result;
            }

            return result;
        }

        /// <summary>
        /// 通过HTTP请求服务器并且返回结果
        /// </summary> 
        /// <param name="url"></param>
        /// <param name="dicData"></param>
        /// <returns></returns>
        public static string HttpGet(string url,  Dictionary<string, string> dicData = null)
        {
            string result = string.Empty;
            var http = new HttpHelper(); 
            // PostMode is set only when there are fields to send. With a null dictionary the
            // request runs in HttpHelper's default mode.
            if (dicData != null)
            {
                http.PostMode = 2;
                foreach (var item in dicData)
                {
                    http.AddPostKey(item.Key, item.Value == null ? string.Empty : item.Value);
                }
            } 
            result = http.GetUrl(url);
            if (http.Error)
            {
                result = "连接服务器发生异常";
                LogHelper.Log("HTTP请求错误:" + http.ErrorMsg);
                return result;
            }

            return result;
        }

/// <summary>
        /// 检测服务器是否锁死
        /// </summary>
        /// <param name="url"></param>
        /// <param name="prefix"></param>
        /// <returns></returns>
        public static bool TestPageURL(string url, string prefix = null)
        {
            try
            {
                if (!string.IsNullOrEmpty(prefix) && string.Compare(prefix, url.Substring(0, prefix.Length)) == 0)
                { 
                    url = url.Substring(prefix.Length);
                }
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);

                request.UserAgent = "url-checker";
                // HEAD fetches only the status and headers, so no body is downloaded.
                request.Method = "HEAD";
                // HttpWebRequest throws WebException for error statuses such as 404 or 500, so
                // those reach the first catch. The StatusCode test covers the remaining non-error
                // codes.
                System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    response.Close();
                    return true;
                }
                else
                {
                    response.Close();
                }
            }
            catch (System.Net.WebException ex)
            {
                // Only the status category, such as ProtocolError or Timeout, is logged, not the
                // exception message.
                LogHelper.Log("Exception:" + ex.Status);
            }
            catch (System.Exception ex2)
            {
                LogHelper.Log("Exception:" + ex2.Message);
            }

            // Every path other than a 200 response ends here with false.
            return false;
        }
    }
}
