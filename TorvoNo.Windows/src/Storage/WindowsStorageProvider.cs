/*
 * Builds a StorageSnapshot from three reads: physical disks from Win32_DiskDrive, enriched with
 * media and bus type from MSFT_PhysicalDisk; mounted volumes from DriveInfo, joined to their
 * physical disk through WMI association queries; and SMART attributes read through
 * DiskInfoToolkit. The MSFT data is gathered first and passed into the disk listing, which looks
 * it up by the Win32_DiskDrive Index. When an entry is missing, media type and SSD status fall
 * back to text checks on the legacy MediaType property. Volume-to-disk and disk-to-model maps are
 * cached in static fields for five minutes, each under its own lock. Most WMI reads swallow
 * exceptions and return partial or empty results, but the disk listing query has no catch, so its
 * failure propagates out of GetStorage.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Storage;

/// <summary>
/// Provides hardware storage information on Windows.
/// Queries Win32_DiskDrive for physical disks, DriveInfo + Win32_LogicalDisk for volumes,
/// MSFT_PhysicalDisk for media type and DiskInfoToolkit for SMART data.
/// </summary>
[SupportedOSPlatform("windows")]
public sealed class WindowsStorageProvider : IStorageProvider
{
    /// <summary>
    /// SMART attribute IDs. The first three supply raw counts for the sector and error fields. The
    /// last two are tried in that order for the wear level, which reads the normalized current
    /// value rather than the raw one.
    /// </summary>
    private const int AttrReallocatedSectors   = 5;
    private const int AttrPendingSectors       = 197;
    private const int AttrUncorrectableErrors  = 198;
    private const int AttrWearLevel            = 233;
    private const int AttrWearLevelAlt         = 177;

    public StorageSnapshot GetStorage()
    {
        // Gathered before the disk list because GetDisks needs it; its keys are MSFT_PhysicalDisk
        // DeviceId strings.
        var physicalDiskData = GetPhysicalDiskData();
        return new StorageSnapshot
        {
            Disks   = GetDisks(physicalDiskData),
            Volumes = GetVolumes(),
            Smart   = GetSmartData()
        };
    }

    /// <summary>
    /// Builds one DiskSnapshot per Win32_DiskDrive instance. When the Index has no MSFT entry,
    /// storageInfo stays at its default with null strings, which routes media and SSD detection to
    /// the legacy text checks.
    /// </summary>
    private static IReadOnlyList<DiskSnapshot> GetDisks(Dictionary<string, PhysicalDiskData> physicalDiskData)
    {
        var disks = new List<DiskSnapshot>();
        // Resolved once up front so each drive needs only a set lookup; an empty set marks no disk
        // as the system disk.
        var systemDiskDeviceIds = GetSystemDiskDeviceIds();

        using var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive") { Options = WmiQueryOptions.Default };
        foreach (ManagementObject obj in searcher.Get())
        {
            var deviceId = obj["DeviceID"]?.ToString() ?? string.Empty;
            var index = obj["Index"]?.ToString() ?? string.Empty;
            var model = obj["Model"]?.ToString() ?? string.Empty;

            // Index is compared as text, e.g. Index 0 matches the MSFT key "0". The bool result is
            // ignored because a miss is handled through the default value.
            physicalDiskData.TryGetValue(index, out var storageInfo);

            // Missing Size or Partitions properties convert from zero, so an unreported disk shows
            // 0 bytes and 0 partitions.
            disks.Add(new DiskSnapshot
            {
                DeviceId = deviceId,
                Model = model,
                Manufacturer = ResolveManufacturer(obj["Manufacturer"]?.ToString() ?? string.Empty, model),
                SizeBytes = Convert.ToInt64(obj["Size"] ?? 0L),
                InterfaceType = obj["InterfaceType"]?.ToString() ?? string.Empty,
                MediaType = ResolveMediaType(obj, storageInfo),
                IsSSD = ResolveIsSsd(obj, storageInfo),
                IsSystemDisk = systemDiskDeviceIds.Contains(deviceId),
                Partitions = Convert.ToInt32(obj["Partitions"] ?? 0)
            });
        }

        return disks;
    }

    /// <summary>
    /// Keeps only ready drives, since DriveInfo throws when reading the format or size of a drive
    /// that is not ready. Each volume is joined to a physical DeviceID, and that ID to a model,
    /// through the cached maps; an unmatched volume keeps an empty DeviceId and Model.
    /// </summary>
    public static IReadOnlyList<VolumeSnapshot> GetVolumes()
    {
        var volumeToPhysicalDisk = GetVolumeDeviceIdMapCached();
        var physicalDiskModels = GetPhysicalDiskModelMapCached();

        return DriveInfo.GetDrives()
            .Where(d => d.IsReady)
            .Select(d =>
            {
                // DriveInfo names end in a backslash while Win32_LogicalDisk IDs do not, so "C:\"
                // is trimmed to "C:" before the case-insensitive lookup.
                var deviceId = volumeToPhysicalDisk.GetValueOrDefault(d.Name.TrimEnd('\\'), string.Empty);
                return new VolumeSnapshot
                {
                    Name        = d.Name,
                    Model       = physicalDiskModels.GetValueOrDefault(deviceId, string.Empty),
                    DeviceId    = deviceId,
                    FileSystem  = d.DriveFormat,
                    TotalBytes  = d.TotalSize,
                    FreeBytes   = d.TotalFreeSpace,
                    DriveLetter = d.Name
                };
            })
            .ToList();
    }

    /// <summary>
    /// The timestamp starts at MinValue so the first call always rebuilds. The lock guards both
    /// fields so the map and its time change together.
    /// </summary>
    private static readonly TimeSpan PhysicalDiskModelCacheTtl = TimeSpan.FromMinutes(5);
    private static readonly object PhysicalDiskModelLock = new();
    private static Dictionary<string, string> _physicalDiskModelCache = new(StringComparer.OrdinalIgnoreCase);
    private static DateTimeOffset _physicalDiskModelCacheAt = DateTimeOffset.MinValue;

    /// <summary>
    /// Serves the cached map while it is under five minutes old; otherwise it rebuilds inside the
    /// lock, so concurrent callers never run the query twice. A failed build still stores its empty
    /// map and timestamp, so that empty result is served until the next expiry. Callers receive the
    /// shared instance itself.
    /// </summary>
    private static Dictionary<string, string> GetPhysicalDiskModelMapCached()
    {
        lock (PhysicalDiskModelLock)
        {
            var now = DateTimeOffset.UtcNow;
            if (now - _physicalDiskModelCacheAt < PhysicalDiskModelCacheTtl)
            {
                return _physicalDiskModelCache;
            }

            _physicalDiskModelCache = BuildPhysicalDiskModelMap();
            _physicalDiskModelCacheAt = now;
            return _physicalDiskModelCache;
        }
    }

    /// <summary>
    /// Drives without a DeviceID are skipped, and a later duplicate ID overwrites the earlier
    /// model.
    /// </summary>
    private static Dictionary<string, string> BuildPhysicalDiskModelMap()
    {
        var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        try
        {
            using var searcher = new ManagementObjectSearcher("SELECT DeviceID, Model FROM Win32_DiskDrive")
            {
                Options = WmiQueryOptions.Default
            };

            foreach (ManagementObject disk in searcher.Get())
            {
                var deviceId = disk["DeviceID"]?.ToString();
                if (string.IsNullOrEmpty(deviceId))
                {
                    continue;
                }

                map[deviceId] = disk["Model"]?.ToString() ?? string.Empty;
            }
        }
        catch
        {
            // Model is optional; fall back to an empty value on query failure.
        }

        return map;
    }

    /// <summary>
    /// Same expiry and locking scheme as the model map, applied to the drive-letter-to-DeviceID
    /// map.
    /// </summary>
    private static readonly TimeSpan VolumeDeviceIdCacheTtl = TimeSpan.FromMinutes(5);
    private static readonly object VolumeDeviceIdLock = new();
    private static Dictionary<string, string> _volumeDeviceIdCache = new(StringComparer.OrdinalIgnoreCase);
    private static DateTimeOffset _volumeDeviceIdCacheAt = DateTimeOffset.MinValue;

    private static Dictionary<string, string> GetVolumeDeviceIdMapCached()
    {
        lock (VolumeDeviceIdLock)
        {
            var now = DateTimeOffset.UtcNow;
            if (now - _volumeDeviceIdCacheAt < VolumeDeviceIdCacheTtl)
            {
                return _volumeDeviceIdCache;
            }

            _volumeDeviceIdCache = BuildVolumeDeviceIdMap();
            _volumeDeviceIdCacheAt = now;
            return _volumeDeviceIdCache;
        }
    }

    /// <summary>
    /// The letters are materialized before resolving, then one association join runs per letter. A
    /// letter that resolves to nothing is left out of the map rather than stored as empty.
    /// ResolvePhysicalDiskDeviceId catches its own errors, so one failing join drops only that
    /// letter; the outer catch covers the listing query.
    /// </summary>
    private static Dictionary<string, string> BuildVolumeDeviceIdMap()
    {
        var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        try
        {
            using var searcher = new ManagementObjectSearcher("SELECT DeviceID FROM Win32_LogicalDisk")
            {
                Options = WmiQueryOptions.Default
            };

            var driveLetters = searcher.Get().Cast<ManagementObject>()
                .Select(d => d["DeviceID"]?.ToString())
                .Where(d => !string.IsNullOrEmpty(d))
                .ToList();

            foreach (var driveLetter in driveLetters)
            {
                var deviceId = ResolvePhysicalDiskDeviceId(driveLetter!);
                if (!string.IsNullOrEmpty(deviceId))
                {
                    map[driveLetter!] = deviceId!;
                }
            }
        }
        catch
        {
            // Leaves map empty; VolumeSnapshot.DeviceId/Model come back empty.
        }

        return map;
    }

    /// <summary>
    /// Backslashes are doubled before quotes are escaped, so the backslash added before a quote is
    /// not doubled again, e.g. C:\ becomes C:\\ and a'b becomes a\'b inside the single-quoted WQL
    /// literal.
    /// </summary>
    private static string EscapeWql(string value) =>
        value.Replace("\\", "\\\\").Replace("'", "\\'");

    /// <summary>
    /// Follows two associations, logical disk to partition and partition to disk drive, and returns
    /// the first non-empty drive DeviceID found. It returns null when there is no partition or
    /// drive, or when a query fails. A volume spanning several disks therefore reports only the
    /// first disk encountered.
    /// </summary>
    private static string? ResolvePhysicalDiskDeviceId(string driveLetter)
    {
        try
        {
            using var partitionSearcher = new ManagementObjectSearcher(
                $"ASSOCIATORS OF {{Win32_LogicalDisk.DeviceID='{EscapeWql(driveLetter)}'}} WHERE AssocClass=Win32_LogicalDiskToPartition")
            {
                Options = WmiQueryOptions.Default
            };

            foreach (ManagementObject partition in partitionSearcher.Get())
            {
                using var diskSearcher = new ManagementObjectSearcher(
                    $"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{EscapeWql(partition["DeviceID"]?.ToString() ?? string.Empty)}'}} WHERE AssocClass=Win32_DiskDriveToDiskPartition")
                {
                    Options = WmiQueryOptions.Default
                };

                foreach (ManagementObject disk in diskSearcher.Get())
                {
                    var deviceId = disk["DeviceID"]?.ToString();
                    if (!string.IsNullOrEmpty(deviceId))
                    {
                        return deviceId;
                    }
                }
            }
        }
        catch
        {
            // Join failed — keep DeviceId blank for this volume.
        }

        return null;
    }

    /// <summary>
    /// Reads from the storage management namespace and converts the numeric MediaType and BusType
    /// codes to labels. A missing code converts from 0 and so becomes Unknown and an empty bus
    /// type. On failure it returns the entries read so far, and disks without an entry use the
    /// legacy detection.
    /// </summary>
    private static Dictionary<string, PhysicalDiskData> GetPhysicalDiskData()
    {
        var data = new Dictionary<string, PhysicalDiskData>();

        try
        {
            using var searcher = new ManagementObjectSearcher(
                @"root\Microsoft\Windows\Storage",
                "SELECT DeviceId, MediaType, BusType FROM MSFT_PhysicalDisk")
            {
                Options = WmiQueryOptions.Default
            };

            foreach (ManagementObject disk in searcher.Get())
            {
                var deviceId = disk["DeviceId"]?.ToString();
                if (string.IsNullOrEmpty(deviceId))
                {
                    continue;
                }

                data[deviceId] = new PhysicalDiskData(
                    MapPhysicalDiskMediaType(Convert.ToUInt16(disk["MediaType"] ?? (ushort)0)),
                    MapBusType(Convert.ToUInt16(disk["BusType"] ?? (ushort)0)));
            }
        }
        catch
        {
            // MSFT_PhysicalDisk not available — fall back to heuristic detection.
        }

        return data;
    }

    /// <summary>
    /// Any unmapped code, including 0 for a missing value, gives Unknown, which both resolve
    /// methods treat as a signal to fall back.
    /// </summary>
    private static string MapPhysicalDiskMediaType(ushort mediaType) => mediaType switch
    {
        3 => "HDD",
        4 => "SSD",
        5 => "SCM",
        _ => "Unknown"
    };

    /// <summary>
    /// Any unlisted code yields an empty string; of these labels, only USB changes the resolved
    /// media type.
    /// </summary>
    private static string MapBusType(ushort busType) => busType switch
    {
        7 => "USB",
        17 => "NVMe",
        11 => "SATA",
        10 => "SAS",
        3 => "ATA",
        1 => "SCSI",
        8 => "RAID",
        _ => string.Empty
    };

    /// <summary>
    /// A USB bus wins over the reported media, so an external SSD reports USB. Otherwise a known
    /// media label is used as is, and anything else falls to the legacy text check.
    /// </summary>
    private static string ResolveMediaType(ManagementObject disk, PhysicalDiskData info)
    {
        if (info.BusType == "USB")
        {
            return "USB";
        }

        if (info.MediaType is "HDD" or "SSD" or "SCM")
        {
            return info.MediaType;
        }

        return LegacyDetectMediaType(disk);
    }

    /// <summary>
    /// Ignores the bus type, so a USB-attached SSD still gets IsSSD true while its MediaType says
    /// USB.
    /// </summary>
    private static bool ResolveIsSsd(ManagementObject disk, PhysicalDiskData info) => info.MediaType switch
    {
        "SSD" or "SCM" => true,
        "HDD" => false,
        _ => LegacyIsSolidState(disk)
    };

    private static bool LegacyIsSolidState(ManagementObject disk)
    {
        var mediaTypeDescription = disk["MediaType"]?.ToString() ?? string.Empty;
        return mediaTypeDescription.Contains("SSD", StringComparison.OrdinalIgnoreCase)
            || mediaTypeDescription.Contains("Solid", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Checks for SSD, then Removable, then Fixed, so text containing both SSD and Removable gives
    /// SSD. Any other text, including empty, gives Unknown.
    /// </summary>
    private static string LegacyDetectMediaType(ManagementObject disk)
    {
        var mediaType = disk["MediaType"]?.ToString() ?? string.Empty;
        if (mediaType.Contains("SSD", StringComparison.OrdinalIgnoreCase))
        {
            return "SSD";
        }

        if (mediaType.Contains("Removable", StringComparison.OrdinalIgnoreCase))
        {
            return "USB";
        }

        return mediaType.Contains("Fixed", StringComparison.OrdinalIgnoreCase)
            ? "HDD"
            : "Unknown";
    }

    /// <summary>
    /// Prefixes are tested in order against the start of the model, and the first match wins. An
    /// entry that is a prefix of a later one therefore shadows the later one.
    /// </summary>
    private static readonly (string Prefix, string Vendor)[] KnownModelVendorPrefixes =
    [
        ("samsung", "Samsung"),
        ("western digital", "Western Digital"),
        ("wdc", "Western Digital"),
        ("seagate", "Seagate"),
        ("toshiba", "Toshiba"),
        ("kioxia", "Kioxia"),
        ("crucial", "Crucial"),
        ("micron", "Micron"),
        ("kingston", "Kingston"),
        ("sandisk", "SanDisk"),
        ("intel", "Intel"),
        ("sk hynix", "SK hynix"),
        ("hynix", "SK hynix"),
        ("adata", "ADATA"),
        ("corsair", "Corsair"),
        ("hitachi", "Hitachi"),
        ("hgst", "HGST"),
        ("plextor", "Plextor"),
        ("lite-on", "Lite-On"),
        ("liteon", "Lite-On"),
        ("transcend", "Transcend"),
        ("phison", "Phison"),
        ("apple", "Apple"),
        ("fujitsu", "Fujitsu")
    ];

    /// <summary>
    /// Fallback for models beginning with ST followed by a digit, tried only when no table prefix
    /// matched.
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex SeagateModelPattern =
        new(@"^ST\d", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled);

    /// <summary>
    /// A vendor inferred from the model takes precedence over the reported manufacturer, because
    /// the reported value may be the generic placeholder checked below. E.g. model "  WDC X1" is
    /// trimmed to "WDC X1", matches the wdc prefix case-insensitively and returns that entry's
    /// vendor whatever the manufacturer says. With no model match, a blank or placeholder
    /// manufacturer gives Unknown.
    /// </summary>
    private static string ResolveManufacturer(string manufacturer, string model)
    {
        var trimmedModel = model.TrimStart();

        foreach (var (prefix, vendor) in KnownModelVendorPrefixes)
        {
            if (trimmedModel.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                return vendor;
            }
        }

        if (SeagateModelPattern.IsMatch(trimmedModel))
        {
            return "Seagate";
        }

        if (!string.IsNullOrWhiteSpace(manufacturer)
            && !manufacturer.Equals("(Standard disk drives)", StringComparison.OrdinalIgnoreCase))
        {
            return manufacturer;
        }

        return "Unknown";
    }

    /// <summary>
    /// Finds the physical drives behind the SystemDrive variable (e.g. C:) through the same two
    /// association joins used for volumes, but collects every drive found rather than only the
    /// first. A missing variable or a failed query gives an empty set.
    /// </summary>
    private static HashSet<string> GetSystemDiskDeviceIds()
    {
        var ids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var systemDrive = Environment.GetEnvironmentVariable("SystemDrive");
        if (string.IsNullOrWhiteSpace(systemDrive))
        {
            return ids;
        }

        try
        {
            using var partitionSearcher = new ManagementObjectSearcher(
                $"ASSOCIATORS OF {{Win32_LogicalDisk.DeviceID='{EscapeWql(systemDrive)}'}} WHERE AssocClass=Win32_LogicalDiskToPartition")
            {
                Options = WmiQueryOptions.Default
            };

            foreach (ManagementObject partition in partitionSearcher.Get())
            {
                using var diskSearcher = new ManagementObjectSearcher(
                    $"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{EscapeWql(partition["DeviceID"]?.ToString() ?? string.Empty)}'}} WHERE AssocClass=Win32_DiskDriveToDiskPartition")
                {
                    Options = WmiQueryOptions.Default
                };

                foreach (ManagementObject disk in diskSearcher.Get())
                {
                    var deviceId = disk["DeviceID"]?.ToString();
                    if (!string.IsNullOrEmpty(deviceId))
                    {
                        ids.Add(deviceId);
                    }
                }
            }
        }
        catch
        {
            // Best-effort detection of the system disk; leaves the set empty on failure.
        }

        return ids;
    }

    /// <summary>
    /// Skips devices that do not report SMART support. An exception during enumeration or mapping
    /// ends the loop and returns the devices mapped so far.
    /// </summary>
    internal static IReadOnlyList<SmartSnapshot> GetSmartData()
    {
        var smartData = new List<SmartSnapshot>();

        try
        {
            foreach (var device in DiskInfoToolkit.Storage.GetDisks())
            {
                if (!device.SupportsSmart)
                {
                    continue;
                }

                smartData.Add(MapSmartDevice(device));
            }
        }
        catch
        {
            // SMART data not available
        }

        return smartData;
    }

    private static SmartSnapshot MapSmartDevice(DiskInfoToolkit.StorageDevice device)
    {
        // With a device number, DeviceId takes the Win32_DiskDrive form, e.g. 2 gives
        // \\.\PHYSICALDRIVE2; otherwise it is the device path. Missing readings default to zero,
        // and a missing failure prediction counts as healthy. HostWrites is scaled by 1024³, e.g.
        // 5 becomes 5,368,709,120 bytes.
        return new SmartSnapshot
        {
            DeviceId          = device.StorageDeviceNumber is { } num
                                    ? $"\\\\.\\PHYSICALDRIVE{num}"
                                    : device.DevicePath,
            IsHealthy         = !device.PredictsFailure.GetValueOrDefault(),
            TemperatureCelsius = device.Temperature.GetValueOrDefault(),
            PowerOnHours      = (long)device.PowerOnHours.GetValueOrDefault(),
            TotalBytesWritten = (long)device.HostWrites.GetValueOrDefault() * 1024 * 1024 * 1024,
            ReallocatedSectors = (int)GetRawValue(device, AttrReallocatedSectors),
            PendingSectors     = (int)GetRawValue(device, AttrPendingSectors),
            UncorrectableErrors = (int)GetRawValue(device, AttrUncorrectableErrors),
            WearLevel         = GetWearLevel(device)
        };
    }

    /// <summary>
    /// Returns the raw value of the first attribute with the given ID, or 0 when the device does
    /// not report it, so an absent attribute looks like a zero count.
    /// </summary>
    private static ulong GetRawValue(DiskInfoToolkit.StorageDevice device, int attributeId)
    {
        foreach (var attr in device.SmartAttributes)
        {
            if (attr.ID == attributeId)
            {
                return attr.RawValue;
            }
        }
        return 0;
    }

    /// <summary>
    /// The whole list is searched for the primary wear attribute before the alternate, so the
    /// primary takes priority wherever it appears; 0 means neither was found.
    /// </summary>
    private static int GetWearLevel(DiskInfoToolkit.StorageDevice device)
    {
        foreach (var attr in device.SmartAttributes)
        {
            if (attr.ID == AttrWearLevel)
            {
                return attr.CurrentValue;
            }
        }

        // Fallback to alt attribute
        foreach (var attr in device.SmartAttributes)
        {
            if (attr.ID == AttrWearLevelAlt)
            {
                return attr.CurrentValue;
            }
        }

        return 0;
    }

    /// <summary>
    /// Its default value has null strings, which the resolve methods treat as unknown.
    /// </summary>
    private readonly record struct PhysicalDiskData(string MediaType, string BusType);
}
