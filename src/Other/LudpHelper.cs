using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace TrayBox.Other
{
    /// <summary>
    /// 埋点上报，单例。事件交给浏览器的 WrapPlugin.dll。
    /// </summary>
    public class LudpHelper
    {
        private static LudpHelper instance;

        [DllImport("WrapPlugin.dll", EntryPoint = "TrackEvent")]
        private static extern int NativeTrackEvent([MarshalAs(UnmanagedType.LPWStr)] string eventId, [MarshalAs(UnmanagedType.LPWStr)] string module, [MarshalAs(UnmanagedType.LPWStr)] string action, ParamPair[] pairs, int count);

        private LudpHelper()
        {
        }

        /// <summary>
        /// 获取埋点单例
        /// </summary>
        public static LudpHelper Instance
        {
            get
            {
                if (instance == null)
                    instance = new LudpHelper();
                return instance;
            }
        }

        /// <summary>
        /// 每次返回新的基础参数（channel、version），调用方再往里添加
        /// </summary>
        public Dictionary<string, string> GetBaseDic()
        {
            return new Dictionary<string, string>
            {
                { "channel", SystemInfoHelper.Instance.PCManagerChannel },
                { "version", SystemInfoHelper.Instance.Version }
            };
        }

        /// <summary>
        /// 上报事件。失败（如缺少 WrapPlugin.dll 或入口）只记日志，不抛给调用方。
        /// </summary>
        public void TrackEvent(string eventId, Dictionary<string, string> dic, string action, string module)
        {
            // Entries not yet filled keep IntPtr.Zero, which FreeHGlobal ignores, so the finally
            // loop also works when marshalling stops partway.
            ParamPair[] pairs = new ParamPair[dic.Count];
            try
            {
                int i = 0;
                foreach (KeyValuePair<string, string> pair in dic)
                {
                    // Each key and value gets its own unmanaged UTF-16 copy. A null value yields
                    // IntPtr.Zero.
                    pairs[i].Key = Marshal.StringToHGlobalUni(pair.Key);
                    pairs[i].Value = Marshal.StringToHGlobalUni(pair.Value);
                    i++;
                }

                // The strings must stay allocated until the native call returns, so they are freed
                // only in finally.
                NativeTrackEvent(eventId, module, action, pairs, pairs.Length);
            }
            catch (Exception ex)
            {
                // Exceptions, including DllNotFoundException and EntryPointNotFoundException, are
                // logged here and never reach the caller.
                Utils.LogHelper.Log($"埋点上报失败：{eventId}，{ex.Message}", Utils.LogSourceType.Error);
            }
            finally
            {
                foreach (ParamPair pair in pairs)
                {
                    Marshal.FreeHGlobal(pair.Key);
                    Marshal.FreeHGlobal(pair.Value);
                }
            }
        }
    }
}
