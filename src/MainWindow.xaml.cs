/*
 * Shows a tray icon and a popup list for AseData items, which arrive through the constructor or
 * through copy-data messages handled in WndProc. Each added item goes to the front of DataList,
 * which is capped at ten entries, and triggers a blocking callback to its NUrl plus a tracking
 * event. MainWindow_Loaded runs the setup in a fixed order: browser name and DPI first, then the
 * message hook, the list binding and InitUI, which builds the NotifyIcon and the timers that later
 * handlers use. Hovering the icon opens the popup, and two timers plus isMouseInPopup decide when
 * it closes. Opening an item launches the browser and removes the item, and the window closes once
 * the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Size = System.Windows.Size;
using Point = TrayBox.Other.Point;
using TrayBox.Model;
using TrayBox.Other;
using TrayBox.Utils;

namespace TrayBox
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Created in SetNotifyIcon and disposed in MainWindow_Closed; its rectangle, read through
        /// PopupLocationHelper.GetIconRect, anchors every popup position computation.
        /// </summary>
        private System.Windows.Forms.NotifyIcon notifyIcon;
        /// <summary>
        /// Normal tray image, chosen in InitUI from IsTxBrowser; Timer_Tick swaps between it and
        /// appIcon_t to make the icon blink.
        /// </summary>
        private System.Drawing.Icon appIcon;
        private System.Drawing.Icon appIcon_t;

        /// <summary>
        /// Started when the popup is shown or repositioned over the icon; each one-second tick
        /// checks whether the cursor has left the icon rectangle.
        /// </summary>
        private DispatcherTimer closePopupTimer;
        /// <summary>
        /// Started when the cursor leaves the popup grid and stopped when it re-enters, so the
        /// popup closes one second after the cursor leaves unless the cursor comes back.
        /// </summary>
        private DispatcherTimer gridCloseTimer;
        /// <summary>
        /// Half-second blink timer; it is the only timer that MainWindow_Closed stops.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// Scale from physical pixels to DIPs; it stays at 96 dpi with factor 1 unless
        /// GetDpiFromVisual reads a composition target.
        /// </summary>
        private Dpi systemDpi;
        /// <summary>
        /// True while the cursor is over gridRoot; ClosePopupTimer_Tick leaves the popup open while
        /// it is set, and Grid_MouseLeave starts gridCloseTimer only when it was set.
        /// </summary>
        private bool isMouseInPopup = false;
        /// <summary>
        /// Records which icon Timer_Tick showed last; true means appIcon_t is displayed.
        /// </summary>
        private bool isTransparent = false;

        /// <summary>
        /// Set in MainWindow_Loaded before InitUI, because SetNotifyIcon copies it into the balloon
        /// title and the tooltip.
        /// </summary>
        private string browserName = "";



        #region 属性

        /// <summary>
        /// Bound to listviewData in MainWindow_Loaded; the newest item sits at index 0, and
        /// AddDataToList keeps the list at ten entries or fewer.
        /// </summary>
        public ObservableCollection<AseData> DataList { get; set; } = new ObservableCollection<AseData>();

        #endregion

        #region 构造函数

        public MainWindow()
        {
            InitializeComponent();

            this.Loaded += MainWindow_Loaded;
            this.Closed += MainWindow_Closed;
        }

        /// <summary>
        /// Items passed here are added, with their NUrl callbacks and tracking, before the window
        /// is shown and before the message hook exists.
        /// </summary>
        public MainWindow(ObservableCollection<AseData> datas)
        {
            InitializeComponent();
            AddDataToList(datas);

            this.Loaded += MainWindow_Loaded;
            this.Closed += MainWindow_Closed;
        }

        #endregion

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.IsTxBrowser())
            {
                this.browserName = "智慧星帆浏览器";
            }
            else
            {
                this.browserName = "星帆浏览器";
            }

            // Must run before InitUI and any popup positioning, because those divide icon pixel
            // coordinates by the systemDpi multiples.
            GetDpiFromVisual(this);

            // The window handle exists by the time Loaded fires, so HwndSource.FromHwnd can find
            // the source to hook.
            InitHandler();
            listviewData.ItemsSource = DataList;
            InitUI();
        }



        private void MainWindow_Closed(object sender, EventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
            }
            if (notifyIcon != null)
            {
                notifyIcon.Dispose();
            }


        }

        private void InitHandler()
        {
            WindowInteropHelper winHelper = new WindowInteropHelper(this);
            HwndSource hwndSource = HwndSource.FromHwnd(winHelper.Handle);
            // WndProc now receives every message sent to this window, including data pushed by
            // another process.
            hwndSource.AddHook(WndProc);
        }


        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // 0x004A is WM_COPYDATA; lParam points to the sender's COPYDATASTRUCT, which
            // Marshal.PtrToStructure reads into CopyDataStruct.
            if (msg == 0x004A)
            {
                try
                {
                    CopyDataStruct cds = (CopyDataStruct)Marshal.PtrToStructure(lParam, typeof(CopyDataStruct));

                    // ParseData receives the lpData member and reports success separately from the
                    // parsed collection, so both results are checked.
                    Result<bool, ObservableCollection<AseData>> result = DataOp.Instance.ParseData(cds.lpData, "WndProc");

                    if (!result.IsSuccess)
                    {
                        LogHelper.Log($"从ASE获取数据失败！", LogSourceType.Message);
                    }
                    else
                    {
                        // A null collection is only logged; AddDataToList ignores null, so nothing
                        // is added.
                        if (result.ResultData == null)
                        {
                            LogHelper.Log($"WndProc->ASE数据不正确！", LogSourceType.Message);
                        }
                        AddDataToList(result.ResultData);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while reading or parsing the message is logged and swallowed, so
                    // the hook never throws back into the message loop.
                    LogHelper.Log($"WndProc Error: {ex.Message}", LogSourceType.Error);
                }



            }
            // handled is never set, so the message also goes on to default processing, and zero is
            // returned.
            return IntPtr.Zero;
        }

        #region 自定义方法

        /// <summary>
        /// Adds items one at a time to the front, so the last item of datas ends up at index 0.
        /// Once DataList holds ten entries the method returns and the remaining items are dropped.
        /// For example, with eight items already present and five incoming, only the first two
        /// incoming items are added. Each added item waits for NUrl's HTTP attempts to finish
        /// before the next item is handled.
        /// </summary>
        public void AddDataToList(ObservableCollection<AseData> datas)
        {
            if (datas != null)
            {
                foreach (AseData data in datas)
                {
                    if (DataList.Count >= 10)
                    {
                        return;
                    }
                    DataList.Insert(0, data);

                    // Runs after the insert, so the item stays listed even if every callback
                    // attempt fails.
                    NUrl(data);

                    //埋点
                    Dictionary<string, string> dic = LudpHelper.Instance.GetBaseDic();
                    dic.Add("title", data.Title);
                    dic.Add("name", data.MessageName);
                    // Sends the title and message name of each added item under event SLB_TR011.
                    LudpHelper.Instance.TrackEvent("SLB_TR011", dic, "AddDataToList", "TrayBox");
                }
            }

        }

        /// <summary>
        /// 曝光回调
        /// </summary>
        /// <param name="data"></param>
        private void NUrl(AseData data)
        {
            // Makes at most three attempts. Every failed attempt, whatever the cause, increments
            // count and reports SLB_K0111 with its attempt number; an Id of -1 is sent as an
            // empty StrategyID. After the loop count is 0 after a first-try success, 2 after
            // success on the third try, and 3 when all attempts failed.
            int count = 0;

            while (count < 3)
            {
                // A new HttpHelper is created for each attempt; a null response counts as a failed
                // attempt and is not parsed.
                var s = new HttpHelper().Http(data.NUrl, "GET");

                if (s == null)
                {
                    count++;
                    Dictionary<string, string> dic = LudpHelper.Instance.GetBaseDic();
                    dic.Add("Error", $"result null; count={count}");
                    dic.Add("Model", "TrayBox");
                    dic.Add("StrategyID", data.Id == -1 ? "" : data.Id.ToString());
                    LudpHelper.Instance.TrackEvent("SLB_K0111", dic, "", "SLBStrategy");

                    continue;
                }

                // ConvertFromJson returns null for malformed JSON, which leads to the second
                // failure branch.
                NUrlResult result = Json.ConvertFromJson<NUrlResult>(s);
                if (result == null)
                {
                    count++;
                    Dictionary<string, string> dic = LudpHelper.Instance.GetBaseDic();
                    dic.Add("Error", $"result parsing failed; count={count}; json={s}");
                    dic.Add("Model", "TrayBox");
                    dic.Add("StrategyID", data.Id == -1 ? "" : data.Id.ToString());
                    LudpHelper.Instance.TrackEvent("SLB_K0111", dic, "", "SLBStrategy");

                    continue;
                }

                // Success needs both code 10000 and data true; any other combination counts as a
                // failed attempt and is retried.
                if (result.code == 10000 && result.data == true)
                {
                    //成功
                    break;
                }
                else if (result.code == 898989 && result.data == false)
                {
                    //小范围错误 重试三次
                    count++;


                    Dictionary<string, string> dic = LudpHelper.Instance.GetBaseDic();
                    dic.Add("Error", $"runtime error: ${result.message}; count={count}");
                    dic.Add("Model", "TrayBox");
                    dic.Add("StrategyID", data.Id == -1 ? "" : data.Id.ToString());
                    LudpHelper.Instance.TrackEvent("SLB_K0111", dic, "", "SLBStrategy");

                    continue;
                }
                else
                {
                    //其他错误 重试三次
                    count++;

                    Dictionary<string, string> dic = LudpHelper.Instance.GetBaseDic();
                    // For unrecognized code and data combinations, the raw JSON is reported so the
                    // response can be inspected.
                    dic.Add("Error", $"code failed; count={count}; json={s}");
                    dic.Add("Model", "TrayBox");
                    dic.Add("StrategyID", data.Id == -1 ? "" : data.Id.ToString());
                    LudpHelper.Instance.TrackEvent("SLB_K0111", dic, "", "SLBStrategy");

                    continue;
                }


            }


            // Logged once after the loop, whatever the outcome; the logged address is data.Url
            // rather than the NUrl that was called.
            LogHelper.Log($"ASE曝光回调，NUrl：{data.Url}, retry_count: {count}", LogSourceType.Message);
        }

        /// <summary>
        /// UI初始化
        /// </summary>
        private void InitUI()
        {
            // Picks the tray image from the browser version; appIcon_t is the alternate blink
            // frame in both cases.
            if (IsTxBrowser())
            {
                this.appIcon = Properties.Resources.app_tx;
            }
            else
            {
                this.appIcon = Properties.Resources.app_b_new;
            }
            this.appIcon_t = Properties.Resources.app_t;


            // Hovering the popup grid drives isMouseInPopup and gridCloseTimer.
            gridRoot.MouseEnter += Grid_MouseEnter;
            gridRoot.MouseLeave += Grid_MouseLeave;

            // SetNotifyIcon uses appIcon, set above, and browserName, set in MainWindow_Loaded;
            // SetTimer then starts blinking between appIcon and appIcon_t.
            SetNotifyIcon();
            SetTimer();

            LogHelper.Log("InitUI->显示托盘。", LogSourceType.Message);
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The flag is cleared while OpenDataItem runs, so a Grid_MouseLeave raised while the
            // item is opened or removed does not start gridCloseTimer. It is set back afterwards
            // because the cursor is still over the popup.
            this.isMouseInPopup = false;

            TextBlock tb = sender as TextBlock;

            if (tb != null && tb.DataContext != null)
            {
                AseData data = tb.DataContext as AseData;
                if (data != null)
                {
                    this.OpenDataItem(data, OpenDataSender.ClickContent);
                }
            }

            this.isMouseInPopup = true;

        }

        /// <summary>
        /// Follows the same flow as TextBlock_MouseDown, for the item's image.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.isMouseInPopup = false;
            Image img = sender as Image;

            if (img != null && img.DataContext != null)
            {
                AseData data = img.DataContext as AseData;
                if (data != null)
                {
                    this.OpenDataItem(data, OpenDataSender.ClickContent);
                }
            }
            this.isMouseInPopup = true;
        }

        /// <summary>
        /// 打开数据
        /// </summary>
        /// <param name="data"></param>
        private void OpenDataItem(AseData data, OpenDataSender sender, bool isDeleteItem = true)
        {
            try
            {
                // Only the --url part goes through QuoteArgument, so a URL containing spaces or
                // quotes stays a single argument; --from is appended unquoted.
                string arguments = QuoteArgument("--url=" + data.Url) + " --from=TrayBox";

                //埋点
                Dictionary<string, string> dic = LudpHelper.Instance.GetBaseDic();
                dic.Add("url", data.Url);
                dic.Add("sender", sender.ToString());
                dic.Add("name", data.MessageName);
                LudpHelper.Instance.TrackEvent("SLB_TR007", dic, "ClickUrl", "TrayBox");

                // The browser path comes from the registry helper. If starting the browser throws,
                // the catch below logs and tracks the error, and the item stays in the list.
                Process.Start(RegistryHelper.Instance.BrowserExePath, arguments);
                // OpenAll passes false so it can enumerate DataList without the list changing; it
                // clears the list itself afterwards.
                if (isDeleteItem)
                {
                    RemoveClickedItem(data);
                }
            }
            catch (Exception ex)
            {
                //埋点
                Dictionary<string, string> dic = LudpHelper.Instance.GetBaseDic();
                dic.Add("ERRINFO", ex.Message);
                dic.Add("ERRNUM", "0009");
                LudpHelper.Instance.TrackEvent("ERR100", dic, "OpenDataItem", "TrayBox");

                LogHelper.Log($"使用浏览器打开链接失败：{ex.Message}\n\tUrl:{data.Url}", LogSourceType.Error);
            }

            try
            {
                // After an item opens, the popup is anchored to the tray icon again, because the
                // list may have become shorter.
                RG r = PopupLocationHelper.GetIconRect(this.notifyIcon);

                // Starting the close check lets the popup close once the cursor is off both the
                // icon and the popup.
                if (!this.closePopupTimer.IsEnabled)
                {
                    this.closePopupTimer.Start();
                }

                // With five or more items, the popup's bottom edge sits on the icon's top edge;
                // with fewer, it is lowered by 60 DIPs. Example: an icon Top of 1040 px at
                // YMultiple 1.5 is about 693.3 DIPs, and a gridRoot 300 DIPs high gives an offset
                // of 393.3, or 453.3 with fewer than five items.
                if (this.DataList.Count >= 5)
                {
                    this.popup.VerticalOffset = r.Top / this.systemDpi.YMultiple - this.gridRoot.ActualHeight;

                }
                else
                {
                    this.popup.VerticalOffset = r.Top / this.systemDpi.YMultiple - this.gridRoot.ActualHeight + 60;
                }
                // Centers the popup horizontally on the icon: Left 1800 px, Width 24 px, XMultiple
                // 1.5 and a 320-DIP grid give 1200 - 160 + 8 = 1048.
                this.popup.HorizontalOffset = r.Left / this.systemDpi.XMultiple - this.gridRoot.ActualWidth / 2 + r.Width / this.systemDpi.XMultiple / 2;
            }
            catch
            {

                // If reading the icon rectangle fails, the popup stays where it was.
                return;
            }




        }

        /// <summary>
        /// Wraps an argument in double quotes following the Windows command-line parsing rules,
        /// where backslashes are literal unless they come before a quote. A run of n backslashes
        /// before an embedded quote becomes 2n+1, and a run at the very end becomes 2n before the
        /// closing quote. For example, a\"b becomes "a\\\"b" and C:\dir\ becomes "C:\dir\\"; null
        /// gives an empty quoted string.
        /// </summary>
        private static string QuoteArgument(string arg)
        {
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg ?? "")
            {
                if (c == '\\')
                {
                    // Backslashes are only counted here, because how many to write depends on the
                    // next character.
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    // Before any character other than a quote, the counted backslashes are copied
                    // unchanged.
                    sb.Append('\\', backslashes);
                }
                backslashes = 0;
                sb.Append(c);
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Removal uses the collection's equality check on the item. When the last item goes, the
        /// icon is hidden and the popup closed before Close, whose Closed handler stops the blink
        /// timer and disposes the icon.
        /// </summary>
        private void RemoveClickedItem(AseData data)
        {
            DataList.Remove(data);
            if (DataList.Count == 0)
            {
                notifyIcon.Visible = false;
                this.popup.IsOpen = false;

                LogHelper.Log($"全部链接已点击过，退出。", LogSourceType.Message);

                Close();
            }
        }

        private void HlIgnoreAll_Click(object sender, RoutedEventArgs e)
        {
            // The icon and popup are hidden first so they disappear at once, before the window is
            // hidden and closed; the remaining items stay unopened.
            notifyIcon.Visible = false;
            this.popup.IsOpen = false;

            //埋点
            Dictionary<string, string> dic = LudpHelper.Instance.GetBaseDic();
            LudpHelper.Instance.TrackEvent("SLB_TR008", dic, "IgnoreAll", "TrayBox");

            LogHelper.Log($"全部忽略，退出。", LogSourceType.Message);

            Hide();
            Close();
        }

        /// <summary>
        /// Opens each item in list order, newest first, without removing it, then clears the list
        /// and closes the window. A failed launch is handled inside OpenDataItem and does not stop
        /// the loop.
        /// </summary>
        private void OpenAll()
        {
            foreach (AseData data in DataList)
            {
                this.OpenDataItem(data, OpenDataSender.ClickAll, false);
            }
            DataList.Clear();

            Close();
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            // The timer starts only if the cursor was recorded inside the popup, so a leave while
            // a click handler has cleared the flag does not schedule a close.
            if (this.isMouseInPopup)
            {
                this.gridCloseTimer.Start();
            }

            this.isMouseInPopup = false;

        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Stopping gridCloseTimer cancels a pending close when the cursor returns within the
            // one-second interval.
            this.gridCloseTimer.Stop();
            this.isMouseInPopup = true;
        }

        private void GridCloseTimer_Tick(object sender, EventArgs e)
        {
            // Acts as a one-shot: the timer is stopped before the popup closes, so it does not
            // fire again.
            this.gridCloseTimer.Stop();
            this.popup.IsOpen = false;

        }

        private void ClosePopupTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Without an icon there is no rectangle to test the cursor against.
                if (this.notifyIcon == null)
                {
                    return;
                }

                Point p = new Point();
                PopupLocationHelper.GetCursorPos(out p);

                RG r = PopupLocationHelper.GetIconRect(this.notifyIcon);

                // Compares the cursor with the icon rectangle in screen pixels, and points on the
                // border count as outside. Once the cursor is outside, the timer stops. The popup
                // closes only if the cursor is not over it; otherwise Grid_MouseLeave later closes
                // it through gridCloseTimer.
                if (p.x <= r.Left || p.x >= r.Left + r.Width || p.y <= r.Top || p.y >= r.Top + r.Height)
                {
                    closePopupTimer.Stop();

                    if (!this.isMouseInPopup)
                    {
                        this.popup.IsOpen = false;
                    }
                }
            }
            catch
            {
                // Errors from the cursor or icon queries end this tick silently, and the timer
                // keeps running.
                return;
            }
        }


        private void NotifyIcon_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                // Each mouse move over the icon opens the popup and anchors it again, with its
                // bottom on the icon's top edge and centered horizontally. It uses the same
                // formula as OpenDataItem, without the 60-DIP lowering.
                this.popup.IsOpen = true;

                //设置位置
                RG r = PopupLocationHelper.GetIconRect(notifyIcon);

                // The close check starts here so the popup can close once the cursor leaves the
                // icon without entering the popup.
                if (!this.closePopupTimer.IsEnabled)
                {
                    this.closePopupTimer.Start();
                }

                popup.VerticalOffset = r.Top / this.systemDpi.YMultiple - this.gridRoot.ActualHeight;
                popup.HorizontalOffset = r.Left / this.systemDpi.XMultiple - this.gridRoot.ActualWidth / 2 + r.Width / this.systemDpi.XMultiple / 2;
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Swaps the two icons every 500 ms, a one-second blink cycle that lasts as long as the
        /// window is open.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (isTransparent)
            {
                notifyIcon.Icon = this.appIcon;
                isTransparent = false;
            }
            else
            {
                notifyIcon.Icon = this.appIcon_t;
                isTransparent = true;
            }
        }

        private void NotifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only a left click acts: it opens the newest item, which is then removed. The right
            // button opens the context menu.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (this.DataList.Count > 0)
                {
                    OpenDataItem(DataList[0], OpenDataSender.ClickTary);
                }
            }
        }

        #endregion

        #region UI方法

        /// <summary>
        /// 设置托盘
        /// </summary>
        private void SetNotifyIcon()
        {
            // Menu items appear in the order they are added: settings, view all, exit.
            System.Windows.Forms.MenuItem mi_set = new System.Windows.Forms.MenuItem
            {
                Text = "设置"
            };
            mi_set.Click += MiSetting_Click;

            var mi_openall = new System.Windows.Forms.MenuItem
            {
                Text = "查看所有消息",
            };
            mi_openall.Click += MiOpenAll_Click;

            var mi_exit = new System.Windows.Forms.MenuItem
            {
                Text = "退出"
            };
            mi_exit.Click += MiExit_Click;

            System.Windows.Forms.ContextMenu cm = new System.Windows.Forms.ContextMenu();
            cm.MenuItems.Add(mi_set);
            cm.MenuItems.Add(mi_openall);
            cm.MenuItems.Add(mi_exit);

            // The icon is visible as soon as it is created, using the name and image chosen in
            // MainWindow_Loaded and InitUI.
            notifyIcon = new System.Windows.Forms.NotifyIcon
            {
                BalloonTipText = "您有新消息了！",
                BalloonTipTitle = this.browserName,
                Text = this.browserName,
                Icon = appIcon,
                Visible = true,
                ContextMenu = cm
            };

            notifyIcon.BalloonTipClicked += NotifyIcon_BalloonTipClicked;
            notifyIcon.MouseMove += NotifyIcon_MouseMove;
            notifyIcon.MouseClick += NotifyIcon_MouseClick;

            // The timeout argument is 10 000 ms; clicking the balloon opens the newest item.
            notifyIcon.ShowBalloonTip(10 * 1000);
        }

        private void NotifyIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            // The count check keeps an empty list from throwing on index 0.
            if (this.DataList.Count > 0)
            {
                OpenDataItem(DataList[0], OpenDataSender.ClickPopup);
            }
        }


        /// <summary>
        /// 托盘菜单---设置点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MiSetting_Click(object sender, EventArgs e)
        {
            try
            {
                string url = "slbrowser://settings/settings-advanced";
                // The URL is a constant without spaces, so unlike in OpenDataItem it is passed
                // unquoted.
                string arguments = $"--url={url} --from=TrayBox";

                //埋点
                Dictionary<string, string> dic = LudpHelper.Instance.GetBaseDic();
                dic.Add("arguments", arguments);
                dic.Add("browserpath", RegistryHelper.Instance.BrowserExePath);
                LudpHelper.Instance.TrackEvent("SLB_TR020", dic, "Setting", "TrayBox");

                // A failure here is only logged, and the window stays open.
                Process.Start(RegistryHelper.Instance.BrowserExePath, arguments);
            }
            catch (Exception ex)
            {
                LogHelper.Log($"使用浏览器打开链接失败（设置）：{ex.Message}\n\tUrl:slbrowser://settings/settings-advanced", LogSourceType.Error);
            }
        }

        /// <summary>
        /// 托盘菜单---查看所有消息点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MiOpenAll_Click(object sender, System.EventArgs e)
        {
            // OpenAll closes the window before the tracking event below; the event is still sent
            // after Close returns.
            OpenAll();
            //埋点
            Dictionary<string, string> dic = LudpHelper.Instance.GetBaseDic();
            LudpHelper.Instance.TrackEvent("SLB_TR009", dic, "OpenAll", "TrayBox");
        }

        /// <summary>
        /// 托盘菜单---退出点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MiExit_Click(object sender, System.EventArgs e)
        {
            // Any remaining items are left unopened when the user exits from the menu.
            notifyIcon.Visible = false;
            this.popup.IsOpen = false;

            //埋点
            Dictionary<string, string> dic = LudpHelper.Instance.GetBaseDic();
            LudpHelper.Instance.TrackEvent("SLB_TR010", dic, "Exit", "TrayBox");

            LogHelper.Log($"点击快捷菜单退出，退出。", LogSourceType.Message);

            Close();
        }

        /// <summary>
        /// 设置计时器
        /// </summary>
        private void SetTimer()
        {
            // Only the blink timer starts here; closePopupTimer and gridCloseTimer are started
            // later by mouse events.
            timer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromMilliseconds(500)
            };

            timer.Tick += Timer_Tick;
            timer.Start();

            this.closePopupTimer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromSeconds(1)
            };
            this.closePopupTimer.Tick += ClosePopupTimer_Tick;

            this.gridCloseTimer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromSeconds(1)
            };
            this.gridCloseTimer.Tick += GridCloseTimer_Tick;

        }

        /// <summary>
        /// 获取系统DPI
        /// </summary>
        /// <param name="visual"></param>
        /// <returns></returns>
        public void GetDpiFromVisual(Visual visual)
        {
            // Defaults are set first, so systemDpi is never null, even when the visual has no
            // presentation source or the lookup throws.
            systemDpi = new Dpi(96, 96, 1, 1);

            try
            {
                PresentationSource source = PresentationSource.FromVisual(visual);

                double DpiX = 96;
                double DpiY = 96;

                if (source?.CompositionTarget != null)
                {
                    // TransformToDevice scales DIPs to device pixels. An M11 of 1.25 gives 120 dpi
                    // horizontally and an XMultiple of 1.25, which turns tray icon pixel positions
                    // into popup offsets.
                    DpiX = 96 * source.CompositionTarget.TransformToDevice.M11;
                    DpiY = 96 * source.CompositionTarget.TransformToDevice.M22;
                }

                systemDpi = new Dpi(DpiX, DpiY, DpiX / 96, DpiY / 96);


            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// 是否是智慧版浏览器
        /// </summary>
        /// <returns></returns>
        private bool IsTxBrowser()
        {
            // Only the version prefix decides, and the result sets both the tray name and the tray
            // icon.
            if (RegistryHelper.Instance.BrowserVersion.StartsWith("5."))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 今日不再提醒
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnNotRemind_Click(object sender, RoutedEventArgs e)
        {
            // Stores today's date through the registry helper; the window then closes, and
            // MainWindow_Closed disposes the tray icon.
            RegistryHelper.Instance.SetNotRemindTime(DateTime.Today);

            //埋点
            Dictionary<string, string> dic = LudpHelper.Instance.GetBaseDic();
            LudpHelper.Instance.TrackEvent("SLB_TR023", dic, "TrayNoPopup", "TrayBox");

            this.Close();
        }



        #endregion

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Runs the same shutdown sequence as HlIgnoreAll_Click, tracked under its own event.
            this.notifyIcon.Visible = false;
            this.popup.IsOpen = false;

            //埋点
            Dictionary<string, string> dic = LudpHelper.Instance.GetBaseDic();
            LudpHelper.Instance.TrackEvent("SLB_TR024", dic, "click", "TrayBox");

            LogHelper.Log($"退出。", LogSourceType.Message);

            Hide();
            Close();
        }
    }
}
