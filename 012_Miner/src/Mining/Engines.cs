/*
 * The miner engines: each starts its miner executable from the miner pack
 * (%APPDATA%\<ProductName>\selbera{N}\selbera{N}.exe, N = the MinerType's value) with the pool,
 * wallet, worker id, password and extra arguments of the server's settings block, honours lite
 * mode and the enabled GPUs, and turns the miner's output into events: every line, the hashrate
 * of "speed/total/hashrate" lines (in MH/s for Ethash/X16R, in H/s, Sol/s or G/s for the others),
 * a failed pool connection, and an exit nobody asked for.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Miner.Mining.Miners.Controller;

namespace Miner.Mining.Miners
{
    public abstract class ProcessMiner : IMiner
    {
        private static readonly Regex HashrateLine = new Regex(@"(speed|total|hashrate)\D*?(?<value>\d+(?:\.\d+)?)\s*(?<prefix>[kMGT]?)(?<unit>H|Sol|G|g)/s", RegexOptions.IgnoreCase);
        private static readonly Regex ConnectionFailure = new Regex(@"(could ?n[o']t|cannot|can't|unable to|failed to) connect|connection (failed|refused)", RegexOptions.IgnoreCase);

        private readonly object sync = new object();
        private Process process;
        private bool stopping;

        protected ProcessMiner(MinerType type)
        {
            Type = type;
            FileName = $"selbera{(int)type}.exe";
        }

        public event EventHandler Started;
        public event EventHandler Stopped;
        public event EventHandler<string> LogLine;
        public event EventHandler<object> Hashrate;
        public event EventHandler<MinerAliveReason> Alive;
        public event EventHandler<MinerFailReason> Failed;
        public event EventHandler<object> Info;

        public MinerType Type { get; }
        public string FileName { get; }

        public static string BasePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName);
        public string FilePath => Path.Combine(BasePath, Path.GetFileNameWithoutExtension(FileName), FileName);

        public bool Running
        {
            get
            {
                var p = process;
                try { return p != null && !p.HasExited; }
                catch (InvalidOperationException) { return false; }
            }
        }

        /// <summary>The miner's command line without the server's other_args.</summary>
        protected abstract IEnumerable<string> Arguments(bool liteMode, MiningSetting setting, EnabledGpus enabledGpus);

        protected abstract string OtherArgs(MiningSetting setting);

        /// <summary>Power of 1000 the reported hashrate is counted in (2 = MH/s).</summary>
        protected virtual int HashrateScale => 0;

        public Task Start(bool liteMode, MiningSetting setting, EnabledGpus enabledGpus, int attempt)
        {
            if (setting == null) throw new ArgumentNullException(nameof(setting), $"No mining settings for {Type}.");
            var folder = Path.GetDirectoryName(FilePath);
            if (!Directory.Exists(folder)) throw new DirectoryNotFoundException($"Miner folder {folder} not found.");

            var args = Arguments(liteMode, setting, enabledGpus).ToList();
            var other = OtherArgs(setting);
            if (!string.IsNullOrWhiteSpace(other)) args.Add(other.Trim());
            var startInfo = new ProcessStartInfo(FilePath, string.Join(" ", args))
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = folder,
            };
            var p = new Process { StartInfo = startInfo, EnableRaisingEvents = true };
            p.OutputDataReceived += (s, e) => OnLine(e.Data);
            p.ErrorDataReceived += (s, e) => OnLine(e.Data);
            p.Exited += (s, e) => OnExited(p);
            lock (sync)
            {
                stopping = false;
                p.Start();
                process = p;
            }
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            logger.Debug($"Started {Type} (attempt {attempt}): {startInfo.FileName} {startInfo.Arguments}");
            Started?.Invoke(this, EventArgs.Empty);
            Info?.Invoke(this, startInfo.Arguments);
            return Task.FromResult(0);
        }

        public async Task Stop()
        {
            Process p;
            lock (sync)
            {
                p = process;
                stopping = true;
            }
            if (p == null) return;
            try
            {
                if (!p.HasExited) p.Kill();
            }
            catch (InvalidOperationException)
            {
                // It ended by itself in the meantime.
            }
            await Task.Run(() => p.WaitForExit(10000)).ConfigureAwait(false);
            lock (sync)
            {
                if (process == p) process = null;
            }
        }

        private void OnLine(string line)
        {
            if (line == null) return;
            LogLine?.Invoke(this, line);
            var hashrate = ParseHashrate(line);
            if (hashrate != null)
            {
                Hashrate?.Invoke(this, hashrate.Value);
                Alive?.Invoke(this, MinerAliveReason.Hashrate);
            }
            else if (ConnectionFailure.IsMatch(line))
            {
                Failed?.Invoke(this, MinerFailReason.CouldntConnect);
            }
            else
            {
                Alive?.Invoke(this, MinerAliveReason.Output);
            }
        }

        private double? ParseHashrate(string line)
        {
            var m = HashrateLine.Match(line);
            if (!m.Success) return null;
            var value = double.Parse(m.Groups["value"].Value, CultureInfo.InvariantCulture);
            var prefix = m.Groups["prefix"].Value.ToLowerInvariant();
            var power = prefix == "" ? 0 : "kmgt".IndexOf(prefix[0]) + 1;
            return value * Math.Pow(1000, power - HashrateScale);
        }

        private void OnExited(Process p)
        {
            bool expected;
            lock (sync)
            {
                expected = stopping || process != p;
                if (process == p && !stopping) process = null;
            }
            if (!expected)
            {
                logger.Info($"{Type} exited by itself.");
                Failed?.Invoke(this, MinerFailReason.Exited);
            }
            Stopped?.Invoke(this, EventArgs.Empty);
        }

        protected static string Gpus(EnabledGpus enabledGpus, string separator) =>
            enabledGpus == null || enabledGpus.Count == 0 ? null : string.Join(separator, enabledGpus.OrderBy(x => x));

        protected static string Quote(string s) => "\"" + (s ?? "") + "\"";

        protected static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }

    /// <summary>xmrig-style Monero miner on the GPU (NVIDIA or AMD).</summary>
    public class XmrGpuMiner : ProcessMiner
    {
        public XmrGpuMiner(MinerType type) : base(type) { }

        protected override IEnumerable<string> Arguments(bool liteMode, MiningSetting setting, EnabledGpus enabledGpus)
        {
            var s = (XmrMiningSetting)setting;
            var nvidia = Type == MinerType.MoneroGpuNvidia;
            yield return "--no-cpu";
            yield return nvidia ? "--cuda" : "--opencl";
            yield return "-o " + Quote(s.pool);
            yield return "-u " + Quote(s.wallet);
            yield return "-p " + Quote(s.pass);
            yield return "--rig-id " + Quote(s.worker_id);
            var gpus = Gpus(enabledGpus, ",");
            if (gpus != null) yield return (nvidia ? "--cuda-devices=" : "--opencl-devices=") + gpus;
            if (liteMode) yield return nvidia ? "--cuda-bsleep-hint=100" : "--opencl-no-cache";
        }

        protected override string OtherArgs(MiningSetting setting) => ((XmrMiningSetting)setting).other_args;
    }

    /// <summary>
    /// xmrig-style Monero miner on the CPU. It leaves one core to feed a GPU miner of the same
    /// batch, and uses half of the cores in lite mode.
    /// </summary>
    public class MoneroCpuNewMiner : ProcessMiner
    {
        public static bool StartedAlongWithAGpuMiner;

        public MoneroCpuNewMiner() : base(MinerType.MoneroCpuNew) { }

        public static int Threads(bool liteMode)
        {
            var cores = Environment.ProcessorCount;
            var threads = liteMode ? cores / 2 : cores;
            if (StartedAlongWithAGpuMiner) threads--;
            return Math.Max(1, threads);
        }

        protected override IEnumerable<string> Arguments(bool liteMode, MiningSetting setting, EnabledGpus enabledGpus)
        {
            var s = (XmrMiningSetting)setting;
            yield return "-o " + Quote(s.pool);
            yield return "-u " + Quote(s.wallet);
            yield return "-p " + Quote(s.pass);
            yield return "--rig-id " + Quote(s.worker_id);
            yield return "--threads=" + Threads(liteMode);
            if (liteMode) yield return "--cpu-priority=0";
        }

        protected override string OtherArgs(MiningSetting setting) => ((XmrMiningSetting)setting).other_args;
    }

    /// <summary>Miners whose block names the pool and port apart: Zcash (EWBF-style), Grin and Ravencoin.</summary>
    public class PortPoolMiner : ProcessMiner
    {
        public PortPoolMiner(MinerType type) : base(type) { }

        protected override int HashrateScale => Type == MinerType.RvnGpuNvidia ? 2 : 0;

        protected override IEnumerable<string> Arguments(bool liteMode, MiningSetting setting, EnabledGpus enabledGpus)
        {
            string pool, wallet, pass = null, worker;
            int port;
            switch (setting)
            {
                case ZecMiningSetting z: pool = z.pool; port = z.port; wallet = z.wallet; pass = z.pass; worker = z.worker_id; break;
                case GrinMiningSetting g: pool = g.pool; port = g.port; wallet = g.wallet; worker = g.worker_id; break;
                case RvnMiningSetting r: pool = r.pool; port = r.port; wallet = r.wallet; worker = r.worker_id; break;
                default: throw new ArgumentException($"{setting.GetType().Name} is not a settings block for {Type}.");
            }
            yield return "--server " + Quote(pool);
            yield return "--port " + port.ToString(CultureInfo.InvariantCulture);
            yield return "--user " + Quote(wallet + "." + worker);
            if (pass != null) yield return "--pass " + Quote(pass);
            var gpus = Gpus(enabledGpus, " ");
            if (gpus != null) yield return "--devices " + gpus;
            if (liteMode) yield return "--intensity 50";
        }

        protected override string OtherArgs(MiningSetting setting)
        {
            switch (setting)
            {
                case ZecMiningSetting z: return z.other_args;
                case GrinMiningSetting g: return g.other_args;
                case RvnMiningSetting r: return r.other_args;
                default: return null;
            }
        }
    }
}

namespace Miner.ClayMore9
{
    using Miner.Mining.Miners;

    /// <summary>Claymore's dual Ethereum miner, for Ethereum (OpenCL/CUDA 6.5 or CUDA 8.0 build) and Expanse.</summary>
    public class ClaymoreMiner : ProcessMiner
    {
        public ClaymoreMiner(MinerType type) : base(type) { }

        protected override int HashrateScale => 2;

        protected override IEnumerable<string> Arguments(bool liteMode, MiningSetting setting, EnabledGpus enabledGpus)
        {
            var s = (EthMiningSetting)setting;
            yield return "-epool " + Quote(s.epool);
            yield return "-ewal " + Quote(s.ewal);
            yield return "-eworker " + Quote(s.worker_id);
            yield return "-epsw x";
            yield return "-mode 1";
            if (Type == MinerType.ExpanseGpu) yield return "-allcoins exp";
            if (Type == MinerType.EthereumGpuCuda80) yield return "-platform 2";
            var gpus = Gpus(enabledGpus, "");
            if (gpus != null) yield return "-di " + gpus;
            if (liteMode) yield return "-li 10";
        }

        protected override string OtherArgs(MiningSetting setting) => ((EthMiningSetting)setting).other_args;
    }
}
