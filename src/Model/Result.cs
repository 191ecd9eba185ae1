namespace TrayBox.Model
{
    /// <summary>
    /// 给调用方返回的对象
    /// </summary>
    /// <typeparam name="T1">表示成功失败结果类型</typeparam>
    /// <typeparam name="T2">表示正确返回结果类型</typeparam>
    public class Result<T1, T2>
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public T1 IsSuccess { get; set; }
        /// <summary>
        /// 业务数据
        /// </summary>
        public T2 ResultData { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ResultStr { get; set; }
    }
}
