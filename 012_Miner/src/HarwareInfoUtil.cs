/*
 * Gathers a snapshot of the machine's hardware from WMI queries, the registry and
 * OpenHardwareMonitor reports, and hashes part of it into a hardware id. GetHardwareInfo runs
 * every probe on one long-running task, and GetCachedHardwareInfo keeps that task in a static
 * field so the probes run once per process unless the task faults; Init starts this in the
 * background. Each probe catches and logs its own failures and returns a fallback (null, zero or
 * an empty string), so one failing WMI class does not stop the others. GPU lookup tries the
 * OpenHardwareMonitor report before WMI, and NVIDIA before AMD.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Win32;
using NLog;
using OpenHardwareMonitor.Hardware;
using ENV = System.Environment;
using HardwareType = OpenHardwareMonitor.Hardware.HardwareType;

namespace Miner
{
	public class HarwareInfoUtil
	{
		static Logger logger = LogManager.GetCurrentClassLogger();
		static uint WSC_SECURITY_PROVIDER_ANTIVIRUS = 4;
		/// <summary>
		/// Order matters because matching is by substring: "Windows 8.1" must come before "Windows
		/// 8", or an 8.1 caption would be reduced to "Windows 8".
		/// </summary>
		static List<string> osNames = new List<string>()
		{
			"Windows 10",
			"Windows 7",
			"Windows 8.1",
			"Windows 8",
		};

		[DataContract]
		public class GpuInfo
		{
			[DataMember]
			public string Name { get; set; }
			[DataMember]
			public int RamSizeInMegabytes { get; set; }
			[DataMember]
			public string DriverVersion { get; set; }
			[DataMember]
			public int GpuNumber { get; set; }
		}

		[DataContract]
		public class CpuInfo
		{
			[DataMember]
			public string Name { get; set; }
			[DataMember]
			public int FrequencyMhz { get; set; }
			[DataMember]
			public int NumberOfCores { get; set; }
			[DataMember]
			public int L2CacheSize { get; set; }
			[DataMember]
			public int L3CacheSize { get; set; }
			[DataMember]
			public int CpuNumber { get; set; }
		}

		/// <summary>
		/// Only Cpu and Gpu carry DataMember, so DataContract serialization writes just those two;
		/// the id, OS, serial, RAM and antivirus stay local to the object.
		/// </summary>
		[DataContract]
		public class HardwareInfo
		{
			public string HardwareId { get; set; }
			public string OsVersion { get; set; }
			public string MotherboardSerial { get; set; }
			public int RamSize { get; set; }
			[DataMember] public CpuInfo Cpu { get; set; }
			[DataMember] public GpuInfo Gpu { get; set; }
			public string Antivirus { get; set; }


			/// <summary>
			/// Case-insensitive substring test on the chosen GPU's name; false when no GPU was
			/// found.
			/// </summary>
			public bool HasNvidiaGpu()
			{
				return Gpu != null && Gpu.Name.ToUpper().Contains("NVIDIA");
			}
		}

		/// <summary>
		/// Shared cache for GetCachedHardwareInfo: null until the first request, and replaced only
		/// when the stored task has faulted.
		/// </summary>
		private static Task<HardwareInfo> hardwareInfoTask;

		/// <summary>
		/// Warms the cache on a thread-pool thread without blocking the caller; a failure is only
		/// logged, and the faulted task is replaced by the next GetCachedHardwareInfo call.
		/// </summary>
		public static void Init()
		{
			logger = LogManager.GetCurrentClassLogger();
			Task.Run(async () =>
			{
				try
				{
					await GetCachedHardwareInfo();
					logger.Debug("Cached HardwareInfo");
				}
				catch (Exception e)
				{
					logger.Debug(e);
				}
			});
		}


		/// <summary>
		/// Both vendors are probed every time; the NVIDIA result wins whenever it is non-null, so
		/// AMD is reported only on machines without a detected NVIDIA adapter.
		/// </summary>
		public static GpuInfo GetGpu()
		{
			var gpu = GetBestGpuByType(HardwareType.GpuNvidia);
			var gpuAmd = GetBestGpuByType(HardwareType.GpuAti);
			var bestGpu = gpu ?? gpuAmd;
			return bestGpu;
		}

		/// <summary>
		/// Reads the first Win32_Processor row; CpuNumber is the number of rows, so a two-socket
		/// board gives CpuNumber 2 with the other fields taken from the first socket.
		/// </summary>
		public static CpuInfo GetCpu()
		{
			try
			{
				var search = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
				var bunch = search.Get().Cast<ManagementObject>();
				var instance = bunch.FirstOrDefault();
				if (instance == null)
				{
					return null;
				}

				// WMI returns these uint32 properties boxed as uint, and a boxed uint cannot be
				// unboxed straight to int, hence the (int)(uint) pair and the 0u fallback that
				// keeps the boxed type a uint.
				return new CpuInfo
				{
					Name = (string) (instance["Name"] ?? ""),
					FrequencyMhz = (int) (uint) (instance["MaxClockSpeed"] ?? 0u),
					NumberOfCores = (int) (uint) (instance["NumberOfCores"] ?? 0u),
					L2CacheSize = (int) (uint) (instance["L2CacheSize"] ?? 0u),
					L3CacheSize = (int) (uint) (instance["L3CacheSize"] ?? 0u),
					CpuNumber = bunch.Count(),
				};
			}
			catch (NullReferenceException e)
			{
				logger.Warn(e);
			}
			catch (InvalidCastException e)
			{
				logger.Warn(e);
			}
			catch (COMException e)
			{
				logger.Warn(e);
			}
			catch (ManagementException e)
			{
				logger.Warn(e);
			}
			catch (Exception e)
			{
				logger.Warn(e);
			}
			return null;
		}

		/// <summary>
		/// Sums Capacity in bytes over every memory module, so the result is the installed total,
		/// not the size of one stick.
		/// </summary>
		public static int GetTotalMemoryInMegabytes()
		{
			try
			{
				ManagementObjectSearcher win32Memory = new ManagementObjectSearcher("SELECT Capacity FROM Win32_PhysicalMemory");
				ulong capacity = 0;
				foreach (ManagementBaseObject obj in win32Memory.Get())
				{
					capacity += Convert.ToUInt64((obj["Capacity"] ?? 0));
				}
				// Example: two 8 GiB modules give 17179869184 bytes, and 17179869184 / 1024 / 1024
				// = 16384 MB.
				return (int) (capacity/ 1024 / 1024);
			}
			catch (NullReferenceException e)
			{
				logger.Warn(e);
			}
			catch (InvalidCastException e)
			{
				logger.Warn(e);
			}
			catch (COMException e)
			{
				logger.Warn(e);
			}
			catch (ManagementException e)
			{
				logger.Warn(e);
			}
			catch (Exception e)
			{
				logger.Warn(e);
			}
			return 0;
		}

		/// <summary>
		/// Returns the Win32_OperatingSystem caption as reported, e.g. "Microsoft Windows 10 Pro";
		/// TrySimplifyOsName shortens it.
		/// </summary>
		public static string GetOSVersion()
		{
			try
			{
				var search = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");
				var bunch = search.Get().Cast<ManagementObject>();
				var instance = bunch.FirstOrDefault();
				if (instance == null)
				{
					return "";
				}
				var caption = (string) (instance["Caption"] ?? "");
				return caption;
			}
			catch (NullReferenceException e)
			{
				logger.Warn(e);
			}
			catch (InvalidCastException e)
			{
				logger.Warn(e);
			}
			catch (COMException e)
			{
				logger.Warn(e);
			}
			catch (ManagementException e)
			{
				logger.Warn(e);
			}
			catch (Exception e)
			{
				logger.Warn(e);
			}
			return "";
		}

		public static string GetAntivirus()
		{
			var scope = "\\\\" + Environment.MachineName + @"\root\SecurityCenter2";
			
			try
			{
				var search = new ManagementObjectSearcher(scope, "SELECT * FROM AntivirusProduct");
				var bunch = search.Get().Cast<ManagementObject>();
				var orderedBunch = bunch.OrderBy(o => o["displayName"]);
				// Names are sorted, then joined with ", ", so the same set of products always
				// yields the same string; with no rows, Aggregate throws and the general catch
				// returns an empty string.
				var displayNames = orderedBunch.Select(x => (string) x["displayName"]).Aggregate((a, b) => a + ", " + b);
				logger.Debug(displayNames);
				return displayNames;
			}
			catch (NullReferenceException e)
			{
				logger.Warn(e);
			}
			catch (InvalidCastException e)
			{
				logger.Warn(e);
			}
			catch (COMException e)
			{
				logger.Warn(e);
			}
			catch (ManagementException e)
			{
				logger.Warn(e);
			}
			catch (Exception e)
			{
				logger.Warn(e);
			}
			return "";
		}

		/// <summary>
		/// Uses the first Win32_BaseBoard row; an absent or null SerialNumber yields an empty
		/// string, which still feeds into GetHardwareId.
		/// </summary>
		public static string GetMotherboardSerial()
		{
			try
			{
				var search = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
				var bunch = search.Get().Cast<ManagementObject>();
				var instance = bunch.FirstOrDefault();
				if (instance == null)
				{
					return "";
				}
				return (string) (instance["SerialNumber"] ?? "");
			}
			catch (NullReferenceException e)
			{
				logger.Warn(e);
			}
			catch (InvalidCastException e)
			{
				logger.Warn(e);
			}
			catch (COMException e)
			{
				logger.Warn(e);
			}
			catch (ManagementException e)
			{
				logger.Warn(e);
			}
			catch (Exception e)
			{
				logger.Warn(e);
			}
			return "";
		}

		public static async Task<HardwareInfo> GetHardwareInfo()
		{
			try
			{
				// All probes run in sequence on one dedicated long-running thread, because WMI and
				// the sensor library block; GetHardwareId repeats the CPU, GPU, serial and memory
				// queries for its own input.
				var info = await Task.Factory.StartNew(() => new HardwareInfo
				{
					HardwareId = GetHardwareId(),
					OsVersion = GetOSVersion(),
					MotherboardSerial = GetMotherboardSerial(),
					RamSize = GetTotalMemoryInMegabytes(),
					Cpu = GetCpu(),
					Gpu = GetGpu(),
					Antivirus = GetAntivirus(),
				}, TaskCreationOptions.LongRunning);
				return info;
			}
			catch (Exception e)
			{
				// The wrapped exception faults the task, which makes GetCachedHardwareInfo start a
				// fresh probe on the next call.
				throw new Exception("Couldn't get hardware info.", e);
			}
		}

		/// <summary>
		/// With ifAvailable true, returns null instead of starting a probe when nothing is cached
		/// or the cache faulted; a probe still running is awaited either way.
		/// </summary>
		public static async Task<HardwareInfo> GetCachedHardwareInfo(bool ifAvailable = false)
		{
			if (hardwareInfoTask == null || hardwareInfoTask.IsFaulted)
			{
				if (ifAvailable)
				{
					return null;
				}
				hardwareInfoTask = GetHardwareInfo();
			}
			return await hardwareInfoTask;
		}

		public static string GetMachineGuid()
		{
			try
			{
				// The 64-bit registry view is opened explicitly so a 32-bit process reads the real
				// key instead of the redirected one; a missing key or value gives an empty string.
				var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
				using (var subKey = key.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
				{
					if (subKey != null)
					{
						var MachineGuid = subKey.GetValue("MachineGuid");
						return (string) (MachineGuid ?? "");
					}
					logger.Debug("Register key is null");
				}
			}
			catch (Exception e)
			{
				logger.Debug(e);
			}
			return "";
		}

		public static string GetHardwareId()
		{
			var cpu = GetCpu();
			var gpu = GetGpu();
			// Concatenates serial, CPU name, GPU name and memory in MB; a null name adds nothing.
			// Changing any of these, such as adding RAM, changes the resulting id.
			var hid = GetMotherboardSerial() + (cpu?.Name) + (gpu?.Name) + GetTotalMemoryInMegabytes();
			return sha256(hid);
		}

		/// <summary>
		/// Returns the SHA-256 of the UTF-8 bytes as lowercase hex, two characters per byte, so
		/// always 64 characters.
		/// </summary>
		static string sha256(string str)
		{
			var sha256 = new SHA256Managed();
			var sb = new StringBuilder();
			var bytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(str), 0, Encoding.UTF8.GetByteCount(str));
			foreach (var b in bytes)
			{
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Tries the OpenHardwareMonitor report first and falls back to WMI when it returns null or
		/// throws. ManagementException is logged as a warning at once; other exceptions are held
		/// and logged at Info only when both paths fail to produce a GPU.
		/// </summary>
		private static GpuInfo GetBestGpuByType(HardwareType type)
		{
			GpuInfo bestGpu = null;
			Exception exceptionWithoutWmi = null;
			try
			{
				bestGpu = GetBestGpuWithoutWmi(type);
			}
			catch (NullReferenceException e)
			{
				exceptionWithoutWmi = e;
			}
			catch (InvalidCastException e)
			{
				exceptionWithoutWmi = e;
			}
			catch (COMException e)
			{
				exceptionWithoutWmi = e;
			}
			catch (ManagementException e)
			{
				logger.Warn(e);
			}
			catch (Exception e)
			{
				exceptionWithoutWmi = e;
			}
			if (bestGpu != null)
			{
				return bestGpu;
			}

			Exception exceptionWmi = null;
			try
			{
				bestGpu = GetBestGpuWithWmi(type);
			}
			catch (NullReferenceException e)
			{
				exceptionWmi = e;
			}
			catch (InvalidCastException e)
			{
				exceptionWmi = e;
			}
			catch (COMException e)
			{
				exceptionWmi = e;
			}
			catch (ManagementException e)
			{
				logger.Warn(e);
			}
			catch (Exception e)
			{
				exceptionWmi = e;
			}
			if (bestGpu == null)
			{
				if (exceptionWithoutWmi != null)
				{
					logger.Info(exceptionWithoutWmi);
				}
				if (exceptionWmi != null)
				{
					logger.Info(exceptionWmi);
				}	
			}
			return bestGpu;
		}

		/// <summary>
		/// Parses the text report of each adapter of the requested type and keeps the one with the
		/// most memory; GpuNumber is the count of adapters of that type, not of all adapters.
		/// </summary>
		private static GpuInfo GetBestGpuWithoutWmi(HardwareType type)
		{
			var computer = new Computer { GPUEnabled = true };
			computer.Open();
			var gpus = computer.Hardware.Where(x => x.HardwareType == type);
			var gpuNumber = gpus.Count();
			GpuInfo bestGpu;
			if (gpuNumber == 0)
			{
				bestGpu = null;
				computer.Close();
			}
			else
			{
				var gpusInfo = new List<GpuInfo>();
				foreach (var gpu in gpus)
				{
					var info = gpu.GetReport();
					if (info == null)
					{
						continue;
					}
					var name = "";
					var driverVersion = "";
					var gpuVendor = "";
					// Multiline makes ^ and $ match per line, so only the report line starting
					// with "Name: " is captured.
					var nameMatch = Regex.Match(info, @"^Name: (?<name>.*)$", RegexOptions.Multiline);
					if (nameMatch.Success)
						name = nameMatch.Groups["name"].ToString().Trim();

					if (name.ToUpper().Contains("NVIDIA"))
					{
						gpuVendor = "NVIDIA ";
					}
					else if (name.ToUpper().Contains("AMD") || name.ToUpper().Contains("ATI"))
					{
						gpuVendor = "AMD ";
					}
					var driverVersionMatch = Regex.Match(info, @"^Driver Version: (?<version>.*)$", RegexOptions.Multiline);
					if (driverVersionMatch.Success)
						driverVersion = driverVersionMatch.Groups["version"].ToString();

					var memoryInfoIndex = info.IndexOf("Memory Info");
					var start = memoryInfoIndex < 0 ? "" : info.Substring(memoryInfoIndex);
					var memories = Regex.Matches(start, @"Value\[[0-9]+\]:\s+(?<value>[0-9]+)");
					// Takes the largest "Value[n]: number" after the "Memory Info" heading, or 0
					// when there is none.
					var bestMemory = memories.Cast<Match>().Select(m => int.Parse(m.Groups["value"].ToString())).OrderByDescending(x => x).FirstOrDefault();

					var gpuInfo = new GpuInfo
					{
						Name = name,
						RamSizeInMegabytes = bestMemory / 1024,
						DriverVersion = gpuVendor + driverVersion,
						GpuNumber = gpuNumber,
					};
					gpusInfo.Add(gpuInfo);
				}
				computer.Close();
				bestGpu = gpusInfo.OrderByDescending(x => x.RamSizeInMegabytes).FirstOrDefault();			
			}

			return bestGpu;
		}

		/// <summary>
		/// Returns the first listed short name contained in the caption, e.g. "Microsoft Windows
		/// 8.1 Pro" gives "Windows 8.1"; an unmatched caption is returned unchanged.
		/// </summary>
		public static string TrySimplifyOsName(string os)
		{
			foreach (var osName in osNames)
			{
				if (os.Contains(osName)) return osName;
			}
			return os;
		}

		private static GpuInfo GetBestGpuWithWmi(HardwareType type)
		{
			var search = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");
			var bunch = search.Get().Cast<ManagementObject>();
			// Counts every Win32_VideoController row regardless of vendor, and returns null when
			// WMI lists none, before the sensor library is opened.
			var gpuNumber = bunch.Count();
			if (gpuNumber == 0)
			{
				return null;
			}

			var computer = new Computer { GPUEnabled = true };
			computer.Open();
			// For each adapter of the requested type, finds the WMI rows with the same Name and
			// keeps the one with the most AdapterRAM, then picks the largest across all adapters.
			var instance = computer.Hardware.Where(x => x.HardwareType == type).Select(
				h => findManagementObjectsByName(h.Name).OrderByDescending(o => (uint) (o["AdapterRAM"] ?? 0u)).FirstOrDefault()
			).Where(o => o != null).OrderByDescending(o => (uint) (o["AdapterRAM"] ?? 0u)).FirstOrDefault();
			computer.Close();

			if (instance == null)
			{
				return null;
			}
			var name = (string) (instance["Name"] ?? "");
			var gpuVendor = "";

			if (name.ToUpper().Contains("NVIDIA"))
			{
				gpuVendor = "NVIDIA ";
			}
			else if (name.ToUpper().Contains("AMD") || name.ToUpper().Contains("ATI"))
			{
				gpuVendor = "AMD ";
			}

			var info = new GpuInfo
			{
				Name = name,
				RamSizeInMegabytes = (int) ((uint) (instance["AdapterRAM"] ?? 0u) / 1024 / 1024),
				DriverVersion = gpuVendor + GetDriverVersion(name, (string) (instance["DriverVersion"] ?? "")),
				GpuNumber = gpuNumber,
			};
			return info;
		}

		/// <summary>
		/// Prefers the driver version from the first hardware report that contains the adapter name
		/// and has a "Driver Version:" line; otherwise the WMI version passed in is returned.
		/// </summary>
		private static string GetDriverVersion(string name, string winDriverVersion)
		{
			var computer = new Computer { GPUEnabled = true };
			computer.Open();
			var version = winDriverVersion;
			foreach (var h in computer.Hardware)
			{
				var info = h.GetReport();
				if (info == null)
				{
					continue;
				}
				if (info.Contains(name))
				{
					var match = Regex.Match(info, @"^Driver Version: (?<version>.*)$", RegexOptions.Multiline);
					if (match.Success)
					{
						version = match.Groups["version"].ToString();
						computer.Close();
						return version;
					}
				}
			}
			computer.Close();
			return version;
		}

		private static IEnumerable<ManagementObject> findManagementObjectsByName(string name)
		{
			// Escapes for a WQL string literal; backslashes are doubled first so the backslash
			// added before a quote is not doubled again. Example: A'B becomes A\'B.
			var replace = name.Replace(@"\", @"\\").Replace("'", @"\'");
			var search = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController WHERE Name = '" + replace + "'");
			var bunch = search.Get().Cast<ManagementObject>();
			return bunch;
		}
	}
}
