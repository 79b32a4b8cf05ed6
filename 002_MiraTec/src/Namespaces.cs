// Namespaces the files import (using) but that hold no type the build uses.
namespace MiraTec.Pairing { class NamespacePlaceholder { } }
namespace MiraTec.PubDistrib.QRT { class NamespacePlaceholder { } }
namespace MiraTec.Utilities { class NamespacePlaceholder { } }
namespace MiraTec.Utils { class NamespacePlaceholder { } }
namespace MiraTec.MusicApp { class NamespacePlaceholder { } }
namespace MiraTec.Model.Dao { class NamespacePlaceholder { } }
