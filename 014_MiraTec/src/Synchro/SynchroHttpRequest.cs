using System.Windows.Forms;
using System.Security.Cryptography;

using Newtonsoft.Json;

using MiraTec.Locale;

namespace MiraTec.Synchro
{
    /// <summary>
    /// Callback for an HTTP request that reports only success or failure.
    /// </summary>
    public delegate void HttpRequestDelegate(bool success);
}
