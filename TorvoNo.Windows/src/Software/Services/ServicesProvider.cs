/*
 * Lists the Windows services reported by the WMI Win32_Service class as a ServicesSnapshot,
 * copying each service's name, display name, state, start mode and executable path. The query is
 * best-effort: any exception is swallowed, and the snapshot holds whatever entries were added
 * before the failure, possibly none.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Software.Services;

/// <summary>
/// Provides information about Windows services.
/// Queries WMI Win32_Service.
/// </summary>
[SupportedOSPlatform("windows")]
public sealed class ServicesProvider
{
    public static ServicesSnapshot GetServicesInfo()
    {
        var services = new List<ServiceInfo>();

        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT Name, DisplayName, State, StartMode, PathName FROM Win32_Service")
            {
                Options = WmiQueryOptions.Default
            };

            foreach (ManagementBaseObject obj in searcher.Get())
            {
                // A missing WMI property becomes an empty string, so consumers never see null
                // fields.
                services.Add(new ServiceInfo
                {
                    Name = obj["Name"]?.ToString() ?? string.Empty,
                    DisplayName = obj["DisplayName"]?.ToString() ?? string.Empty,
                    State = obj["State"]?.ToString() ?? string.Empty,
                    StartMode = obj["StartMode"]?.ToString() ?? string.Empty,
                    PathName = obj["PathName"]?.ToString() ?? string.Empty
                });
            }
        }
        catch
        {
            // Best-effort: a service query failure leaves the collection empty.
        }

        return new ServicesSnapshot { Services = services };
    }
}
