// Stand-in for OpenHardwareMonitor.Hardware (not served). Computer lists the graphics adapters
// Linux reports under /sys/class/drm/card*/device (PCI vendor 0x10de = NVIDIA, 0x1002 = AMD/ATI),
// with the NVIDIA driver version from /proc/driver/nvidia/version and the video memory from
// mem_info_vram_total where the driver exposes it. A machine without such adapters has no hardware.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace OpenHardwareMonitor.Hardware
{
    public enum HardwareType
    {
        GpuNvidia,
        GpuAti
    }

    public interface IHardware
    {
        HardwareType HardwareType { get; }
        string Name { get; }
        string GetReport();
    }

    public class Computer
    {
        private readonly List<IHardware> hardware = new List<IHardware>();

        /// <summary>Root of the DRM class folder; the Linux path unless a test points it elsewhere.</summary>
        public static string DrmRoot = "/sys/class/drm";
        private const string NvidiaProcRoot = "/proc/driver/nvidia";

        public bool GPUEnabled { get; set; }

        public IHardware[] Hardware => hardware.ToArray();

        public void Open()
        {
            hardware.Clear();
            if (!GPUEnabled || !Directory.Exists(DrmRoot))
                return;
            foreach (var card in Directory.GetDirectories(DrmRoot).Where(d => Regex.IsMatch(Path.GetFileName(d), @"^card\d+$")).OrderBy(d => d))
            {
                var device = Path.Combine(card, "device");
                var vendor = Read(Path.Combine(device, "vendor"));
                HardwareType type;
                if (vendor == "0x10de") type = HardwareType.GpuNvidia;
                else if (vendor == "0x1002") type = HardwareType.GpuAti;
                else continue;
                hardware.Add(new Gpu(type, device));
            }
        }

        public void Close()
        {
            hardware.Clear();
        }

        internal static string Read(string path)
        {
            try { return File.Exists(path) ? File.ReadAllText(path).Trim() : null; }
            catch (Exception) { return null; }
        }

        private class Gpu : IHardware
        {
            private readonly string device;

            public Gpu(HardwareType type, string device)
            {
                HardwareType = type;
                this.device = device;
                Name = FindName();
            }

            public HardwareType HardwareType { get; }
            public string Name { get; }

            private string FindName()
            {
                var vendorName = HardwareType == HardwareType.GpuNvidia ? "NVIDIA" : "AMD";
                if (HardwareType == HardwareType.GpuNvidia && Directory.Exists(Path.Combine(NvidiaProcRoot, "gpus")))
                {
                    foreach (var gpu in Directory.GetDirectories(Path.Combine(NvidiaProcRoot, "gpus")))
                    {
                        var m = Regex.Match(Read(Path.Combine(gpu, "information")) ?? "", @"^Model:\s*(.+)$", RegexOptions.Multiline);
                        if (m.Success) return m.Groups[1].Value.Trim();
                    }
                }
                var label = Read(Path.Combine(device, "product_name")) ?? Read(Path.Combine(device, "label"));
                var id = Read(Path.Combine(device, "device"));
                return vendorName + " " + (label ?? ("Graphics " + id)).Trim();
            }

            public string GetReport()
            {
                var r = new StringBuilder();
                r.AppendLine("Name: " + Name);
                if (HardwareType == HardwareType.GpuNvidia)
                {
                    var m = Regex.Match(Read(Path.Combine(NvidiaProcRoot, "version")) ?? "", @"Kernel Module\s+([0-9.]+)");
                    if (m.Success) r.AppendLine("Driver Version: " + m.Groups[1].Value);
                }
                r.AppendLine();
                var vram = Read(Path.Combine(device, "mem_info_vram_total"));
                if (long.TryParse(vram, out var bytes))
                {
                    r.AppendLine("Memory Info");
                    r.AppendLine();
                    r.AppendLine(" Value[0]: " + bytes / 1024);
                }
                return r.ToString();
            }
        }
    }
}
