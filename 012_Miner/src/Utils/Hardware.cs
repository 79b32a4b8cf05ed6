/*
 * The CPU and GPU descriptions the settings page shows, taken from the benchmark's hardware info.
 */
namespace Miner.Utils.Cpu
{
    public class Cpu
    {
        public Cpu(HarwareInfoUtil.CpuInfo info)
        {
            Name = info?.Name ?? "";
            Cores = info?.NumberOfCores ?? 0;
            FrequencyMhz = info?.FrequencyMhz ?? 0;
        }

        public string Name { get; }
        public int Cores { get; }
        public int FrequencyMhz { get; }
    }
}

namespace Miner.Utils.Gpu
{
    public interface IGpu
    {
        int Index { get; }
        string Name { get; }
        int MemoryMb { get; }
    }

    public class Gpu : IGpu
    {
        public Gpu(int index, HarwareInfoUtil.GpuInfo info)
        {
            Index = index;
            Name = info?.Name ?? "";
            MemoryMb = info?.RamSizeInMegabytes ?? 0;
        }

        public int Index { get; }
        public string Name { get; }
        public int MemoryMb { get; }
    }
}
