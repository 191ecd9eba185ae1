using System.Collections.ObjectModel;
using System.Windows;
using TrayBox.Model;

namespace TrayBox.Utils
{
    /// <summary>
    /// ASE数据处理，单例
    /// </summary>
    public class DataOp
    {
        private static DataOp instance;

        private DataOp()
        {
        }

        /// <summary>
        /// 获取数据处理单例
        /// </summary>
        public static DataOp Instance
        {
            get
            {
                if (instance == null)
                    instance = new DataOp();
                return instance;
            }
        }

        /// <summary>
        /// 解析ASE JSON。JSON无效或缺少ASEData时失败；ASEData没有data列表时成功，ResultData为null；
        /// 否则每个条目按JSON中的顺序转成一个AseData。
        /// </summary>
        /// <param name="data">ASE JSON</param>
        /// <param name="from">调用方，写入日志</param>
        public Result<bool, ObservableCollection<AseData>> ParseData(string data, string from)
        {
            Result<bool, ObservableCollection<AseData>> result = new Result<bool, ObservableCollection<AseData>>();

            // A null root means the JSON did not parse. The tests show that malformed input gives
            // null rather than throwing.
            JsonToObjectRoot root = Json.ConvertFromJson<JsonToObjectRoot>(data);
            if (root == null || root.ASEData == null)
            {
                result.IsSuccess = false;
                // The message tells the two failure causes apart in the log. ResultData stays
                // unset on failure.
                result.ResultStr = root == null ? "JSON解析失败" : "缺少ASEData";
                LogHelper.Log($"{from}->ASE数据解析失败：{result.ResultStr}", LogSourceType.Error);
                return result;
            }

            result.IsSuccess = true;
            // A data array that is present but empty gives an empty collection, not null.
            if (root.ASEData.data != null)
            {
                result.ResultData = new ObservableCollection<AseData>();
                foreach (JsonToObjectData item in root.ASEData.data)
                {
                    // Only advert exactly 1 shows the marker. 0, any other value or a missing
                    // field collapses it. A missing id arrives as -1.
                    result.ResultData.Add(new AseData
                    {
                        Id = item.id,
                        Title = item.title,
                        Description = item.description,
                        Url = item.adUrl,
                        NUrl = item.nurl,
                        MessageName = item.messagename,
                        Advert = item.advert == 1 ? Visibility.Visible : Visibility.Collapsed
                    });
                }
            }
            return result;
        }
    }
}
