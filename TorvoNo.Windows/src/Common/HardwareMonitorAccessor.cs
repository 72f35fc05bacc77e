using System;
using System.Threading.Tasks;
using LibreHardwareMonitor.Hardware;

namespace TorvoNo.Windows.Common;

/// <summary>
/// Singleton-per-process access to LibreHardwareMonitor and a single shared
/// serialization lock.  The native LibreHardwareMonitor CPU/GPU/Motherboard
/// drivers are global and must not be opened or updated concurrently from
/// different provider instances.  All callers go through this type so we
/// only ever open the Computer once and only ever call Update() under a
/// single lock.
///
/// Initialization itself can hang on a misbehaving CPU vendor driver.
/// We open the Computer on a background thread and time out after
/// <see cref="ProbeTimeout"/> so a hardware driver hang doesn't sink the
/// entire scan.
///
/// Returns null if the Computer cannot be initialized in time -- the
/// caller should then fall back to WMI / other sources.
/// </summary>
[System.Runtime.Versioning.SupportedOSPlatform("windows")]
internal static class HardwareMonitorAccessor
{
    /// <summary>
    /// Lazy ensures the Computer is opened at most once per process even with concurrent first
    /// callers.
    /// </summary>
    private static readonly Lazy<Task<Computer?>> s_lazyComputerTask =
        new(() => Task.Run(CreateComputer));

    private static readonly TimeSpan ProbeTimeout = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Returns the shared Computer instance, or null if start-up timed out.
    /// Blocks for at most <see cref="ProbeTimeout"/>.
    /// </summary>
    public static Computer? Instance
    {
        get
        {
            var task = s_lazyComputerTask.Value;
            // On timeout the open keeps running in the background and a later call can still get
            // the instance once it finishes.
            if (!task.Wait(ProbeTimeout))
                return null;
            // A null result means opening failed; that failure is cached for the life of the
            // process.
            return task.Result;
        }
    }

    /// <summary>
    /// Single shared serialization lock for all LibreHardwareMonitor read paths.
    /// Callers MUST hold this lock while iterating over Instance.Hardware,
    /// SubHardware, or Sensors.
    /// </summary>
    public static readonly object UpdateLock = new();

    /// <summary>Maximum time a provider should wait to acquire UpdateLock.</summary>
    public static readonly TimeSpan LockTimeout = TimeSpan.FromSeconds(5);

    private static Computer? CreateComputer()
    {
        try
        {
            // Only CPU and GPU hardware is enabled; other hardware groups are not read.
            var computer = new Computer
            {
                IsCpuEnabled = true,
                IsGpuEnabled = true
            };
            // Open can hang inside a vendor driver, which is why it runs on a pool thread behind
            // the timeout.
            computer.Open();
            return computer;
        }
        catch
        {
            return null;
        }
    }
}
