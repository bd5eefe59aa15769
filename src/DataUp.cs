using System.Collections.Generic;

namespace SLC1_N
{
    /// <summary>
    /// 上传到 MES 的测试数据 (AutoSubmitTestItem 的 josnData), 以及入站、出站的请求。
    /// </summary>
    public class DataUp
    {
        public string barcode;
        public string partno;
        public string starttime;
        public string stoptime;
        public string totalresult;
        public string computerName;
        public string computerIP;
        public string fixturecode;
        public string station;
        public string poftwareversion;
        public string plan;
        public string outtime;
        public _exvalue exvalue = new _exvalue();

        public class _exvalue
        {
            public List<ItemList> itemlist;
        }

        public class ItemList
        {
            public string itemname;
            public _item_value itemvalue;
        }

        public class _item_value
        {
            public string Strattime;
            public string Stoptime;
            public string Uplimit;
            public string Dnlimit;
            public string Result;
            public string Testvalue1;
        }

        /// <summary>
        /// 入站 (AutoVerificationTestSN)
        /// </summary>
        public class SNVerification
        {
            public string barcode;
            public string partno;
            public string station;
            public string workorder;
            public string equipmentno;
            public string computerName;
            public string computerIP;
            public string intime;
        }

        /// <summary>
        /// 出站 (AutoSubmitTestResults)
        /// </summary>
        public class SubmitTestResults
        {
            public string barcode;
            public string partno;
            public string station;
            public string workorder;
            public string equipmentno;
            public string fixturecode;
            public string computerName;
            public string computerIP;
            public string bootdurationm;
            public string downduration;
            public string result;
            public string faildescribe;
            public string outtime;
        }
    }

    /// <summary>
    /// 测试项上传 (AutoSubmitTestItem): josnData 是序列化后的 DataUp。
    /// </summary>
    public class SubmitTestItem
    {
        public string josnData;
    }
}
