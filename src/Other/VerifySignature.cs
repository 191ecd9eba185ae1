using System;
using System.IO;
using System.Runtime.InteropServices;

namespace TrayBox.Other
{
    /// <summary>
    /// 文件数字签名（Authenticode）校验
    /// </summary>
    public static class VerifySignature
    {
        private const int WTD_UI_NONE = 2;
        private const int WTD_REVOKE_NONE = 0;
        private const int WTD_CHOICE_FILE = 1;
        /// <summary>
        /// This goes in dwProvFlags, while WTD_REVOKE_NONE fills fdwRevocationChecks. Together they
        /// skip certificate revocation checking.
        /// </summary>
        private const int WTD_REVOCATION_CHECK_NONE = 0x10;

        /// <summary>
        /// WINTRUST_ACTION_GENERIC_VERIFY_V2
        /// </summary>
        private static readonly Guid GenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        [StructLayout(LayoutKind.Sequential)]
        private struct WINTRUST_FILE_INFO
        {
            /// <summary>
            /// WinVerifyTrust uses cbStruct to tell which fields are present, so field order and
            /// types must match the native layout.
            /// </summary>
            public int cbStruct;
            public IntPtr pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WINTRUST_DATA
        {
            public int cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public int dwUIChoice;
            public int fdwRevocationChecks;
            public int dwUnionChoice;
            public IntPtr pFile;
            public int dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public int dwProvFlags;
            public int dwUIContext;
            public IntPtr pSignatureSettings;
        }

        [DllImport("wintrust.dll")]
        private static extern int WinVerifyTrust(IntPtr hwnd, ref Guid pgActionID, ref WINTRUST_DATA pWVTData);

        /// <summary>
        /// 仅当 WinVerifyTrust 返回0（签名有效）时为true；相对路径取自程序所在目录，任何异常都返回false。
        /// </summary>
        public static bool Verify(string fileName)
        {
            IntPtr filePath = IntPtr.Zero;
            IntPtr fileInfo = IntPtr.Zero;
            try
            {
                // Path.Combine returns fileName unchanged when it is already absolute.
                filePath = Marshal.StringToHGlobalUni(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName));

                WINTRUST_FILE_INFO info = new WINTRUST_FILE_INFO
                {
                    cbStruct = Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)),
                    pcwszFilePath = filePath
                };
                // pFile is a pointer, so the file info is copied to unmanaged memory that stays
                // valid for the whole call.
                fileInfo = Marshal.AllocHGlobal(info.cbStruct);
                // false: the block was just allocated and holds no earlier structure to release.
                Marshal.StructureToPtr(info, fileInfo, false);

                // dwStateAction stays 0, so no state handle is kept and no closing call is needed.
                WINTRUST_DATA data = new WINTRUST_DATA
                {
                    cbStruct = Marshal.SizeOf(typeof(WINTRUST_DATA)),
                    dwUIChoice = WTD_UI_NONE,
                    fdwRevocationChecks = WTD_REVOKE_NONE,
                    dwUnionChoice = WTD_CHOICE_FILE,
                    pFile = fileInfo,
                    dwProvFlags = WTD_REVOCATION_CHECK_NONE
                };
                Guid action = GenericVerifyV2;

                // INVALID_HANDLE_VALUE：不与用户交互
                return WinVerifyTrust(new IntPtr(-1), ref action, ref data) == 0;
            }
            catch (Exception ex)
            {
                Utils.LogHelper.Log($"验签失败：{fileName}，{ex.Message}", Utils.LogSourceType.Error);
                return false;
            }
            finally
            {
                // Both blocks are freed only after the call, because fileInfo points at filePath.
                // A zero pointer left by an early exception is ignored.
                Marshal.FreeHGlobal(fileInfo);
                Marshal.FreeHGlobal(filePath);
            }
        }
    }
}
