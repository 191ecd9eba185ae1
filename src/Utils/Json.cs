/*
 * Wraps JavaScriptSerializer with its length limit raised to int.MaxValue and turns every
 * exception into a fallback value. Serializing falls back to an empty string, and deserializing
 * falls back to default(T), which is null for classes, so callers test the result instead of
 * catching.
 */
using System;
using System.Web.Script.Serialization;

namespace TrayBox.Utils
{
    public class Json
    {
        /// <summary>
        /// 对象转JSON字符串，失败时返回空字符串
        /// </summary>
        public static string ConvertToJson(object obj)
        {
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer
                {
                    MaxJsonLength = int.MaxValue
                };
                return serializer.Serialize(obj);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// JSON字符串转对象，失败时返回默认值
        /// </summary>
        public static T ConvertFromJson<T>(string jsonStr)
        {
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer
                {
                    MaxJsonLength = int.MaxValue
                };
                return serializer.Deserialize<T>(jsonStr);
            }
            catch (Exception)
            {
                // NUrl relies on this null to count a parse failure.
                return default(T);
            }
        }
    }
}
