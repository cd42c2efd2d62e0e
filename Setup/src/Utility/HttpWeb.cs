/*
 * Wraps HttpWebRequest for two jobs. DownFile streams a response body into a file and raises
 * DownSpeedHandle with the running and total byte counts after each chunk. GET reads a whole
 * response into a byte array wrapped in an HttpResult. Both set the process-wide
 * ServicePointManager.SecurityProtocol before making the request, so the most recent call's choice
 * applies to every later request in the process.
 */
namespace Setup.Utility
{
    using System;
    using System.IO;
    using System.Net;

    public class HttpWeb
    {
        public event EventHandler<DownSpeedHandleEventArgs> DownSpeedHandle;

        /// <summary>
        /// 下载文件，每写入bufferSize大小的一块触发一次DownSpeedHandle
        /// </summary>
        public void DownFile(string url, string file, int bufferSize, SecurityProtocolType protocol)
        {
            ServicePointManager.SecurityProtocol = protocol;
            HttpWebRequest request = (HttpWebRequest) WebRequest.Create(url);
            // A non-success status makes GetResponse throw WebException. A failure partway through
            // leaves a partial file, because FileMode.Create has already truncated it.
            using (HttpWebResponse response = (HttpWebResponse) request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            using (FileStream fs = new FileStream(file, FileMode.Create))
            {
                // A bufferSize of zero gives an empty buffer, so the first Read returns 0 and the
                // file stays empty. A negative size throws.
                byte[] buffer = new byte[bufferSize];
                long already = 0L;
                int count;
                // Read can return fewer bytes than the buffer holds, so an event fires for each
                // read rather than for each full block. For example, 10000 bytes read through a
                // 4096-byte buffer raise at least three events.
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    fs.Write(buffer, 0, count);
                    already += count;
                    if (this.DownSpeedHandle != null)
                    {
                        // TotalDownLength takes response.ContentLength, which is -1 when the
                        // server sends no length.
                        this.DownSpeedHandle(this, new DownSpeedHandleEventArgs { AlreadyDownLength = already, TotalDownLength = response.ContentLength });
                    }
                }
            }
        }

        public HttpResult GET(string url, string encoding, string cookie, string referer, bool allowAutoRedirect, bool keepAlive, IWebProxy proxy, string userAgent, SecurityProtocolType protocol)
        {
            ServicePointManager.SecurityProtocol = protocol;
            HttpWebRequest request = (HttpWebRequest) WebRequest.Create(url);
            request.Method = "GET";
            // The encoding argument only becomes the Accept-Charset header; the body is returned
            // as raw bytes, not decoded.
            request.Headers[HttpRequestHeader.AcceptCharset] = encoding;
            if (cookie != null)
            {
                request.Headers[HttpRequestHeader.Cookie] = cookie;
            }
            if (referer != null)
            {
                request.Referer = referer;
            }
            if (proxy != null)
            {
                request.Proxy = proxy;
            }
            request.AllowAutoRedirect = allowAutoRedirect;
            request.KeepAlive = keepAlive;
            request.UserAgent = userAgent;
            using (HttpWebResponse response = (HttpWebResponse) request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            using (MemoryStream ms = new MemoryStream())
            {
                // The whole body is buffered in memory before the method returns.
                stream.CopyTo(ms);
                return new HttpResult { ResponseByte = ms.ToArray() };
            }
        }

        public class DownSpeedHandleEventArgs : EventArgs
        {
            public long AlreadyDownLength { get; set; }

            public long TotalDownLength { get; set; }
        }
    }

    public class HttpResult
    {
        public byte[] ResponseByte { get; set; }
    }
}
