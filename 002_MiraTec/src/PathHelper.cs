/*
 * Resolves folder paths from the mode flags in Properties.Settings: USB mode, standalone mode, or
 * plain local storage. Results are cached in static fields on first computation and reused for the
 * life of the process. UpdateStandaloneEpubRootFolder is the only member that clears one of these
 * caches. Most getters create the directories they return as a side effect. Standalone paths
 * depend on drive volume labels and on where the running assembly lives.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;

namespace MiraTec {
    public class PathHelper {

        public const string WIN_APP_FOLDER = ".app";
        public const string USB_DATA_FOLDER = ".data";
        public const string STANDALONE_FOLDER = ".standalone";
        public const string STANDALONE_READ_ONLY_PART_NAME = ".readOnlyPart";
        public const string USB_VERSION_FILE = "jdpversion";
        public const string USERS_DATA_FOLDER = "usersdata";
        public const string LIBRARY_PATH_FILENAME = "librarypath.txt";

        /// <summary>
        /// Each cache is null until first computed. A getter that ends with null computes again on
        /// its next call.
        /// </summary>
        private static string epubsRootFoler;
        private static string usersDataRootFolder;
        private static string standaloneFolder;
        private static string localStoragePath;
        
        /// <summary>
        /// Defaults to the roaming AppData folder plus Config.LocalStorageFolder. If
        /// librarypath.txt next to the assembly has a first line, that directory is created and
        /// used instead. Any exception is traced, and the default is kept because the assignment
        /// comes after CreateDirectory. An empty file leaves the default in place.
        /// </summary>
        private static string GetLocalStoragePath() {
            if (localStoragePath == null) {
                localStoragePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Config.LocalStorageFolder);
                try {
                    string libraryPathPath = Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString(), LIBRARY_PATH_FILENAME);
                    if (File.Exists(libraryPathPath)) {
                        string[] lines = File.ReadAllLines(libraryPathPath);
                        if (lines.Length != 0) {
                            Directory.CreateDirectory(lines[0]);
                            localStoragePath = lines[0];
                        }
                    }
                } catch (Exception ex) {
                    Trace.WriteLine("Error retrieving libraypath : " + ex.Message);
                }
            }
            return localStoragePath;
        }

        /// <summary>
        /// In USB mode the root is the assembly folder's parent plus ".data". For example,
        /// E:\BiblioManuels\.app\player.exe gives E:\BiblioManuels\.data. Outside standalone mode
        /// it is the local storage path.
        /// </summary>
        public static string GetEpubsRootFolder() {
            if (epubsRootFoler == null) {

                if (Properties.Settings.Default.ModeUSB) {
                    epubsRootFoler = Path.Combine(
                        Directory.GetParent(
                            Directory.GetParent(
                                Assembly.GetExecutingAssembly().Location
                            ).ToString()
                        ).ToString(),
                        USB_DATA_FOLDER
                    );
                } else if (Properties.Settings.Default.ModeStandalone) {

                    // A users data root that already contains an "epubs" folder takes priority
                    // over drive detection.
                    UpdateStandaloneEpubRootFolder();
                    if (epubsRootFoler != null) {
                        return epubsRootFoler;
                    }

                    DriveInfo[] allDrives = DriveInfo.GetDrives();
                    string myDriveLetter = Path.GetPathRoot(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    bool runningFromUSB = false;
                    foreach (DriveInfo d in allDrives) {
                        if (d.IsReady == true && d.DriveType == DriveType.Removable) {
                            // runningFromUSB is overwritten for each ready removable drive. The
                            // break means it ends true only when one drive has both the Storage
                            // label and the assembly's drive root.
                            runningFromUSB = d.VolumeLabel == Properties.Settings.Default.Storage && d.Name == myDriveLetter;
                            if (runningFromUSB) {
                                break;
                            }
                        }
                    }

                    if (runningFromUSB) {
                        // The whole text of the .readOnlyPart file is compared with each ready
                        // drive's volume label.
                        string readOnlyPartName = File.ReadAllText(Path.Combine(GetStandaloneFolder(), STANDALONE_READ_ONLY_PART_NAME));
                        foreach (DriveInfo d in allDrives) {
                            if (d.IsReady == true && d.VolumeLabel == readOnlyPartName) {
                                epubsRootFoler = Path.Combine(d.Name, USB_DATA_FOLDER);
                                break;
                            }
                        }
                        // epubsRootFoler stays null and is returned. The next call repeats the
                        // detection.
                        if (epubsRootFoler == null) {
                            Trace.WriteLine("Path Helper : unable to find readonly part : " + readOnlyPartName);
                        }
                    } else {
                        // Directory.GetParent(...).Parent is the same grandparent folder used in
                        // USB mode.
                        epubsRootFoler = Path.Combine(
                            Directory.GetParent(
                                (Assembly.GetExecutingAssembly().Location)
                            ).Parent.FullName,
                            USB_DATA_FOLDER
                        );
                    }

                } else {
                    epubsRootFoler = GetLocalStoragePath();
                }

            }
            return epubsRootFoler;
        }

        /// <summary>
        /// Clears the cached epubs root. It is set again only when the users data root contains
        /// "epubs", otherwise it is left null for GetEpubsRootFolder to resolve.
        /// </summary>
        public static void UpdateStandaloneEpubRootFolder() {
            epubsRootFoler = null;
            if (Directory.Exists(Path.Combine(GetUsersDataRootFolder(), "epubs"))) {
                epubsRootFoler = GetUsersDataRootFolder();
            }
        }

        /// <summary>
        /// In standalone mode with Storage other than "Default", each ready removable drive
        /// labelled Storage gets a hidden &lt;drive&gt;\BiblioManuels/.standalone folder. The loop
        /// has no break, so the last matching drive decides the path. Without a match, a warning is
        /// shown and the path falls back to AppData\BiblioManuels/.standalone/&lt;StandaloneId&gt;.
        /// </summary>
        public static string GetUsersDataRootFolder() {

            if (usersDataRootFolder == null) {
                if (Properties.Settings.Default.ModeUSB) {
                    usersDataRootFolder = Path.Combine(
                        Directory.GetParent(
                            Directory.GetParent(
                                Assembly.GetExecutingAssembly().Location
                            ).ToString()
                        ).ToString(),
                        USB_DATA_FOLDER
                    );
                } else if (Properties.Settings.Default.ModeStandalone) {

                    DriveInfo[] allDrives = DriveInfo.GetDrives();

                    if (Properties.Settings.Default.Storage != "Default") {
                        foreach (DriveInfo d in allDrives) {
                            if (d.IsReady == true && d.DriveType == DriveType.Removable && d.VolumeLabel == Properties.Settings.Default.Storage) {
                                string standaloneFolder = Path.Combine(d.Name, Config.USBFolder + "/" + STANDALONE_FOLDER);
                                try {
                                    // A failure to create or hide the folder is only traced, and
                                    // the .data path beneath it is still used.
                                    Directory.CreateDirectory(standaloneFolder).Attributes |= FileAttributes.Hidden;
                                } catch (Exception ex) {
                                    Trace.WriteLine("Error creating usb standalone folder : " + ex.Message);
                                }
                                usersDataRootFolder = Path.Combine(standaloneFolder, USB_DATA_FOLDER);
                            }
                        }

                        if (usersDataRootFolder == null) {
                            MessageBox.Show(string.Format(Locale.Resource.standalone_partition_not_found, Properties.Settings.Default.Storage), Locale.Resource.warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    } 

                    if (usersDataRootFolder == null) {
                        usersDataRootFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Config.LocalStorageFolder + "/" + STANDALONE_FOLDER + "/" + Properties.Settings.Default.StandaloneId);
                    }
                } else {
                    usersDataRootFolder = GetLocalStoragePath();
                }
                // Runs in every branch, so the returned root always exists once this call
                // succeeds.
                Directory.CreateDirectory(usersDataRootFolder);
            }
            return usersDataRootFolder;
        }

        public static string GetUsersDataFolder(string usersDataRoot) {
            string path = Path.Combine(usersDataRoot, USERS_DATA_FOLDER);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The parent of the users data root, for example &lt;drive&gt;\BiblioManuels\.standalone
        /// for &lt;drive&gt;\BiblioManuels\.standalone\.data.
        /// </summary>
        public static string GetStandaloneFolder() {
            if (standaloneFolder == null) {
                standaloneFolder = Directory.GetParent(GetUsersDataRootFolder()).ToString();
            }
            return standaloneFolder;
        }

        /// <summary>
        /// Uses plain substring tests on the assembly path. It is true in standalone mode when the
        /// path contains neither the Storage text nor ".standalone".
        /// </summary>
        public static bool IsStandaloneRunningOnReadOnlyPart() {
            return Properties.Settings.Default.ModeStandalone &&
                !Assembly.GetExecutingAssembly().Location.Contains(Properties.Settings.Default.Storage) &&
                !Assembly.GetExecutingAssembly().Location.Contains(STANDALONE_FOLDER);
        }

        /// <summary>
        /// GetTempFileName creates an empty file with no extension, which is deleted again; only
        /// the path with the extension appended is returned.
        /// </summary>
        public static string GetUniqueTempFilePath(string extension) {
            // Draws new temp names until the name with the extension appended does not already
            // exist.
            string tempPath = GetTempBasePath() + "." + extension;
            while (File.Exists(tempPath)) {
                tempPath = GetTempBasePath() + "." + extension;
            }
            return tempPath;
        }

        private static string GetTempBasePath() {
            string basePath = Path.GetTempFileName();
            File.Delete(basePath);
            return basePath;
        }

    }
}
