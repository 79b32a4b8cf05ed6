/*
 * Sends every call the app makes to the REST service through one shared RestSharp client and one
 * static auth token. GetAuthToken logs in and stores the token, or SetAuthToken installs one.
 * Every other call except LastVersion needs the token and fails before sending when it is absent.
 * All requests pass through PerformWrappedRequest, which adds version, token and language headers.
 * It turns transport failures and bad status codes into the ApiException family defined below. The
 * endpoint methods only build the request, send it and return the deserialized payload or one
 * field of it.
 */
using Newtonsoft.Json.Linq;
using NLog;
using RestSharp;
using System;
using System.Globalization;
using System.Management;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Net;
using Miner.Mining.Miners;
using Miner.Utils;

namespace Miner
{
    public static class Api
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private const string BaseUrl = "https://www.service.example/api/";

        /// <summary>
        /// Runs once before the class is first used, so the client and user agent exist before any
        /// request. The token starts unset, so only login and the version check work until a token
        /// is supplied.
        /// </summary>
        static Api()
        {
            client = new RestClient(BaseUrl);
            client.UserAgent = $"SelberaApp/{Program.ShortVersion(Application.ProductVersion)}";
            token = null;
        }

        private static string token;

        private static RestClient client;

        /// <summary>
        /// Replaces the token for all later requests without checking it. Passing null makes every
        /// token-requiring call throw InvalidOperationException.
        /// </summary>
        public static void SetAuthToken(string token)
        {
            Api.token = token;
        }

        public static async Task<string> GetAuthToken(string email, string password, string secret = null)
        {
            var request = new RestRequest("v1/auth-token", Method.POST);
            request.AddParameter("username", email);
            request.AddParameter("password", password);
            if (secret != null)
                request.AddParameter("secret", secret);
            // Sent without a token and with bad-status throwing turned off, so a 400 reply can be
            // inspected here. A 401 still throws ApiAuthException from the wrapper.
            var response = await PerformWrappedRequest<TokenResponse>(request, withToken: false, dontThrowOnBadStatus: true);
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                // Example: a 400 body with secret_required true and no secret given throws
                // ApiAuthSecretRequiredException, so the code can be asked for. The same body when
                // a secret was sent, or any 400 without that flag, throws
                // ApiAuthInvalidCredentialsException.
                var data = JObject.Parse(response.Content);
                var secretRequired = data.Value<bool?>("secret_required") ?? false;
                if (secretRequired && secret == null)
                    throw new ApiAuthSecretRequiredException("Secret required.");
                else
                    throw new ApiAuthInvalidCredentialsException("Unable to log in with provided credentials");
            }
            if ((int)response.StatusCode >= 400)
                throw new ApiException($"Status code: [{response.StatusCode}], Error Message: [{response.ErrorMessage}], Response.Content: [{response.Content}]");
            // On success the token is stored as well as returned, so later calls are authenticated
            // without calling SetAuthToken.
            token = response.Data.token;
            return token;
        }

        public static async Task<ProfileResponse> GetUser()
        {
            var request = new RestRequest("v1/profile", Method.GET);
            var response = await PerformWrappedRequest<ProfileResponse>(request);
            return response.Data;
        }

        public static async Task<MiningSettingsResponse> MiningSettings(string computerId)
        {
            var request = new RestRequest("v1/mining-settings", Method.GET);
            // The computer id header is added only when an id is given, so this call also works
            // without one.
            if (computerId != null)
                request.AddHeader("X-App-Computer-Id", computerId);
            // Unlike the other endpoints, this awaits without returning to the captured context,
            // so the rest of the method may run on a pool thread.
            var response = await PerformWrappedRequest<MiningSettingsResponse>(request).ConfigureAwait(false);
            return response.Data;
        }

        public static async Task<BalanceResponse> Balance()
        {
            var request = new RestRequest("v1/balance", Method.GET);
            var response = await PerformWrappedRequest<BalanceResponse>(request);
            return response.Data;
        }

        public static async Task Heartbeat(float hashrateEthGpu, float hashrateExpGpu, float hashrateXmrCpu, float hashrateXmrGpu, float hashrateZecGpu, float hashrateGrinGpu, float hashrateRvnGpu, string computerId, bool lightMode)
        {
            var request = new RestRequest("v1/stats/heartbeat", Method.POST);
            request.AddHeader("X-App-Computer-Id", computerId);
            // Rates are written with the invariant culture so the server always gets a dot as
            // decimal separator. For example, 12.5 becomes "12.5", not the "12,5" a comma-decimal
            // culture would produce.
            request.AddParameter("hashrate_eth_gpu", hashrateEthGpu.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("hashrate_exp_gpu", hashrateExpGpu.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("hashrate_xmr_cpu", hashrateXmrCpu.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("hashrate_xmr_gpu", hashrateXmrGpu.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("hashrate_zec_gpu", hashrateZecGpu.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("hashrate_grin_gpu", hashrateGrinGpu.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("hashrate_rvn_gpu", hashrateRvnGpu.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("mode", lightMode ? 0 : 100);
            await PerformWrappedRequest<object>(request);
        }

        public static async Task<VersionResponse> LastVersion()
        {
            var request = new RestRequest("v2/last_version", Method.GET);
            // The token is attached only when one is set, so the version check can run before
            // login.
            var response = await PerformWrappedRequest<VersionResponse>(request, token != null);
            return response.Data;
        }

        public static async Task CrashForNLog(CrashLevel level, Exception exception, string nlogMessage)
        {
            var request = new RestRequest("v1/stats/crash", Method.POST);
            // The level is sent as the enum name in lower case and the exception as its full type
            // name. A missing stack trace is replaced with fixed text instead of being sent empty.
            // Like the other calls this needs a token, so reports made before login throw
            // InvalidOperationException.
            request.AddParameter("level", level.ToString().ToLower());
            request.AddParameter("exception", exception.GetType().ToString());
            request.AddParameter("text", nlogMessage);
            request.AddParameter("stack_trace", exception.StackTrace ?? "No stack trace");
            request.AddParameter("client_version", Application.ProductVersion);
            await PerformWrappedRequest<object>(request);
        }

        public static async Task Logs(MinerType? miner, LogReason reason, string log, string computerId)
        {
            var request = new RestRequest("v2/logs", Method.POST);
            request.AddHeader("X-App-Computer-Id", computerId);
            request.RequestFormat = DataFormat.Json;
            // A null miner is encoded as -1, otherwise as the enum's integer value. The reason is
            // likewise sent as its integer.
            request.AddBody(new { miner = miner == null ? -1 : (int)miner, reason = (int)reason, text = log });
            await PerformWrappedRequest<object>(request);
        }
        public static async Task<string> Hardware(string installationUid, BenchmarkResult benchmakrResult)
        {
            var request = new RestRequest("v1/stats/hardware", Method.POST);
            request.RequestFormat = DataFormat.Json;
            var hardwareInfo = benchmakrResult.HardwareInfo;
            // A missing CPU or GPU description is sent as empty strings and zeros rather than left
            // out, so the body always has the same fields. Each miner flag and hashrate is looked
            // up per MinerType in the benchmark result. Hashrates are formatted in the invariant
            // culture like the heartbeat values.
            request.AddBody(new
            {
                hardware_uid = hardwareInfo.HardwareId,
                os = hardwareInfo.OsVersion,
                mb_serial = hardwareInfo.MotherboardSerial,
                mac_address = "",
                ram = hardwareInfo.RamSize,
                installation_uid = installationUid,

                cpu_name = hardwareInfo.Cpu?.Name ?? "",
                cpu_frequency = hardwareInfo.Cpu?.FrequencyMhz ?? 0,
                cpu_cores_number = hardwareInfo.Cpu?.NumberOfCores ?? 0,
                cpu_l2_cache = hardwareInfo.Cpu?.L2CacheSize ?? 0,
                cpu_l3_cache = hardwareInfo.Cpu?.L3CacheSize ?? 0,
                cpu_number = hardwareInfo.Cpu?.CpuNumber ?? 0,

                gpu_name = hardwareInfo.Gpu?.Name ?? "",
                gpu_memory = hardwareInfo.Gpu?.RamSizeInMegabytes ?? 0,
                gpu_driver = hardwareInfo.Gpu?.DriverVersion ?? "",
                gpu_number = hardwareInfo.Gpu?.GpuNumber ?? 0,

                miner_eth_claymore_cuda80 = benchmakrResult.DoesWork(MinerType.EthereumGpuCuda80),
                miner_eth_claymore_cuda65 = benchmakrResult.DoesWork(MinerType.EthereumGpu),
                miner_exp_claymore = benchmakrResult.DoesWork(MinerType.ExpanseGpu),
                miner_xmr_claymore_gpu = benchmakrResult.DoesWork(MinerType.MoneroGpuAmdStak),
                miner_xmr_claymore_cpu = benchmakrResult.DoesWork(MinerType.MoneroCpuNew),
                miner_xmr_tsiv_gpu = benchmakrResult.DoesWork(MinerType.MoneroGpuNvidia),
                miner_zec_nvidia = benchmakrResult.DoesWork(MinerType.ZcashGpuNvidia),
                miner_zec_amd = benchmakrResult.DoesWork(MinerType.ZcashGpuAmd),
                miner_grin_gpu = benchmakrResult.DoesWork(MinerType.GrinGpuNvidia),
                miner_rvn_gpu = benchmakrResult.DoesWork(MinerType.RvnGpuNvidia),

                hashrate = new
                {
                    eth_cuda80 = benchmakrResult.GetHashrate(MinerType.EthereumGpuCuda80).ToString(CultureInfo.InvariantCulture),
                    eth_cuda65 = benchmakrResult.GetHashrate(MinerType.EthereumGpu).ToString(CultureInfo.InvariantCulture),
                    exp_gpu = benchmakrResult.GetHashrate(MinerType.ExpanseGpu).ToString(CultureInfo.InvariantCulture),
                    xmr_gpu_amd = benchmakrResult.GetHashrate(MinerType.MoneroGpuAmdStak).ToString(CultureInfo.InvariantCulture),
                    xmr_gpu_nvidia = benchmakrResult.GetHashrate(MinerType.MoneroGpuNvidia).ToString(CultureInfo.InvariantCulture),
                    zec_nvidia = benchmakrResult.GetHashrate(MinerType.ZcashGpuNvidia).ToString(CultureInfo.InvariantCulture),
                    zec_amd = benchmakrResult.GetHashrate(MinerType.ZcashGpuAmd).ToString(CultureInfo.InvariantCulture),
                    xmr_cpu = benchmakrResult.GetHashrate(MinerType.MoneroCpuNew).ToString(CultureInfo.InvariantCulture),
                    grin_gpu = benchmakrResult.GetHashrate(MinerType.GrinGpuNvidia).ToString(CultureInfo.InvariantCulture),
                    rvn_gpu = benchmakrResult.GetHashrate(MinerType.RvnGpuNvidia).ToString(CultureInfo.InvariantCulture)
                }
            });
            var response = await PerformWrappedRequest<HardwareResponse>(request);
            // The server's computer id is the result. The heartbeat, log and computer calls take
            // it and send it in the X-App-Computer-Id header.
            return response.Data.computer_id;
        }
        public static async Task Computer(string computerId, string computerName)
        {
            var request = new RestRequest("v2/computer", Method.PUT);
            request.AddHeader("X-App-Computer-Id", computerId);
            request.RequestFormat = DataFormat.Json;
            // The id is sent both in the header and in the JSON body.
            request.AddBody(new
            {
                computer_id = computerId,
                name = computerName
            });
            await PerformWrappedRequest<object>(request);
        }
        /// <summary>
        /// Every endpoint goes through here. The checks run in a fixed order: missing token, then
        /// transport failure, then 401, then any other status of 400 or above. Because 401 is
        /// checked before the dontThrowOnBadStatus flag, it always throws ApiAuthException, even
        /// for the login call.
        /// </summary>
        private static async Task<IRestResponse<T>> PerformWrappedRequest<T>(
            RestRequest request,
            bool withToken = true,
            bool dontThrowOnBadStatus = false)
        {
            logger.Debug("Requesting {0}", request.Resource.ToString());
            if (withToken && token == null)
                throw new InvalidOperationException("Token is not set!");
            request.AddHeader("X-App-Version", Application.ProductVersion);
            if (withToken)
                request.AddHeader("Authorization", "Token " + token);
            request.AddHeader("Accept-Language", LanguageUtil.GetCurrentLanguageCode());
            var response = await client.ExecuteTaskAsync<T>(request).ConfigureAwait(false);
            // A failure with no completed HTTP exchange becomes ApiNetworkException, with
            // RestSharp's exception as the inner one. The inner exception may be null when only
            // the response status is not Completed.
            if (response.ErrorException != null || response.ResponseStatus != ResponseStatus.Completed)
                throw new ApiNetworkException("Error retrieving response. Check inner exception details for more info.", response.ErrorException);
            if (response.StatusCode == HttpStatusCode.Unauthorized)
                throw new ApiAuthException(response.Content);
            // With dontThrowOnBadStatus set, 4xx and 5xx replies other than 401 are returned to
            // the caller to inspect.
            if ((int)response.StatusCode >= 400 && !dontThrowOnBadStatus)
            {
                var message = $"Status code: [{response.StatusCode}], Error Message: [{response.ErrorMessage}], Response.Content: [{response.Content}]";
                throw new ApiException(message);
            }
            return response;
        }
    }
    /// <summary>
    /// Base of every error this wrapper raises, so a single catch of ApiException covers network,
    /// auth and status failures.
    /// </summary>
    public class ApiException : ApplicationException
    {
        public ApiException(string message) : base(message) { }
        public ApiException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Raised for 401 replies, with the response body as message. It is also the base of the two
    /// login failures, so catching it covers both.
    /// </summary>
    public class ApiAuthException : ApiException
    {
        public ApiAuthException(string message) : base(message) { }
        public ApiAuthException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class ApiAuthSecretRequiredException : ApiAuthException
    {
        public ApiAuthSecretRequiredException(string message) : base(message) { }
        public ApiAuthSecretRequiredException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class ApiAuthInvalidCredentialsException : ApiAuthException
    {
        public ApiAuthInvalidCredentialsException(string message) : base(message) { }
        public ApiAuthInvalidCredentialsException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Marks failures where no usable HTTP reply arrived, as opposed to a reply with an error
    /// status.
    /// </summary>
    public class ApiNetworkException : ApiException
    {
        public ApiNetworkException(string message) : base(message) { }
        public ApiNetworkException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class TokenResponse
    {
        /// <summary>
        /// The lower-case name matches the JSON field the login reply is deserialized from.
        /// </summary>
        public string token { get; set; }
    }

}
