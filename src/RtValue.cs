namespace SLC1_N
{
    /// <summary>
    /// MES 调用的结果: result 是否通过, data 是服务器的原始回复。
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
