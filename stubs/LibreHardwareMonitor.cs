// Stand-in for LibreHardwareMonitorLib, which no registry here serves. Its sensor driver is a
// device: this Computer opens and exposes no hardware, so every sensor read finds nothing.
namespace LibreHardwareMonitor.Hardware;

public enum HardwareType
{
    Cpu,
    GpuNvidia,
    GpuAmd,
    GpuIntel
}

public enum SensorType
{
    Temperature,
    Clock,
    Load,
    SmallData
}

public interface ISensor
{
    SensorType SensorType { get; }
    string Name { get; }
    float? Value { get; }
}

public interface IHardware
{
    HardwareType HardwareType { get; }
    IReadOnlyList<ISensor> Sensors { get; }
    void Update();
}

public sealed class Computer
{
    public bool IsCpuEnabled { get; set; }
    public bool IsGpuEnabled { get; set; }
    public IReadOnlyList<IHardware> Hardware { get; } = [];

    public void Open()
    {
    }
}
