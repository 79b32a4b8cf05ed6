using System.Security.Cryptography;
using System.Windows.Forms;

using Newtonsoft.Json;

using MiraTec.Locale;

namespace MiraTec.Update
{
    /// <summary>
    /// Parameterless callback, so no outcome is passed through it.
    /// </summary>
    public delegate void ApplicationUpdateCheckDelegate();
}
