// Stand-in for CommonUtils and ShowMessage of the maker's DRARARO_Utils library (not served by any
// registry; SQL Server is not available on Linux, MariaDB stands in, see DBEngine). ShowMessage writes to
// standard error in place of the maker's message dialog.
using System;
using System.Globalization;
using System.Windows.Forms;

namespace DRARARO_Utils
{
    public static class CommonUtils
    {
        /// <summary>The id of the signed-in user; set by the caller.</summary>
        public static int CurrentUserID { get; set; }

        public static string GetDecimalSeparator()
        {
            return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        }

        public static string GetDateShortFormat()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        }

        public static object getUserAppDataRegistryValue(string name)
        {
            return Application.UserAppDataRegistry.GetValue(name);
        }

        public static void setUserAppDataRegistryValue(string name, object value)
        {
            Application.UserAppDataRegistry.SetValue(name, value);
        }

        public static string AddLeadingSymbols(string value, char symbol, int length)
        {
            return value.PadLeft(length, symbol);
        }
    }

    public static class ShowMessage
    {
        public static void Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Console.Error.WriteLine(caption + ": " + text);
        }

        public static void ShowWarning(string text)
        {
            Console.Error.WriteLine(text);
        }
    }
}
