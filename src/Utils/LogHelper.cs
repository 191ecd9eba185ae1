/*
 * Appends timestamped lines to Common.LogFilePath, but only when an integer EnableLog above zero
 * is found under the LocalMachine registry path. The static constructor reads this flag once, so a
 * changed setting applies only after a restart. One lock serializes the writes, each write opens
 * the file in append mode, and any I/O error is dropped.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace TrayBox.Utils
{
    internal class LogHelper
    {
        private const string LogIsEnableRegPath = "SOFTWARE\\Evritra\\SLBrowser";
        private static readonly object logLock = new object();
        private static bool isLog;

        static LogHelper()
        {
            CheckIsLog();
        }

        /// <summary>
        /// 从注册表读取是否开启日志
        /// </summary>
        private static void CheckIsLog()
        {
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(LogIsEnableRegPath, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);
                // A missing key leaves key null, and a non-integer value makes the cast throw;
                // either way the catch is reached and logging stays off.
                isLog = (int)key.GetValue("EnableLog", 0) > 0;
                key.Close();
            }
            catch
            {
            }
        }

        public static void Log(string info, LogSourceType logSourceType = LogSourceType.Message)
        {
            lock (logLock)
            {
                if (!isLog)
                {
                    return;
                }

                try
                {
                    using (StreamWriter writer = new StreamWriter(Common.LogFilePath, true))
                    {
                        string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff");
                        writer.WriteLine($"[{time}][{logSourceType}]\t{info}");
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// A call that passes only a string binds to this overload, which omits the source tag; the
        /// other overload is used when a LogSourceType is passed.
        /// </summary>
        public static void Log(string info)
        {
            lock (logLock)
            {
                if (!isLog)
                {
                    return;
                }

                try
                {
                    using (StreamWriter writer = new StreamWriter(Common.LogFilePath, true))
                    {
                        string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff");
                        writer.WriteLine($"[{time}]\t{info}");
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
