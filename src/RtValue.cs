namespace SLC1_N
{
    /// <summary>
    /// The outcome of an MES call: result is the pass, data the server's raw reply.
    /// </summary>
    public class RtValue
    {
        public bool result;
        public string data;

        public RtValue(bool result, string data)
        {
            this.result = result;
            this.data = data;
        }
    }
}
