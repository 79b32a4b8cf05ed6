using System;
using System.Windows.Forms;

using MiraTec.Model.VO;
using MiraTec.USB;
using MiraTec.Locale;

namespace MiraTec.Synchro
{
    // Delegate pour BackgroundWorker
    public delegate void SynchroCheckerDelegate(bool needToSynchronize, bool error);

}
