using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using TrayBox.Other;
using TrayBox.Utils;
using Xunit;

namespace TrayBox.Tests
{
    /// <summary>
    /// What TrayBox reads and writes under SOFTWARE\Evritra\SLBrowser, and the log that EnableLog
    /// turns on. One class, so these tests never run side by side; each removes what it writes.
    /// </summary>
    public class RegistryTests : IDisposable
    {
        /// <summary>
        /// These tests write under HKEY_LOCAL_MACHINE, which needs an elevated process.
        /// </summary>
        private const string BrowserRegPath = "SOFTWARE\\Evritra\\SLBrowser";

        /// <summary>
        /// xUnit creates a new instance for each test and disposes it afterwards, so both hives
        /// lose SOFTWARE\Evritra after every test. false means a missing key is not an error.
        /// </summary>
        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Evritra", false);
            Registry.CurrentUser.DeleteSubKeyTree("SOFTWARE\\Evritra", false);
        }

        [Fact]
        public void RegistryHelper_ReadsBrowserValues_EmptyWhenMissing()
        {
            // The test starts from a missing key so that the empty-string fallback is checked
            // first.
            Registry.LocalMachine.DeleteSubKeyTree(BrowserRegPath, false);
            Assert.Equal("", RegistryHelper.Instance.BrowserExePath);
            Assert.Equal("", RegistryHelper.Instance.BrowserVersion);

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(BrowserRegPath))
            {
                key.SetValue("ExePath", "C:\\SLBrowser\\browser.exe");
            }
            Assert.Equal("C:\\SLBrowser\\browser.exe", RegistryHelper.Instance.BrowserExePath);
            // Version is still unset, so one value being present must not fill the other.
            Assert.Equal("", RegistryHelper.Instance.BrowserVersion);

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(BrowserRegPath))
            {
                key.SetValue("Version", "5.1.0");
            }
            Assert.Equal("5.1.0", RegistryHelper.Instance.BrowserVersion);
        }

        [Fact]
        public void SetNotRemindTime_WritesDateToCurrentUser()
        {
            RegistryHelper.Instance.SetNotRemindTime(new DateTime(2026, 3, 7));

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(BrowserRegPath))
            {
                Assert.Equal("2026-03-07", key.GetValue("NotRemindTime"));
            }
        }

        [Fact]
        public void Log_AppendsOnlyWithEnableLog_TrackEventFailureIsLoggedNotThrown()
        {
            // CheckIsLog is private. It is invoked after each EnableLog change so the new value
            // applies before the next Log call.
            MethodInfo checkIsLog = typeof(LogHelper).GetMethod("CheckIsLog", BindingFlags.NonPublic | BindingFlags.Static);
            // A fresh marker on each run keeps older log lines from matching.
            string marker = Guid.NewGuid().ToString();
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(BrowserRegPath))
                {
                    key.SetValue("EnableLog", 0);
                }
                checkIsLog.Invoke(null, null);
                LogHelper.Log("off " + marker, LogSourceType.Message);
                Assert.DoesNotContain("off " + marker, ReadLog());

                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(BrowserRegPath))
                {
                    key.SetValue("EnableLog", 1);
                }
                checkIsLog.Invoke(null, null);
                LogHelper.Log("on " + marker, LogSourceType.Message);
                Assert.Contains("[Message]\ton " + marker, ReadLog());

                // No WrapPlugin.dll here: TrackEvent must log the failure and return.
                LudpHelper.Instance.TrackEvent("SLB_" + marker, new Dictionary<string, string> { { "title", null } }, "Test", "TrayBox");
                // EnableLog 1 must still be in effect here, or the failure line would not be
                // written. The null title is marshalled as a zero pointer.
                Assert.Contains("[Error]\t埋点上报失败：SLB_" + marker, ReadLog());
            }
            finally
            {
                // EnableLog 0 is restored and reapplied even when an assertion failed, so later
                // tests start with logging off.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(BrowserRegPath))
                {
                    key.SetValue("EnableLog", 0);
                }
                checkIsLog.Invoke(null, null);
            }
        }

        private static string ReadLog()
        {
            return File.Exists(Common.LogFilePath) ? File.ReadAllText(Common.LogFilePath) : "";
        }
    }
}
