using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace weldaTix
{
    /// <summary>
    /// Imports the bookmarks of another browser's profile (Chrome/Chromium "Bookmarks" JSON file,
    /// Firefox "places.sqlite") into the [Bookmarks] section (title = url).
    /// </summary>
    public class Importer : Form
    {
        private ListBox lstProfiles;
        private Label lblInfo;
        private Button btnImport;
        private Button btnBrowse;
        private Button btnClose;

        public Importer()
        {
            InitializeComponent();
            foreach (string file in FindProfiles()) lstProfiles.Items.Add(file);
            if (lstProfiles.Items.Count > 0) lstProfiles.SelectedIndex = 0;
            else lblInfo.Text = "No Chrome or Firefox profile found. Browse for a Bookmarks or places.sqlite file.";
        }

        /// <summary>Bookmark files of the Chrome, Chromium and Firefox profiles of this user.</summary>
        internal static List<string> FindProfiles()
        {
            string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string roaming = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            List<string> files = new List<string>();
            foreach (string root in new[] { Path.Combine(local, "Google", "Chrome", "User Data"), Path.Combine(local, "Chromium", "User Data"), Path.Combine(roaming, "google-chrome"), Path.Combine(roaming, "chromium") })
                files.AddRange(ProfileFiles(root, "Bookmarks"));
            foreach (string root in new[] { Path.Combine(roaming, "Mozilla", "Firefox", "Profiles"), Path.Combine(home, ".mozilla", "firefox") })
                files.AddRange(ProfileFiles(root, "places.sqlite"));
            return files;
        }

        private static IEnumerable<string> ProfileFiles(string root, string name)
        {
            List<string> files = new List<string>();
            try
            {
                foreach (string dir in Directory.GetDirectories(root))
                    if (File.Exists(Path.Combine(dir, name))) files.Add(Path.Combine(dir, name));
            }
            catch { }
            return files;
        }

        /// <summary>Reads (title, url) pairs from a Chrome Bookmarks file or a Firefox places.sqlite.</summary>
        internal static List<KeyValuePair<string, string>> ReadBookmarks(string file)
        {
            List<KeyValuePair<string, string>> marks = new List<KeyValuePair<string, string>>();
            if (Path.GetFileName(file).Equals("places.sqlite", StringComparison.OrdinalIgnoreCase))
            {
                // Firefox keeps the database locked while it runs: read a copy.
                string copy = Path.GetTempFileName();
                File.Copy(file, copy, true);
                try
                {
                    using (SQLiteConnection db = new SQLiteConnection("Data Source=" + copy + ";Read Only=True"))
                    {
                        db.Open();
                        using (SQLiteCommand cmd = new SQLiteCommand("SELECT b.title, p.url FROM moz_bookmarks b JOIN moz_places p ON p.id = b.fk WHERE b.type = 1 AND p.url LIKE 'http%'", db))
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                            while (reader.Read())
                                marks.Add(new KeyValuePair<string, string>(reader.IsDBNull(0) ? reader.GetString(1) : reader.GetString(0), reader.GetString(1)));
                    }
                }
                finally { SafeIO.DeleteFileSafely(copy); }
            }
            else
            {
                foreach (JToken node in JObject.Parse(File.ReadAllText(file)).SelectTokens("$..children[?(@.type == 'url')]"))
                    marks.Add(new KeyValuePair<string, string>((string)node["name"], (string)node["url"]));
            }
            return marks;
        }

        /// <summary>Writes the bookmarks of file to the store; returns how many.</summary>
        internal static int Import(string file)
        {
            List<KeyValuePair<string, string>> marks = ReadBookmarks(file);
            foreach (KeyValuePair<string, string> mark in marks)
                Settings.WriteValue("Bookmarks", string.IsNullOrWhiteSpace(mark.Key) ? mark.Value : mark.Key.Replace("=", "-").Trim(), mark.Value);
            return marks.Count;
        }

        private void OnImport(object sender, EventArgs e)
        {
            if (lstProfiles.SelectedItem == null) return;
            try { lblInfo.Text = Import(lstProfiles.SelectedItem.ToString()) + " bookmarks imported."; }
            catch (Exception ex) { lblInfo.Text = "Import failed: " + ex.Message; }
        }

        private void OnBrowse(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog { Filter = "Bookmark files (Bookmarks;places.sqlite)|Bookmarks;places.sqlite|All files (*.*)|*.*" })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                lstProfiles.SelectedIndex = lstProfiles.Items.Add(dlg.FileName);
            }
        }

        private void InitializeComponent()
        {
            lstProfiles = new ListBox { Location = new Point(12, 12), Size = new Size(460, 108), HorizontalScrollbar = true, Name = "lstProfiles" };
            lblInfo = new Label { Location = new Point(12, 126), Size = new Size(460, 30), Text = "Choose the profile to import bookmarks from.", Name = "lblInfo" };
            btnBrowse = new Button { Location = new Point(12, 162), Size = new Size(90, 23), Text = "Browse...", Name = "btnBrowse" };
            btnImport = new Button { Location = new Point(301, 162), Size = new Size(90, 23), Text = "Import", Name = "btnImport" };
            btnClose = new Button { Location = new Point(397, 162), Size = new Size(75, 23), Text = "Close", DialogResult = DialogResult.Cancel, Name = "btnClose" };
            btnBrowse.Click += OnBrowse;
            btnImport.Click += OnImport;
            CancelButton = btnClose;
            ClientSize = new Size(484, 197);
            Controls.AddRange(new Control[] { lstProfiles, lblInfo, btnBrowse, btnImport, btnClose });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "Importer";
            Text = "Import Bookmarks";
        }
    }
}
