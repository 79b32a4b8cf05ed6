using MiraTec.Locale;
using MiraTec.Model.VO;
using System.Windows.Forms;

namespace MiraTec.Synchro
{
    /// <summary>
    /// Values start at 1, so a default value of 0 matches no member.
    /// </summary>
    public enum TransferDirection { LocalToDistant = 1, DistantToLocal = 2 };
    public enum TransferState { New = 1, Update = 2, Delete = 3 };
}
