namespace SLC1_N
{
    /// <summary>
    /// Production counters, shared by the channel threads.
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
        /// OK / total as a percentage, 0 when the total is 0.
        /// </summary>
        public double GetOKRate()
        {
            lock (locker) return ok + ng == 0 ? 0 : ok * 100.0 / (ok + ng);
        }
    }
}
