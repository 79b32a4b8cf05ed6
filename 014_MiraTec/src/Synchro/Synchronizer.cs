using System;


using MiraTec.Model.Dao;
using MiraTec.Locale;

namespace MiraTec.Synchro
{
    // Delegate pour BackgroundWorker
    public delegate void SynchronizerDelegate(bool error);
}
