using System.IO;

namespace TrayBox.Utils
{
    /// <summary>
    /// 公共配置
    /// </summary>
    internal class Common
    {
        /// <summary>
        /// 日志文件：用户临时目录下的 TrayBox.log
        /// </summary>
        public static readonly string LogFilePath = Path.Combine(Path.GetTempPath(), "TrayBox.log");
    }
}
