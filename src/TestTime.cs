namespace SLC1_N
{
    /// <summary>
    /// Start and stop time of one test (yyyy-MM-dd HH:mm:ss).
    /// </summary>
    public struct TestTime
    {
        public string startTime;
        public string stopTime;
    }
}
