namespace TorvoNo.Contracts;

/// <summary>
/// GPU identity, drivers, and current health indicators.
/// </summary>
public sealed record GpuSnapshot
{
    /// <summary>Model name (e.g. "Intel(R) Iris(R) Plus Graphics", "NVIDIA RTX A2000").</summary>
    public string Name { get; init; } = string.Empty;

    /// <summary>Manufacturer ("intel", "nvidia", "amd", "unknown").</summary>
    public string Manufacturer { get; init; } = string.Empty;

    /// <summary>PCI vendor id (hex).</summary>
    public string? VendorId { get; init; }

    /// <summary>PCI device id (hex).</summary>
    public string? DeviceId { get; init; }

    /// <summary>True for integrated GPUs (shared system memory).</summary>
    public bool? IsIntegrated { get; init; }

    /// <summary>Dedicated VRAM in bytes.</summary>
    public long AdapterRamBytes { get; init; }

    /// <summary>Driver version (e.g. "31.0.101.5522").</summary>
    public string? DriverVersion { get; init; }

    /// <summary>Driver release date.</summary>
    public DateTimeOffset? DriverDate { get; init; }

    /// <summary>PCIe generation (e.g. 3, 4) — from NVML.</summary>
    public int? PcieGeneration { get; init; }

    /// <summary>PCIe link width (e.g. 8, 16) — from NVML.</summary>
    public int? PcieLinkWidth { get; init; }

    /// <summary>DirectX version support string (e.g. "12.0").</summary>
    public string? DirectXVersion { get; init; }

    /// <summary>Vulkan version support string (e.g. "1.3.296").</summary>
    public string? VulkanVersion { get; init; }

    /// <summary>OpenGL version string (e.g. "4.6.0 NVIDIA 537.34").</summary>
    public string? OpenGlVersion { get; init; }

    /// <summary>CUDA version string (e.g. "12.2").</summary>
    public string? CudaVersion { get; init; }

    /// <summary>Current graphics clock in MHz — from NVML.</summary>
    public double CurrentClockMHz { get; init; }

    /// <summary>Current VRAM used in bytes — from NVML.</summary>
    public long VramUsedBytes { get; init; }
}
