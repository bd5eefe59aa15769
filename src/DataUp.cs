/*
 * Plain data shapes for the MES exchange, made only of public string fields with no logic. DataUp
 * carries one test's header and, through exvalue.itemlist, one ItemList per measured item with its
 * limits, value and result. SubmitTestItem wraps a DataUp that has already been turned into text,
 * and SNVerification and SubmitTestResults are separate bodies for check-in and check-out. Every
 * value is held as text, including times, limits and readings, so the code that fills these
 * objects does all the formatting.
 */
using System.Collections.Generic;

namespace SLC1_N
{
    /// <summary>
    /// The test data sent to the MES (as josnData of AutoSubmitTestItem), and the check-in and
    /// check-out requests.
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
            /// <summary>
            /// Starts null even though exvalue is created with each DataUp, so a list must be
            /// assigned here before any item is added.
            /// </summary>
            public List<ItemList> itemlist;
        }

        public class ItemList
        {
            public string itemname;
            /// <summary>
            /// Also starts null, so each item needs its own _item_value assigned before its fields
            /// are set.
            /// </summary>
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
        /// Check-in (AutoVerificationTestSN).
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
        /// Check-out (AutoSubmitTestResults).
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
    /// Item upload (AutoSubmitTestItem): josnData holds the serialized DataUp.
    /// </summary>
    public class SubmitTestItem
    {
        public string josnData;
    }
}
