using System;
using System.Globalization;
using Microsoft.Win32;

namespace TrayBox.Utils
{
    /// <summary>
    /// 浏览器注册表读写，单例
    /// </summary>
    public class RegistryHelper
    {
        /// <summary>
        /// Reads use HKEY_LOCAL_MACHINE and writes use HKEY_CURRENT_USER, both under this same
        /// path.
        /// </summary>
        private const string BrowserRegPath = "SOFTWARE\\Evritra\\SLBrowser";
        private static RegistryHelper instance;

        private RegistryHelper()
        {
        }

        /// <summary>
        /// 获取注册表帮助单例
        /// </summary>
        public static RegistryHelper Instance
        {
            get
            {
                if (instance == null)
                    instance = new RegistryHelper();
                return instance;
            }
        }

        /// <summary>
        /// 浏览器程序路径，读不到时为空字符串
        /// </summary>
        public string BrowserExePath
        {
            get
            {
                return ReadBrowserValue("ExePath");
            }
        }

        /// <summary>
        /// 浏览器版本，读不到时为空字符串
        /// </summary>
        public string BrowserVersion
        {
            get
            {
                return ReadBrowserValue("Version");
            }
        }

        /// <summary>
        /// 今日不再提醒：把日期（yyyy-MM-dd）写入当前用户的 NotRemindTime
        /// </summary>
        public void SetNotRemindTime(DateTime time)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(BrowserRegPath))
            {
                // InvariantCulture keeps Gregorian digits under any user culture, so 7 March 2026
                // is stored as "2026-03-07".
                key.SetValue("NotRemindTime", time.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            }
        }

        private string ReadBrowserValue(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(BrowserRegPath))
            {
                // A missing key gives a null key, and a non-string value gives null from the cast.
                // Both become "".
                return key?.GetValue(name) as string ?? "";
            }
        }
    }
}
