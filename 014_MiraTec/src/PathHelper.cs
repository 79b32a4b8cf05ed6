/*
 * Works out where books and users' data live for the three run modes chosen in settings: USB,
 * standalone, or a local folder by default. Each path is computed on first request and cached in a
 * static field, so later setting changes have no effect. The one exception is
 * UpdateStandaloneEpubRootFolder, which clears the epub folder. GetStandaloneFolder and the
 * standalone epub lookup depend on GetUsersDataRootFolder.
 */
using System;
using System.Reflection;
using System.Management;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using Newtonsoft.Json;
using MiraTec.Model.VO;
using System.Linq;
using MiraTec.USB;
using Microsoft.VisualBasic.ApplicationServices;
using Chromium;
using Chromium.Remote;
using Chromium.WebBrowser;
using Chromium.WebBrowser.Event;
using Chromium.Event;

using MiraTec.Locale;

namespace MiraTec
{
	public class PathHelper
	{
		public const string WIN_APP_FOLDER = ".app";

		public const string USB_DATA_FOLDER = ".data";
		public const string STANDALONE_FOLDER = ".standalone";
		public const string STANDALONE_READ_ONLY_PART_NAME = ".readOnlyPart";
		public const string USB_VERSION_FILE = "jdpversion";
		public const string USERS_DATA_FOLDER = "usersdata";

		public const string LIBRARY_PATH_FILENAME = "librarypath.txt";

		static string epubsRootFoler = null;
		static string usersDataRootFolder = null;
		static string standaloneFolder = null;
		static string localStoragePath = null;

		/// <summary>
		/// Defaults to LocalStorageFolder under roaming AppData. If librarypath.txt sits beside the
		/// executable, its first line replaces that path and the directory is created. An empty
		/// file or any error keeps the default, since it was assigned first.
		/// </summary>
		static string GetLocalStoragePath ()
		{
			if (localStoragePath == null) {
				localStoragePath = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData), Config.LocalStorageFolder);
				try {
					string libraryFilePath = Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString(), LIBRARY_PATH_FILENAME);
					if (File.Exists (libraryFilePath)) {
						string[] lines = File.ReadAllLines (libraryFilePath);
						UInt64 lineCt = (UInt64)lines.Length;

						if (lineCt > 0)
						{
							Directory.CreateDirectory(lines[0]);
							localStoragePath = lines[0];
						}
					}
				} catch (Exception e) {
					Trace.WriteLine ("Error retrieving libraypath : " + e.Message);
				}
			}
			return localStoragePath;
		}

		public static string GetEpubsRootFolder ()
		{
			if (epubsRootFoler == null) {
				if (Properties.Settings.Default.ModeUSB) {
					// Two parent steps from the executable: with the exe at E:\x\app.exe this
					// gives E:\.data.
					epubsRootFoler = Path.Combine (Directory.GetParent(Directory.GetParent (Assembly.GetExecutingAssembly ().Location).ToString()).ToString (), USB_DATA_FOLDER);
				} else if (Properties.Settings.Default.ModeStandalone) {
					// Sets the field to the users data root itself when that root holds an epubs
					// folder, otherwise to null.
					UpdateStandaloneEpubRootFolder ();

					// found alternative epub path in users data folder
					if (epubsRootFoler != null)
					{
						return epubsRootFoler;
					}

					// custom storage managment
					var drivesList = DriveInfo.GetDrives ();
					var bookshelfDrive = Path.GetPathRoot (Assembly.GetExecutingAssembly ().Location);

					bool folderExisting = false;

					foreach (DriveInfo d in drivesList) {
						if (d.IsReady == true && d.DriveType == DriveType.Removable) {
							// Reassigned for every ready removable drive; the loop stops at the
							// first drive whose label equals the Storage setting and whose root is
							// the executable's drive.
							folderExisting = d.VolumeLabel == Properties.Settings.Default.Storage && d.Name == bookshelfDrive;
							if(folderExisting) break;
						}
					}

					// Use shared partition if exist
					if (folderExisting) {
						string standaloneReadOnlyPartRelativePath = Path.Combine (GetStandaloneFolder (), STANDALONE_READ_ONLY_PART_NAME);
						// The whole file text, including any trailing newline, is compared with
						// the volume labels below.
						string readOnlyPartName = File.ReadAllText (standaloneReadOnlyPartRelativePath);

						foreach (DriveInfo d in drivesList) {
							if (d.IsReady == true && d.VolumeLabel == readOnlyPartName) {
								epubsRootFoler = Path.Combine (d.Name, USB_DATA_FOLDER);
								break;
							}
						}
						// When no drive carries that label the field stays null, so null is
						// returned and the next call searches again.
						if(epubsRootFoler == null) {
							Trace.WriteLine ("Path Helper : unable to find readonly part : " + readOnlyPartName);
						}
					} else {
						epubsRootFoler = Path.Combine (Directory.GetParent (Assembly.GetExecutingAssembly ().Location).Parent.FullName, USB_DATA_FOLDER);
					}
				} else {
					epubsRootFoler = GetLocalStoragePath ();
				}
			}
			return epubsRootFoler;
		}

		public static void UpdateStandaloneEpubRootFolder ()
		{
			epubsRootFoler = null;
			
			//Check for remote epubs folder
			string remotePath = Path.Combine(GetUsersDataRootFolder(), "epubs");
			if (Directory.Exists (remotePath)) {
				epubsRootFoler = GetUsersDataRootFolder ();
			} 
		}

		public static string GetUsersDataRootFolder ()
		{
			if (usersDataRootFolder == null) {
				if (Properties.Settings.Default.ModeUSB) {
					usersDataRootFolder = Path.Combine (Directory.GetParent(Directory.GetParent (Assembly.GetExecutingAssembly ().Location).ToString()).ToString (), USB_DATA_FOLDER);
				} else if (Properties.Settings.Default.ModeStandalone) {
					if (Properties.Settings.Default.Storage != "Default") {
						var drivesList = DriveInfo.GetDrives ();

						foreach (DriveInfo d in drivesList) {
							// The loop does not break, so if several removable drives carry the
							// label, the last one wins.
							if (d.IsReady == true && d.DriveType == DriveType.Removable && d.VolumeLabel == Properties.Settings.Default.Storage) {
								// For drive F:\ this gives F:\ followed by USBFolder and
								// /.standalone; the folder is created and hidden, and .data is
								// then appended below it.
								usersDataRootFolder = Path.Combine (d.Name, Config.USBFolder + "/" + STANDALONE_FOLDER);
								// if drive not accessible in read/write mode, curent stand alone will not be able to launch
								// interface will show volume is not found (no process exit), user will have to start
								// app from this volume and then switch back to default
								try
								{
									var dirInfo = Directory.CreateDirectory (usersDataRootFolder);
									dirInfo.Attributes |= FileAttributes.Hidden;
								}
								catch (Exception e)
								{
									Trace.WriteLine ("Error creating usb standalone folder : " + e.Message);
								}	
								// The .data path is used even if creating or hiding its parent
								// failed.
								usersDataRootFolder = Path.Combine (usersDataRootFolder, USB_DATA_FOLDER);
							}
						}
						if(usersDataRootFolder == null) {
							MessageBox.Show(string.Format(Resource.standalone_partition_not_found, new string[]{Properties.Settings.Default.Storage}), Resource.warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
					if (usersDataRootFolder == null) {
						// Per-instance folder keyed by StandaloneId under AppData.
						usersDataRootFolder = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData), Config.LocalStorageFolder + "/" + STANDALONE_FOLDER + "/" + Properties.Settings.Default.StandaloneId);
					}

				} else {
					usersDataRootFolder = GetLocalStoragePath ();
				}
				// Created here for every mode, so callers can rely on the folder existing.
				Directory.CreateDirectory (usersDataRootFolder);
			}

			return usersDataRootFolder;
		}

		public static string GetUsersDataFolder (string usersDataRoot)
		{
			string usersDataFolder = Path.Combine (usersDataRoot, USERS_DATA_FOLDER);
			Directory.CreateDirectory (usersDataFolder);
			return usersDataFolder;
		}

		public static string GetStandaloneFolder ()
		{
			// always return parent of users data root folder
			if (standaloneFolder == null) {
				// In both standalone layouts this is the .standalone folder, which is where
				// .readOnlyPart is read from.
				standaloneFolder = Directory.GetParent (GetUsersDataRootFolder ()).ToString ();

			}
			return standaloneFolder;
		}

		public static bool IsStandaloneRunningOnReadOnlyPart ()
		{
			// Both are case-sensitive substring tests on the executable's full path.
			return Properties.Settings.Default.ModeStandalone 
				&& !Assembly.GetExecutingAssembly ().Location.Contains (Properties.Settings.Default.Storage)
				&& !Assembly.GetExecutingAssembly ().Location.Contains (STANDALONE_FOLDER);
		}

		public static string GetUniqueTempFilePath (string extension)
		{
			// GetTempFileName creates an empty file with a unique name, which is deleted before
			// the extension is appended; for extension epub, tmp1A2B.tmp becomes tmp1A2B.tmp.epub.
			string tempFile = Path.GetTempFileName ();
			File.Delete (tempFile);
			string path = tempFile + "." + extension;
			// Retries until no file exists at the extended path; the returned path itself is never
			// created.
			while (File.Exists(path)) {
				tempFile = Path.GetTempFileName ();
				File.Delete (tempFile);
				path = tempFile + "." + extension;
			}
			return path;
		}
	}
}
