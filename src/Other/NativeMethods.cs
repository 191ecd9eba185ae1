/*
 * Declares value types that mirror Win32 structures for interop: points, rectangles, notify-icon
 * identifiers and WM_COPYDATA payloads. It also declares a pointer pair and an enum of click
 * sources.
 */
using System;
using System.Runtime.InteropServices;

namespace TrayBox.Other
{
    public struct ParamPair
    {
        public IntPtr Key;
        public IntPtr Value;
    }

    public enum OpenDataSender
    {
        ClickContent = 0,
        ClickAll,
        ClickTary,
        ClickPopup
    }

    public struct NOTIFYICONIDENTIFIER
    {
        /// <summary>
        /// Must be set to the marshaled size of the struct before the struct is passed to the
        /// shell.
        /// </summary>
        public int cbSize;
        public IntPtr hWnd;
        public int uID;
        public Guid guidItem;
    }

    /// <summary>
    /// Same layout as the Win32 POINT, so GetCursorPos can fill it.
    /// </summary>
    public struct Point
    {
        public int x;
        public int y;
    }

    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public struct CopyDataStruct
    {
        public IntPtr dwData;
        public int cbData;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string lpData;
    }  
}
