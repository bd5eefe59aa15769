namespace SLC1_N
{
    /// <summary>
    /// 产量统计, 各通道的线程共用。
    /// </summary>
    public class ProductionRecord
    {
        private readonly object locker = new object();
        private int ok;
        private int ng;

        public void AddOK()
        {
            lock (locker) ok++;
        }

        public void AddNG()
        {
            lock (locker) ng++;
        }

        public int GetTotal()
        {
            lock (locker) return ok + ng;
        }

        public int GetOK()
        {
            lock (locker) return ok;
        }

        public int GetNG()
        {
            lock (locker) return ng;
        }

        /// <summary>
        /// 良率 (%), 总数为 0 时为 0。
        /// </summary>
        public double GetOKRate()
        {
            lock (locker) return ok + ng == 0 ? 0 : ok * 100.0 / (ok + ng);
        }
    }
}
