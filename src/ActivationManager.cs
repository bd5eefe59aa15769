// The activation record is Activation.ini beside the program (status=True/False, expiry=yyyy-MM-dd).
// Activate(code) is a stand-in for the supplier's code check, which is not part of this program:
// it always refuses.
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
        /// True (expired) when the record is missing, its status is false or its date has passed.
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
        /// Stand-in: always refuses.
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
