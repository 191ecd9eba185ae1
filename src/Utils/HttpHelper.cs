using System;
using System.IO;
using System.Net;
using System.Text;

namespace TrayBox.Utils
{
    /// <summary>
    /// HTTP请求帮助类
    /// </summary>
    public class HttpHelper
    {
        /// <summary>
        /// 发送请求，返回以UTF-8读取的响应内容。地址有误、连接失败或错误状态码都记入日志并返回null。
        /// </summary>
        public string Http(string url, string method)
        {
            try
            {
                // An empty or malformed url throws here and is caught like any other failure.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;

                // A non-success status makes GetResponse throw WebException, so error bodies are
                // never returned.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    // The body is decoded as UTF-8 whatever charset the response declares.
                    return reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log($"HTTP请求失败：{ex.Message}\n\tUrl:{url}", LogSourceType.Error);
                return null;
            }
        }
    }
}
