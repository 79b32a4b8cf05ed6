/*
 * Holds application-wide settings as mutable public static fields: window title, UI language,
 * service endpoints, the folder names used on removable drives and in local storage, debug and
 * search switches, and the initial window state.
 */
using System.Windows.Forms;

namespace MiraTec {
    public class Config {
        public static string Title = "Biblio Manuels";
        public static string Language = "fr-FR";
        public static string ReaderKey = "YOUR_READER_KEY";
        public static string PubDistribURL = "https://backoffice.example";
        public static string UpdateURL = "http://player-updates.example/offline/player/update.json";
        public static string USBFolder = "BiblioManuels";
        public static string LocalStorageFolder = "BiblioManuels";
        public static bool Debug = false;
        public static bool SearchEnabled = true;
        public static FormWindowState AppWindowsState = FormWindowState.Maximized;
    }
}
