/*
 * Carries a response's numeric code, message text and boolean data flag.
 */
namespace TrayBox.Model
{
    /// <summary>
    /// NUrl异步响应对象
    /// </summary>
    public class NUrlResult
    {
        public long code { get; set; }

        public string message { get; set; }

        public bool data { get; set; }
    }
}
