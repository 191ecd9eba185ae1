using System.Collections.ObjectModel;
using System.Windows;
using TrayBox.Model;
using TrayBox.Utils;

namespace TrayBox
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 启动参数是ASE JSON：解析成功时带着消息打开窗口；没有参数或解析失败时打开空窗口，等待 WM_COPYDATA。
        /// 窗口关闭后程序退出。
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            MainWindow window = null;

            // Only the first argument is read. No argument or a failed parse leaves window null,
            // so the empty window below is used.
            if (e.Args.Length > 0)
            {
                Result<bool, ObservableCollection<AseData>> result = DataOp.Instance.ParseData(e.Args[0], "Startup");
                if (result.IsSuccess)
                {
                    // A successful parse without a data list passes null here.
                    window = new MainWindow(result.ResultData);
                }
            }

            if (window == null)
            {
                window = new MainWindow();
            }
            window.Show();
        }
    }
}
