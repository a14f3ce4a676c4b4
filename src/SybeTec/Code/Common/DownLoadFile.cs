/*
 * Downloads a file over HTTP with HttpWebRequest, either into a local file or into a byte array.
 * The two static methods are independent, and only the byte-array overload sends the shared
 * _UserAgent value. The file overload resumes a partial download by asking for a byte range that
 * starts at the current file size, and it reports any failure by returning false. The in-memory
 * overload lets exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace SybeTec.Code.Common
{
    public class DownLoadFile
    {
        /// <summary>
        /// Public and static, so changing it affects every later in-memory download in the process.
        /// </summary>
        public static string _UserAgent = "SybeTec UserAgent";

        #region 下载文件 有断点下载
        /// <summary>
        /// Returns true only once the response stream has been read to its end. On failure the
        /// partial file stays on disk, so the next call resumes from its length. For example, an
        /// existing 1000-byte file leads to a Range request starting at byte 1000.
        /// </summary>
        public static bool DownloadFile(String strFileName, String fileUrl)
        {
            FileStream fStream = null;
            bool bFlag = false;
            long startPosition = 0;
            //如果是断点下载，本地存在已经下载的文件，先得到这个文件的大小
            if (File.Exists(strFileName))
            {
                fStream = File.OpenWrite(strFileName);
                startPosition = fStream.Length;
                // OpenWrite starts at position 0, so seeking Length bytes from Current puts new
                // writes after the existing data.
                fStream.Seek(startPosition, SeekOrigin.Current);   //定位开始写入数据的位置             
            }
            else
            {
                startPosition = 0;
                fStream = new FileStream(strFileName, FileMode.Create);
            }
            Stream httpFileStream = null;
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(fileUrl);
                if (startPosition > 0)
                {
                    httpWebRequest.AddRange((int)startPosition);
                }
                HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                // Without a 206 reply the server sends the whole file, and truncating the file
                // keeps a full copy from being appended after the partial data.
                if (startPosition > 0 && httpResponse.StatusCode != HttpStatusCode.PartialContent)
                {
                    fStream.SetLength(0);       //服务器不支持断点，返回的是整个文件，从头写入
                }
                httpFileStream = httpResponse.GetResponseStream();

                byte[] btBuffer = new byte[512];                //一次性从http流里获取512字节数据
                bool bCon = true;                               //循环条件
                int intPos = 0;
                while (bCon)
                {
                    intPos = httpFileStream.Read(btBuffer, 0, 512);
                    if (intPos == 0)            //读取完毕，跳出
                    {
                        bCon = false;
                        bFlag = true;           //下载成功
                    }
                    else
                    {
                        fStream.Write(btBuffer, 0, intPos);
                    }
                } //while
                fStream.Close();
                httpFileStream.Close();
            }
            catch (Exception)
            {
                if (httpFileStream != null) httpFileStream.Close();
                try { fStream.Close(); } catch (IOException) { }   //写入出错后关闭时会再次写缓冲并出错，文件句柄仍已释放
                bFlag = false;
            }
            return bFlag;
        }
        #endregion

        #region 下载文件
        /// <summary>
        /// Returns null when the response declares a length of zero. Reading stops when the
        /// declared length is used up or the stream ends early, so the array can be shorter than
        /// Content-Length.
        /// </summary>
        public static byte[] DownloadFile(String url)
        {
            byte[] data = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                request.Accept = "*/*";
                request.KeepAlive = true;
                request.Timeout = 10000;
                request.UserAgent = _UserAgent;

                request.ServicePoint.Expect100Continue = false;
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                long length = response.ContentLength;
                if (length < 0) length = long.MaxValue;     //没有Content-Length（如分块传输）时读到流结束
                if (length > 0)
                {
                    byte[] buffer = new byte[4096];
                    Stream stream = response.GetResponseStream();
                    using (MemoryStream received = new MemoryStream())
                    {
                        while (length > 0)
                        {
                            // Min keeps each read within the bytes still expected. With a
                            // Content-Length of 5000, the first read takes up to 4096 bytes and
                            // the next at most 904.
                            int readsize = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, length));
                            if (readsize == 0)
                                break;
                            received.Write(buffer, 0, readsize);
                            length -= readsize;
                        }

                        stream.Close();
                        data = received.ToArray();
                    }
                }
                response.Close();
            }
            catch (Exception e)
            {
                throw e;
            }

            return data;
        }
        #endregion
    }
}
