/*
 * Sends form data as an HTTP POST and returns the response body as text, using one encoding both
 * to encode the request and to decode the response.
 */
using System.IO;
using System.Net;
using System.Text;

namespace Galnelix.Framework.NetWork
{
    /// <summary>
    /// HTTP 请求
    /// </summary>
    public class Http
    {
        /// <summary>
        /// 以表单方式 POST 数据，返回应答文本
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="data">表单数据 key=value&amp;...</param>
        /// <param name="timeout">超时时间 ms</param>
        /// <param name="encoding">编码，null 为 UTF-8</param>
        /// <param name="cookies">Cookie，可为 null</param>
        public string Post(string url, string data, int timeout, Encoding encoding, CookieContainer cookies)
        {
            // A null encoding falls back to UTF-8 and null data sends an empty body, so either may
            // be omitted.
            encoding = encoding ?? Encoding.UTF8;
            byte[] body = encoding.GetBytes(data ?? "");
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // One timeout value, in milliseconds, bounds both getting the response and each read
            // or write on the streams.
            request.Timeout = timeout;
            request.ReadWriteTimeout = timeout;
            request.CookieContainer = cookies;
            // The length must be set before the request stream is opened and must equal the bytes
            // written below.
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
