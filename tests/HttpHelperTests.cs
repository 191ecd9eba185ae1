using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using TrayBox.Model;
using TrayBox.Utils;
using Xunit;

namespace TrayBox.Tests
{
    /// <summary>
    /// The exposure callback: MainWindow.NUrl GETs the item's NUrl through HttpHelper and parses the answer.
    /// </summary>
    public class HttpHelperTests
    {
        private static int FreePort()
        {
            // Port 0 lets the system pick an unused port. Stopping the probe frees the port for
            // HttpListener, though another process could take it in between.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public async Task Http_Get_ReturnsBody_ThatParsesAsNUrlResult()
        {
            string url = $"http://127.0.0.1:{FreePort()}/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            try
            {
                // This serves exactly one request on a worker thread, then reports the method it
                // saw.
                Task<string> served = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes("{\"code\":10000,\"message\":\"成功\",\"data\":true}");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                    return context.Request.HttpMethod;
                });

                string s = new HttpHelper().Http(url, "GET");

                // This confirms that the method string is passed through to the request.
                Assert.Equal("GET", await served);
                NUrlResult result = Json.ConvertFromJson<NUrlResult>(s);
                Assert.Equal(10000, result.code);
                Assert.Equal("成功", result.message);
                Assert.True(result.data);
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public void Http_Failure_ReturnsNull()
        {
            // Nothing listens on a freshly freed port, so the connection fails. The empty url
            // fails before any connection is tried.
            Assert.Null(new HttpHelper().Http($"http://127.0.0.1:{FreePort()}/", "GET"));
            Assert.Null(new HttpHelper().Http("", "GET"));
        }
    }
}
