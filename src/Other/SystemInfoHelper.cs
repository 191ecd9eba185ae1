/*
 * Provides one lazily created instance that reports the application version and a channel string
 * read from a native plugin library. The constructor checks the plugin's signature once and keeps
 * the outcome. If that check fails, PCManagerChannel returns an empty string without calling into
 * the library. The channel and the version are both loaded on first read and cached, but only a
 * non-empty value is kept, so an empty result is fetched again on the next read.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TrayBox.Other
{
    public class SystemInfoHelper
    {
        /// <summary>
        /// Fixed during construction, because the readonly field cannot change after the signature
        /// check.
        /// </summary>
        readonly bool isValidSign = false;
        private string pcManagerChannel = null;

        [DllImport("WrapPlugin.dll")]
        private static extern int GetDeviceSN([MarshalAs(UnmanagedType.LPTStr)] StringBuilder str, out uint size);

        [DllImport("WrapPlugin.dll")]
        private static extern int GetMachineType([MarshalAs(UnmanagedType.LPTStr)] StringBuilder str, out uint size);

        [DllImport("WrapPlugin.dll")]
        private static extern int GetDeviceMac([MarshalAs(UnmanagedType.LPTStr)] StringBuilder str, out uint size);

        [DllImport("WrapPlugin.dll")]
        private static extern int GetLUDPMacAddress([MarshalAs(UnmanagedType.LPTStr)] StringBuilder str, out uint size);

        [DllImport("WrapPlugin.dll")]
        private static extern int GetAppChannel([MarshalAs(UnmanagedType.LPTStr)] StringBuilder str, out uint size);


        private string version = null;

        private static SystemInfoHelper instance;

        private SystemInfoHelper()
        {
            if (VerifySignature.Verify("WrapPlugin.dll"))
            {
                isValidSign = true;
            }
            else
            {
                isValidSign = false;
            }
        }

        private string LoadVersion()
        {
            // Reads the version of the WPF resource assembly, formatted by Version.ToString.
            return System.Windows.Application.ResourceAssembly.GetName().Version.ToString();
        }

        private string LoadPcManagerChannel()
        {
            try
            {
                var buffer = new StringBuilder(256);
                uint len = 256;


                // A return of 0 counts as success and yields the buffer text. Any other return
                // code yields an empty string.
                if (GetAppChannel(buffer, out len) == 0)
                    return buffer.ToString();
                else
                    return "";
            }
            catch (Exception e)
            {
                // Any exception from the native call, such as a missing library or entry point, is
                // logged as an error and becomes an empty string.
                Utils.LogHelper.Log(string.Format("读取AppChannel信息失败：{0}", e.Message), Utils.LogSourceType.Error);
                return "";
            }
        }

        /// <summary>
        /// 获取 PCManagerChannel 或 无效的证书情况下获取空
        /// </summary>
        public string PCManagerChannel
        {
            get
            {                // 验签不合法时 无法获取合法的PCManagerChannel
                if (!isValidSign)
                {
                    return "";
                }

                if (string.IsNullOrEmpty(pcManagerChannel))
                    pcManagerChannel = LoadPcManagerChannel();

                return pcManagerChannel;
            }
        }

        public string Version
        {
            get
            {
                if(string.IsNullOrEmpty(version))
                    version = LoadVersion();
                return version;
            }
        }

        /// <summary>
        /// 获取系统信息单例
        /// </summary>
        public static SystemInfoHelper Instance
        {
            get
            {
                if (instance == null)
                    instance = new SystemInfoHelper();
                return instance;
            }
        }
    }
}
