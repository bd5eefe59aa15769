// Small replacement for the SunnyUI control library (not served by any package registry):
// only the controls and string helpers that SLC1_N calls, on plain WinForms controls.
using System.Windows.Forms;

namespace Sunny.UI
{
    /// <summary>A progress bar whose Value is pinned to Maximum instead of throwing past it.</summary>
    public class UIProcessBar : ProgressBar
    {
        public new int Value
        {
            get { return base.Value; }
            set { base.Value = value > Maximum ? Maximum : value; }
        }
    }

    public class UIDataGridView : DataGridView
    {
    }

    public class UITextBox : TextBox
    {
    }

    public static class StringEx
    {
        public static bool IsNullOrEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        /// <summary>The number in the text, or defaultValue when it does not parse.</summary>
        public static double ToDouble(this string s, double defaultValue = 0)
        {
            double value;
            return double.TryParse(s, out value) ? value : defaultValue;
        }
    }
}
