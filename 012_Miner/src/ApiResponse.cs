/*
 * Declares the reply types that the server's JSON or XML is read into through data contracts,
 * keyed by the exact snake_case names of the properties. A mining settings reply holds one
 * optional block per algorithm and device family. Each block type is a MiningSetting and overrides
 * Equals with a field-by-field comparison, and the reply's own Equals chains through all nine
 * blocks. Balance, currency, version and hardware replies are plain property bags.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using Miner.Mining;

namespace Miner
{
    /// <summary>
    /// Account profile reply: the user's id and whether the account is confirmed.
    /// </summary>
    [DataContract]
    public class ProfileResponse
    {
        [DataMember]
        public string user_id { get; set; }

        [DataMember]
        public bool is_confirmed { get; set; }
    }

    /// <summary>
    /// Has one settings block per algorithm and device pair; a block's type fixes which connection
    /// fields it has.
    /// </summary>
    [DataContract]
    public class MiningSettingsResponse
    {
        /// <summary>
        /// Has no DataMember attribute, so it is outside the data contract and is neither read from
        /// nor written to the reply; Equals also ignores it.
        /// </summary>
        public bool ready { get; set; }

        [DataMember]
        public XmrMiningSetting xmr_gpu_amd { get; set; }

        [DataMember]
        public XmrMiningSetting xmr_gpu_nvidia { get; set; }

        [DataMember]
        public XmrMiningSetting xmr_cpu { get; set; }

        [DataMember]
        public EthMiningSetting eth_gpu { get; set; }

        [DataMember]
        public EthMiningSetting exp_gpu { get; set; }

        [DataMember]
        public ZecMiningSetting zec_gpu_nvidia { get; set; }

        [DataMember]
        public ZecMiningSetting zec_gpu_amd { get; set; }

        [DataMember]
        public GrinMiningSetting grin_gpu { get; set; }

        [DataMember]
        public RvnMiningSetting rvn_gpu { get; set; }

        /// <summary>
        /// A null argument or one of another type fails the is check and returns false. Otherwise
        /// the nine blocks are compared in declaration order, each through its own type's Equals,
        /// and the first mismatch returns false. Two replies are equal only when every field of
        /// every block matches.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is MiningSettingsResponse)) { return false; }
            var o = obj as MiningSettingsResponse;
            if (!Equals(xmr_gpu_amd, o.xmr_gpu_amd))
            {
                return false;
            }
            if (!Equals(xmr_gpu_nvidia, o.xmr_gpu_nvidia))
            {
                return false;
            }
            if (!Equals(xmr_cpu, o.xmr_cpu))
            {
                return false;
            }
            if (!Equals(eth_gpu, o.eth_gpu))
            {
                return false;
            }
            if (!Equals(exp_gpu, o.exp_gpu))
            {
                return false;
            }
            if (!Equals(zec_gpu_nvidia, o.zec_gpu_nvidia))
            {
                return false;
            }
            if (!Equals(zec_gpu_amd, o.zec_gpu_amd))
            {
                return false;
            }
            if(!Equals(grin_gpu, o.grin_gpu))
            {
                return false;
            }
            if(!Equals(rvn_gpu, o.rvn_gpu))
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Common base for the per-algorithm blocks; it has no members of its own.
    /// </summary>
    [DataContract]
    public class MiningSetting
    {
    }

    /// <summary>
    /// Connection settings for the xmr CPU and GPU blocks, all strings, including a password and
    /// free-form extra arguments.
    /// </summary>
    [DataContract]
    public class XmrMiningSetting: MiningSetting
    {
        [DataMember]
        public string wallet { get; set; }

        [DataMember]
        public string pass { get; set; }

        [DataMember]
        public string pool { get; set; }

        [DataMember]
        public string other_args{ get; set; }

        [DataMember]
        public string worker_id { get; set; }

        /// <summary>
        /// Compares strings with ==, which is ordinal value equality: two nulls match, and a
        /// difference in case counts as a change. For example, pools "a:1" and "a:2" make the
        /// result false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is XmrMiningSetting)) { return false; }
            var o = obj as XmrMiningSetting;
            if ( wallet != o.wallet ||
                pass != o.pass ||
                pool != o.pool ||
                other_args != o.other_args ||
                worker_id != o.worker_id
            )
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Shape used by both eth_gpu and exp_gpu; the wallet and pool fields are named ewal and epool,
    /// and there is no password field.
    /// </summary>
    [DataContract]
    public class EthMiningSetting: MiningSetting
    {
        [DataMember]
        public string ewal { get; set; }

        [DataMember]
        public string epool { get; set; }

        [DataMember]
        public string other_args { get; set; }

        [DataMember]
        public string worker_id { get; set; }

        /// <summary>
        /// Matches only when all four strings are equal, null counting as equal to null.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is EthMiningSetting)) { return false; }
            var o = obj as EthMiningSetting;
            if (ewal != o.ewal ||
                epool != o.epool ||
                other_args != o.other_args ||
                worker_id != o.worker_id
            )
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Keeps the port as a separate integer next to the pool string, unlike the xmr and eth blocks.
    /// </summary>
    [DataContract]
    public class ZecMiningSetting: MiningSetting
    {
        [DataMember]
        public string wallet { get; set; }

        [DataMember]
        public string pass { get; set; }

        [DataMember]
        public string pool { get; set; }

        [DataMember]
        public int port { get; set; }

        [DataMember]
        public string other_args { get; set; }

        [DataMember]
        public string worker_id { get; set; }

        /// <summary>
        /// The port is compared as an int; a reply that leaves out the port keeps the default 0.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is ZecMiningSetting)) { return false; }
            var o = obj as ZecMiningSetting;
            if (wallet != o.wallet ||
                pass != o.pass ||
                pool != o.pool ||
                port != o.port ||
                other_args != o.other_args ||
                worker_id != o.worker_id
            )
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Same shape as the zec block but without a password.
    /// </summary>
    [DataContract]
    public class GrinMiningSetting: MiningSetting
    {
        [DataMember]
        public string wallet { get; set; }

        [DataMember]
        public string pool { get; set; }

        [DataMember]
        public int port { get; set; }

        [DataMember]
        public string other_args { get; set; }

        [DataMember]
        public string worker_id { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is GrinMiningSetting)) { return false; }
            var o = obj as GrinMiningSetting;
            // The strings are compared ordinally and the port as an integer; any single difference
            // returns false.
            if (wallet != o.wallet ||
                pool != o.pool ||
                port != o.port ||
                other_args != o.other_args ||
                worker_id != o.worker_id
            )
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Same fields and comparison as the grin block.
    /// </summary>
    [DataContract]
    public class RvnMiningSetting : MiningSetting
    {
        [DataMember]
        public string wallet { get; set; }

        [DataMember]
        public string pool { get; set; }

        [DataMember]
        public int port { get; set; }

        [DataMember]
        public string other_args { get; set; }

        [DataMember]
        public string worker_id { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is RvnMiningSetting)) { return false; }
            var o = obj as RvnMiningSetting;
            if (wallet != o.wallet ||
                pool != o.pool ||
                port != o.port ||
                other_args != o.other_args ||
                worker_id != o.worker_id
            )
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Account balance: total credits split into confirmed and unconfirmed as floats, a long date
    /// value, per-currency details and a chosen currency code.
    /// </summary>
    public class BalanceResponse
    {
        public float credits_total { get; set; }
        public float credits_confirmed { get; set; }
        public float credits_unconfirmed { get; set; }
        public long date { get; set; }
        public List<CurrencyInfo> currency_info { get; set; }
        public string chosen_currency { get; set; }
    }

    /// <summary>
    /// Per-currency figures: a balance, a withdrawable amount and one hashing coefficient for each
    /// algorithm key used in MiningSettingsResponse (eth, exp, xmr, zec, grin, rvn).
    /// </summary>
    public class CurrencyInfo
    {
        public string currency { get; set; }
        public float balance { get; set; }
        public float eth_hashing_coeff { get; set; }
        public float exp_hashing_coeff { get; set; }
        public float xmr_hashing_coeff { get; set; }
        public float zec_hashing_coeff { get; set; }
        public float grin_hashing_coeff { get; set; }
        public float rvn_hashing_coeff { get; set; }
        public float withdrawable { get; set; }
    }

    /// <summary>
    /// Release information for a stable and a beta channel, plus an integer version for the miner
    /// pack.
    /// </summary>
    [DataContract]
    public class VersionResponse
    {
        [DataMember]
        public VersionRecord stable { get; set; }

        [DataMember]
        public VersionRecord beta { get; set; }

        [DataMember]
        public int miner_pack_version { get; set; }
    }

    /// <summary>
    /// One release: its download url, its version string and its changelog text.
    /// </summary>
    [DataContract]
    public class VersionRecord
    {
        [DataMember]
        public string url { get; set; }

        [DataMember]
        public string version { get; set; }

        [DataMember]
        public string changelog { get; set; }
    }

    /// <summary>
    /// Reply that carries the id the server assigns to this computer.
    /// </summary>
    public class HardwareResponse
    {
        public string computer_id { get; set; }
    }
}
