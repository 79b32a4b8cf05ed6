using System.Windows.Forms;

using MiraTec.Model.VO;

namespace MiraTec.Synchro
{
}
