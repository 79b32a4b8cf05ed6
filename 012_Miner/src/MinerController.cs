/*
 * Keeps one engine per miner type and is the single place that starts and stops them. The
 * constructor builds the engines once through the miner factory. It forwards every engine event
 * outward, swapping the sender for that engine's MinerType. StartMiners always stops whatever is
 * running first, then tries each requested type in turn. It collects failures instead of stopping
 * at the first one and raises them together at the end. Win32 launch errors are turned into
 * file-not-found exceptions so callers can tell a missing or blocked executable from other
 * failures.
 */
using Miner.Mining.Miners.Controller;
using Miner.Utils;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using Miner.Mining.Miners;

namespace Miner
{
    using static Miner.Mining.Miners.MinersFailedToStart;

    public class MinerController : IMinerController
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private static string BASE_PATH =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName);
        /// <summary>
        /// Win32Exception reports this HRESULT as its ErrorCode for native failures, so the native
        /// error code is what tells the cases apart.
        /// </summary>
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int ERROR_FILE_NOT_FOUND = 0x2;
        private const int ERROR_SXS_CANT_GEN_ACTCTX = 14001;
        private const int ERROR_VIRUS_INFECTED = 0xE1;
        private const int ERROR_VIRUS_DELETED = 0xE2;
        private const int ERROR_ACCESS_DENIED = 0x5;

        public event EventHandler Started;
        public event EventHandler Stopped;
        public event EventHandler<string> LogLine;
        public event EventHandler<object> Hashrate;
        public event EventHandler<MinerAliveReason> Alive;
        public event EventHandler<MinerFailReason> Failed;
        public event EventHandler<object> Info;
        private readonly IMiningSettingFactory miningSettingFactory;
        private readonly IMinerFactory minerFactory;

        /// <summary>
        /// Filled once in the constructor with every type from Miners.All. StartMiners indexes it
        /// directly, so a type outside that set throws KeyNotFoundException before the per-miner
        /// try block and is not collected as a failed start.
        /// </summary>
        private readonly Dictionary<MinerType, IMiner> miners;

        public MinerController(IMiningSettingFactory miningSettingFactory, IMinerFactory minerFactory)
        {
            this.miningSettingFactory = miningSettingFactory;
            this.minerFactory = minerFactory;

            this.miners = new Dictionary<MinerType, IMiner>();
            foreach (var type in Miners.All)
            {
                var miner = minerFactory.GetMiner(type);
                this.miners[type] = miner;
                // Forwarded events carry the boxed MinerType as sender instead of the engine
                // object, so subscribers must cast the sender to MinerType.
                Func<object, MinerType> asMinerType = o => this.minerFactory.GetMinerType((IMiner)o);
                miner.Started += new EventHandler((s, e) => { this.Started?.Invoke(asMinerType(s), e); });
                miner.Stopped += (s, e) => { this.Stopped?.Invoke(asMinerType(s), e); };
                miner.LogLine += (s, e) => { this.LogLine?.Invoke(asMinerType(s), e); };
                miner.Hashrate += (s, e) => { this.Hashrate?.Invoke(asMinerType(s), e); };
                miner.Alive += (s, e) => { this.Alive?.Invoke(asMinerType(s), e); };
                miner.Failed += (s, e) => { this.Failed?.Invoke(asMinerType(s), e); };
                miner.Info += (s, e) => { this.Info?.Invoke(asMinerType(s), e); };
            }
        }

        public async Task StartMiners(bool liteMode, EnabledGpus enabledGpus, params MinerType[] minerTypesToStart)
        {
            // Stop all miners.
            await StopMiners();

            // Set before any engine starts, so the CPU engine can see at its own start whether a
            // GPU engine is part of the same batch. An empty request sets it to false and throws
            // nothing.
            MoneroCpuNewMiner.StartedAlongWithAGpuMiner = minerTypesToStart.Any(x => x.IsGpuMiner());

            var failedMiners = new List<FailedStartInfo>();

            foreach (var minerTypeToStart in minerTypesToStart)
            {
                // The settings lookup sits outside the try, so a failure here ends the whole call
                // and no failed-start list is built.
                var miningSetting = miningSettingFactory.GetMiningSetting(minerTypeToStart);
                var minerToStart = miners[minerTypeToStart];
                try
                {
                    // The inner catch only rewrites Win32 errors. The outer catch records any
                    // failure, rewritten or not, and the loop goes on to the next type.
                    try
                    {
                        await minerToStart.Start(liteMode, miningSetting, enabledGpus, 0);
                    }
                    catch (Win32Exception e)
                    {
                        throw EnhanceWin32Exception(e, minerToStart.FileName);
                    }
                }
                catch (Exception e)
                {
                    failedMiners.Add(new FailedStartInfo(minerTypeToStart, minerToStart.FileName, e));
                    logger.Debug(e);
                }
            }
            // Example: starting three types where two fail throws one MinersFailedToStart carrying
            // both, and the third stays running.
            if (failedMiners.Count != 0)
                throw new MinersFailedToStart(failedMiners);
        }

        /// <summary>
        /// Engines are stopped one after another. With force, Stop is also called on engines not
        /// marked Running. An exception from one Stop ends the loop and leaves the later engines
        /// untouched.
        /// </summary>
        public async Task StopMiners(bool force = false)
        {
            foreach (var minerToStop in miners.Values)
                if (minerToStop.Running || force)
                    await minerToStop.Stop();
        }

        /// <summary>
        /// Virus-infected, virus-deleted and access-denied codes map to the same
        /// FileNotFoundException type as a missing file and differ only in message. Any other error
        /// is returned unchanged, so the original Win32Exception is rethrown.
        /// </summary>
        private Exception EnhanceWin32Exception(Win32Exception e, string exeName)
        {
            if (e.ErrorCode == E_FAIL && e.NativeErrorCode == ERROR_FILE_NOT_FOUND)
                return new FileNotFoundException($"File {exeName} not found.", e);
            else if (e.ErrorCode == E_FAIL &&
                (e.NativeErrorCode == ERROR_VIRUS_INFECTED ||
                 e.NativeErrorCode == ERROR_VIRUS_DELETED ||
                 e.NativeErrorCode == ERROR_ACCESS_DENIED))
                return new FileNotFoundException($"File {exeName} blocked by antivirus.", e);
            else
                return e;
        }
    }
}
