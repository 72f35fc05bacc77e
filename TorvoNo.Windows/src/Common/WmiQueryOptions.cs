/*
 * Supplies WMI enumeration options with a 10-second timeout. Each read of Default builds a new
 * instance, so one caller's changes never reach another.
 */
using System.Management;

namespace TorvoNo.Windows.Common
{
    internal static class WmiQueryOptions
    {
        public static System.Management.EnumerationOptions Default
        {
            get
            {
                var opts = new System.Management.EnumerationOptions();
                opts.Timeout = TimeSpan.FromSeconds(10);
                return opts;
            }
        }
    }
}
