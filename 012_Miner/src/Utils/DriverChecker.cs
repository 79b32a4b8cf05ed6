/*
 * Flags NVIDIA GPUs whose installed driver is older than a minimum version chosen by the card's
 * model family. Watch runs once on a thread-pool task. It reads the cached hardware info and
 * matches the GPU name against three model lists in order. It then passes the driver string and
 * that family's minimum to NotifyIfOlderThan, which parses both as major.minor and raises
 * DriversChecked. Non-NVIDIA cards and unlisted models raise no event, and handlers run on the
 * background thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Reactive.Linq;
using System.Threading.Tasks;
using NLog;

namespace Miner.Utils
{
    public class DriverChecker
    {
        /// <summary>
        /// Entries are matched as substrings of the GPU name, and this list is tried first, so a
        /// name matching any entry here gets the 391.01 threshold even if it would also match a
        /// later list. Because matching is by substring, "GeForce GTX 1080" also matches a "GeForce
        /// GTX 1080 Ti" name, but both lead to the same threshold.
        /// </summary>
        List<string> newerGeforceAndTitanModels = new List<string>()
        {
            "NVIDIA TITAN V",
            "NVIDIA TITAN Xp",
            "NVIDIA TITAN X (Pascal)",
            "GeForce GTX TITAN X",
            "GeForce GTX TITAN",
            "GeForce GTX TITAN Black",
            "GeForce GTX TITAN Z",
            "GeForce GTX 1080 Ti",
            "GeForce GTX 1080",
            "GeForce GTX 1070 Ti",
            "GeForce GTX 1070",
            "GeForce GTX 1060",
            "GeForce GTX 1050 Ti",
            "GeForce GTX 1050",
            "GeForce GT 1030",
            "GeForce GTX 980 Ti",
            "GeForce GTX 980",
            "GeForce GTX 970",
            "GeForce GTX 960",
            "GeForce GTX 950",
            "GeForce GTX 780 Ti",
            "GeForce GTX 780",
            "GeForce GTX 770",
            "GeForce GTX 760",
            "GeForce GTX 760 Ti (OEM)",
            "GeForce GTX 750 Ti",
            "GeForce GTX 750",
            "GeForce GTX 745",
            "GeForce GT 740",
            "GeForce GT 730",
            "GeForce GT 720",
            "GeForce GT 710",
            "GeForce GT 705",
            "GeForce GTX 690",
            "GeForce GTX 680",
            "GeForce GTX 670",
            "GeForce GTX 660 Ti",
            "GeForce GTX 660",
            "GeForce GTX 650 Ti BOOST",
            "GeForce GTX 650 Ti",
            "GeForce GTX 650",
            "GeForce GTX 645",
            "GeForce GT 645",
            "GeForce GT 640",
            "GeForce GT 635",
            "GeForce GT 630",
            "GeForce GT 620",
            "GeForce GT 610",
            "GeForce 605",
            "GeForce GTX 590",
            "GeForce GTX 580",
            "GeForce GTX 570",
            "GeForce GTX 560 Ti",
            "GeForce GTX 560 SE",
            "GeForce GTX 560",
            "GeForce GTX 555",
            "GeForce GTX 550 Ti",
            "GeForce GT 545",
            "GeForce GT 530",
            "GeForce GT 520",
            "GeForce 510",
            "GeForce GTX 480",
            "GeForce GTX 470",
            "GeForce GTX 465",
            "GeForce GTX 460 SE v2",
            "GeForce GTX 460 SE",
            "GeForce GTX 460",
            "GeForce GTS 450",
            "GeForce GT 440",
            "GeForce GT 430",
            "GeForce GT 420",
        };

        /// <summary>
        /// Tried only when no entry of the first list matches, and leads to the 390.77 threshold.
        /// Repeated entries do not change the outcome, because Any stops at the first hit.
        /// </summary>
        List<string> quadroModels = new List<string>()
        {
            "Quadro GP100",
            "Quadro P6000",
            "Quadro P5000",
            "Quadro P4000",
            "Quadro P2000",
            "Quadro P1000",
            "Quadro P600",
            "Quadro P400",
            "Quadro M6000 24GB",
            "Quadro M6000",
            "Quadro M5000",
            "Quadro M4000",
            "Quadro M2000",
            "Quadro K6000",
            "Quadro K5200",
            "Quadro K5000",
            "Quadro K4000",
            "Quadro K4200",
            "Quadro K2200",
            "Quadro K2000",
            "Quadro K2000D",
            "Quadro K1200",
            "Quadro K620",
            "Quadro K600",
            "Quadro K420",
            "Quadro 410",
            "Quadro P5000",
            "Quadro P4000",
            "Quadro P3000",
            "Quadro M2200",
            "Quadro M1200",
            "Quadro M620",
            "Quadro M520",
            "Quadro M5500",
            "Quadro M5000M",
            "Quadro M4000M",
            "Quadro M3000M",
            "Quadro M2000M",
            "Quadro M1000M",
            "Quadro M600M",
            "Quadro M500M",
            "Quadro K5100M",
            "Quadro K5000M",
            "Quadro K4100M",
            "Quadro K4000M",
            "Quadro K3100M",
            "Quadro K2200M",
            "Quadro K2100M",
            "Quadro K3000M",
            "Quadro K2000M",
            "Quadro K1100M",
            "Quadro K1000M",
            "Quadro K620M",
            "Quadro K610M",
            "Quadro K510M",
            "Quadro K500M",
            "Quadro 5000M",
            "Quadro 2000M",
            "Quadro P5000",
            "Quadro P3000",
            "Quadro M5000 SE",
            "Quadro M3000 SE",
            "Quadro K3100M",
            "NVS 810",
            "NVS 510",
            "NVS 315",
            "NVS 310",
            "NVS 5400M",
            "NVS 5200M",
            "NVS 4200M",
            "Quadro Sync II",
            "Quadro Sync",
            "NVS 810",
            "NVS 510",
            "NVS 315",
            "NVS 310",
            "NVS 5400M",
            "NVS 5200M",
            "NVS 4200M",
        };

        /// <summary>
        /// Tried last, only for NVIDIA names that matched neither earlier list, and leads to the
        /// 390.85 threshold. Entries are again matched as substrings of the name.
        /// </summary>
        List<string> teslaModels = new List<string>()
        {
            "Tesla V100",
            "Tesla P100",
            "Tesla P40",
            "Tesla P6",
            "Tesla P4",
            "Tesla K80",
            "Tesla K40c",
            "Tesla K40m",
            "Tesla K40s",
            "Tesla K40st",
            "Tesla K40t",
            "Tesla K20Xm",
            "Tesla K20m",
            "Tesla K20s",
            "Tesla K20c",
            "Tesla K10",
            "Tesla K8",
            "Tesla C2075",
            "Tesla C2070",
            "Tesla C2050",
            "M60",
            "M40",
            "M6",
            "M4",
            "M2090",
            "M2075",
            "M2070",
            "M2070-Q",
            "M2050",
            "Tesla X2070",
            "Tesla X2090",
        };


        static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        public DriverChecker()
        {
        }

        public void Watch()
        {
            Task.Run(async () =>
            {
                var info = await HarwareInfoUtil.GetCachedHardwareInfo(false);
                var name = info.Gpu.Name;
                var driver = info.Gpu.DriverVersion;

                // The try covers the name matching and the version parsing. A driver string that
                // does not split into two numeric parts makes int.Parse or the indexing throw; the
                // exception is logged and no event is raised.
                try
                {
                    // The check is case-sensitive. Only names containing "NVIDIA" are examined
                    // further, so other vendors never raise DriversChecked.
                    if (name.Contains("NVIDIA"))
                    {
                        // The first list with a substring match decides the threshold. For
                        // example, "NVIDIA GeForce GTX 1070" stops here and is compared with
                        // 391.01.
                        if (newerGeforceAndTitanModels.Any(model => name.Contains(model)))
                        {
                            NotifyIfOlderThan(GpuVendor.Nvidia, driver, "391.01");
                        }
                        else if (quadroModels.Any(model => name.Contains(model)))
                        {
                            NotifyIfOlderThan(GpuVendor.Nvidia, driver, "390.77");
                        }
                        else if (teslaModels.Any(model => name.Contains(model)))
                        {
                            NotifyIfOlderThan(GpuVendor.Nvidia, driver, "390.85");
                        }
                    }
                }
                catch (Exception e)
                {
                    logger.Warn(e);
                }
            });
        }

        /// <summary>
        /// Raised at most once per Watch call, only for a recognised NVIDIA model, and from the
        /// thread-pool thread.
        /// </summary>
        public event EventHandler<DriverCheckResult> DriversChecked;

        /// <summary>Notifies if a driver is from an older version.</summary>
        /// <param name="vendor">the GPU vendor</param>
        /// <param name="presentDriver">name of the driver which is used now</param>
        /// <param name="requiredDriver">minimum driver required</param>
        private void NotifyIfOlderThan(GpuVendor vendor, string presentDriver, string requiredDriver)
        {
            // Only NVIDIA is handled; any other vendor returns without raising the event.
            if (vendor == GpuVendor.Nvidia)
            {
                // Strips the vendor prefix and splits on dots, and only the first two parts are
                // used. For example, "390.65" becomes major 390 and minor 65.
                var presentVersion = presentDriver.Replace("NVIDIA", "").Trim().Split('.');
                var presentMajor = int.Parse(presentVersion[0]);
                var presentMinor = int.Parse(presentVersion[1]);

                var requiredVersion = requiredDriver.Split('.');
                var requiredMajor = int.Parse(requiredVersion[0]);
                var requiredMinor = int.Parse(requiredVersion[1]);

                // Majors are compared first; minors count only when the majors are equal. For
                // example, present 390.65 against required 391.01 gives 390 < 391, so
                // ShouldBeUpdated is true, while 391.35 against 391.01 gives 35 > 1, so it is
                // false.
                this.DriversChecked?.Invoke(this, new DriverCheckResult() {
                    Vendor = vendor,
                    ShouldBeUpdated = presentMajor < requiredMajor || (presentMajor == requiredMajor && presentMinor < requiredMinor),
                });
            }
        }
    }
}
