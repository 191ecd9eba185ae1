using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TrayBox.Other
{
    /// <summary>
    /// 弹窗定位：光标位置与托盘图标的位置
    /// </summary>
    public static class PopupLocationHelper
    {
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetCursorPos(out Point lpPoint);

        [DllImport("shell32.dll")]
        private static extern int Shell_NotifyIconGetRect(ref NOTIFYICONIDENTIFIER identifier, out RECT iconLocation);

        /// <summary>
        /// 获取托盘图标的屏幕矩形。NotifyIcon 不公开窗口句柄和图标ID，从其私有字段 window 和 id 读取。
        /// 调用失败时抛出异常，由调用方捕获。
        /// </summary>
        public static RG GetIconRect(NotifyIcon notifyIcon)
        {
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            // Both field names are private to NotifyIcon. If a lookup finds nothing, GetField
            // returns null and the NullReferenceException goes to the caller.
            NativeWindow window = (NativeWindow)typeof(NotifyIcon).GetField("window", flags).GetValue(notifyIcon);

            NOTIFYICONIDENTIFIER identifier = new NOTIFYICONIDENTIFIER
            {
                cbSize = Marshal.SizeOf(typeof(NOTIFYICONIDENTIFIER)),
                hWnd = window.Handle,
                uID = (int)typeof(NotifyIcon).GetField("id", flags).GetValue(notifyIcon)
            };

            // A nonzero HRESULT throws. S_OK returns normally.
            Marshal.ThrowExceptionForHR(Shell_NotifyIconGetRect(ref identifier, out RECT rect));

            // RECT right and bottom are exclusive, so left 1800 and right 1824 give a Width of 24.
            return new RG
            {
                Left = rect.left,
                Top = rect.top,
                Width = rect.right - rect.left,
                Height = rect.bottom - rect.top
            };
        }
    }
}
