// 激活记录: 程序目录下的 Activation.ini (status=True/False, expiry=yyyy-MM-dd)。
// Activate(code) 是供应商激活码校验的替身: 该校验不属于本程序, 这里总是拒绝。
using System;
using System.IO;
using System.Linq;

namespace SLC1_N
{
    public static class ActivationManager
    {
        private static string FilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Activation.ini"); }
        }

        /// <summary>
        /// 记录不存在、状态为 false 或日期已过时为过期 (true)。
        /// </summary>
        public static bool CheckActivationExpiry()
        {
            bool status;
            DateTime expiry;
            return !(bool.TryParse(Read("status"), out status) && status
                && DateTime.TryParse(Read("expiry"), out expiry) && expiry.Date >= DateTime.Today);
        }

        public static void WriteActivationStatus(bool status)
        {
            File.WriteAllLines(FilePath, new[] { "status=" + status, "expiry=" + Read("expiry") });
        }

        /// <summary>
        /// 替身: 总是拒绝。
        /// </summary>
        public static bool Activate(string code)
        {
            return false;
        }

        private static string Read(string key)
        {
            if (!File.Exists(FilePath))
            {
                return null;
            }
            return File.ReadAllLines(FilePath).Where(l => l.StartsWith(key + "=")).Select(l => l.Substring(key.Length + 1)).FirstOrDefault();
        }
    }
}
