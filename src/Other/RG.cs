namespace TrayBox.Other
{
    /// <summary>
    /// 托盘图标的屏幕矩形，单位为设备像素。
    /// </summary>
    public struct RG
    {
        /// <summary>
        /// This is a value type, so each copy is independent of the one GetIconRect returned.
        /// </summary>
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
