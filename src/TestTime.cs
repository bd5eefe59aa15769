namespace SLC1_N
{
    /// <summary>
    /// 一次测试的开始和结束时间 (yyyy-MM-dd HH:mm:ss)。
    /// </summary>
    public struct TestTime
    {
        public string startTime;
        public string stopTime;
    }
}
