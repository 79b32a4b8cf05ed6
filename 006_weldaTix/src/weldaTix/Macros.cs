namespace weldaTix
{
    #region Using

    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Windows.Forms;

    #endregion

    /// <summary>
    /// Holds the home page, the built-in HTML pages, the install paths and the image recolouring
    /// used by the interface.
    /// </summary>
    class Macros
    {
        internal static readonly string HomePage = "https://www.welvinor.com";
        internal static readonly string HtmlDummyFrame = "<html><head></head><body></body></html>";
        /// <summary>
        /// $url, $code and $msg are literal text in the template and appear as-is unless the caller
        /// replaces them before loading. The 26,26,26 background is the same grey that
        /// ImageTransform remaps as the back colour.
        /// </summary>
        internal static readonly string HtmlError = "<html><head></head><body bgcolor=\"26,26,26\"><pre>\r\n<font color=\"red\" size=\"12\">Error Loading Page</font>\r\n\r\n<font color=\"white\">Unable to load Url at <font color=\"red\">$url</font>\r\nError Code: $code\r\nError Message: $msg</font></pre></body></html>";
        /// <summary>
        /// $cfx and $cef are placeholders in the same way, for the ChromiumFX and CEF versions.
        /// </summary>
        internal static readonly string HtmlFaq = "<html><head></head><body bgcolor=\"26,26,26\"><pre>\r\n<font color=\"lime\">Q: What is this?</font> \r\n<font color=\"white\">A: It's a browser based on the Chromium Embedded Framework (CEF), this is the same as what you would find in Chrome Browser. \r\nThis also has over 200 VPN (Proxy) servers built in. Think of this as a lighweight Chrome with built-in VPN.</font>\r\n\r\n<font color=\"lime\">Q: Can anyone at welviNor see what I'm browsing or any other info?</font>\r\n<font color=\"white\">A: No, Nobody outside the VPN provider has access to any logs, No statistical or other data is sent back or used.</font>\r\n\r\n<font color=\"lime\">Q: Can my internet provider (ISP) see what I'm doing?</font>\r\n<font color=\"white\">A: No, all connections are made via a SSL VPN.</font>\r\n\r\n<font color=\"lime\">Q: Is it safe to use outside of welviNor?</font>\r\n<font color=\"white\">A: Yes and No, Helpfull right? It is as safe as a standard browser, eg: Firefox/Chrome/Edge without any addons. \r\nOur advice is dont use this for any site with sensitive information, eg: Bank, Online Store, payment systems ect \r\nor any dodgy sites where theres a chance of malware, eg: cracks, streaming, porn ect.</font>\r\n\r\n<font color=\"lime\">Q: Why isn't it open source?</font>\r\n<font color=\"white\">A: Simply put, it has all our VPN information in.\r\nAbit of help is never a bad thing, but we just can't let this info out.\r\nThe only option would to remove the vpn classes/refrences before releasing the source, this may be a option at some point.</font>\r\n\r\n<font color=\"lime\">Q: Why isn't Flash player working!</font>\r\n<font color=\"white\">A: Goto <a href=\"http://get.adobe.com/flashplayer/otherversions/\" target=\"_blank\">Adobe Downloads</a> and select 'Windows [your windows version]' and FP 23 For Firefox - NPAPI\r\nNote: the FP number of 23 may change.\r\nEg: 'Windows 10/8' and FP 24 For Firefox - NPAPI\r\nThis can be installed alongside other versions of flash.</font>\r\n\r\n<font color=\"lime\">Q: What is this written in?</font>\r\n<font color=\"white\">A: C.Net 4.0 using ChromiumFX v$cfx compiled against CEF v$cef</font>\r\n</pre></body></html>";
        internal static readonly string HtmlChangeLog = "<html><head></head><body bgcolor=\"26,26,26\">\r\n<font color=\"lime\">Known Issues</font>\r\n<font color=\"white\"><ul><li>Copy Image from browser menu is temperamental.</li></ul></font>\r\n\r\n<font color=\"lime\">Added</font>\r\n<font color=\"white\"><ul><li>Bookmark Support with toolbar button/menu, manager and importer (firefox/chrome)</li>\r\n<li>Fullscreen video/flash/html5 Support</li>\r\n<li>On the fly proxy changing. Can change/disable proxy without restarting browser.</li>\r\n<li>Download notifications - Small popup by system clock.</li>\r\n<li>Last 5 Downloads added to toolbar button.</li>\r\n<li>Enhanced drawing of download/bookmark windows.</li>\r\n<li>Popup Blocker.</li>\r\n<li>Drop menu styled address bar.</li>\r\n<li>Saved browse history - Address typed into the address bar.</li>\r\n<li>Find toolbar.</li>\r\n<li>Global webpage font size overriding.</li>\r\n<li>Shift + mouse click to open a link in a new tab.</li>\r\n<li>Search google with selected text added to context menu.</li>\r\n<li>Options to Enabled/Disable</li>\r\n<ul><li>Plugins</li>\r\n<li>Javascript</li>\r\n<li>Javascript window open/close</li>\r\n<li>Web-GL</li>\r\n<li>Html5 Databases</li>\r\n<li>Local Storage</li>\r\n<li>Persistant Cache</li></ul>\r\n<li>New layout and enhanced drawing of Options.</li></ul></ul></font>\r\n\r\n<font color=\"lime\">Changed</font>\r\n<font color=\"white\"><ul><li>Swapped from Awesomium to ChromiumFX (An upgrade from chrome v49 to v53)</li></ul>\r\nRedesigned UI:\r\n<ul><li>New tab button added to toolbar</li>\r\n<li>Removed Theme/Fix/Update/Change dns/Options from toolbar.</li>\r\n<li>Added bookmark button/dropdown menu to toolbar.</li>\r\n<li>Address bar now supports history with dropdown menu.</li>\r\n<li>Location menu added to status bar (where it says Mock Location, bottom left)</li>\r\n<li>Skinnable form with mix-n-match support with theme (or disable).</li>\r\n<li>Main menu bar added</li>\r\n<ul><li>File Menu: Open file/Save page/Open tab/Exit</li>\r\n<li>View Menu: Change Theme/Skin/Find/Page Zoom In+Out+Reset</li>\r\n<li>Tools Menu: Options/Change DNS</li>\r\n<li>Help Menu: Update/FAQ</li></ul>\r\n<li>New layout and enhanced drawing of Options.</li></ul></font>\r\n\r\n<font color=\"lime\">Fixed</font>\r\n<font color=\"white\"><ul><li>New tab button (now on toolbar and File menu)</li>\r\n<li>Several plugin releated issues:</li>\r\n<ul><li>Vlc entry point errors</li>\r\n<li>No fullscreen</li>\r\n<li>Performance drop when viewing a page with multiple flash/html5 objects.</li></ul></ul></font>\r\n\r\n<font color=\"lime\">Shorcuts - Key Bindings</font>\r\n<font color=\"white\"><ul>\r\n<font color=\"yellow\"><li>Browser Control</li></font>\r\n<ul><li>CTRL & +\t=\tZoom In</li>\r\n<li>CTRL & -\t=\tZoom Out</li>\r\n<li>CTRL & R\t=\tReset Zoom</li>\r\n<li>CTRL & Left\t=\tBrowser Go Back</li>\r\n<li>CTRL & Right =\tBrowser Go Forward</li>\r\n<li>F4\t\t    =\tBrowser Go to Home</li>\r\n<li>F5\t\t    =\tBrowser Reload Current Page</li>\r\n<li>CTRL & N\t=\tNew Tab</li>\r\n<li>CTRL & M\t=\tOpen File</li>\r\n<li>CTRL & S\t=\tSave Page</li></ul>\r\n<font color=\"yellow\"><li>Windows</li></font>\r\n<ul><li>CTRL & O\t=\tOpen Options</li>\r\n<li>CTRL & U\t=\tCheck For Update</li>\r\n<li>CTRL & F\t=\tToggle Find Toolbar</li>\r\n<li>CTRL & B\t=\tOpen Bookmarks</li>\r\n<li>CTRL & D\t=\tOpen Downloads</li></ul>\r\n<font color=\"yellow\"><li>Theme</li></font>\r\n<ul><li>CTRL & F1\t=\tApply Theme: Blue</li>\r\n<li>CTRL & F2\t=\tApply Theme: Green</li>\r\n<li>CTRL & F3\t=\tApply Theme: Red</li>\r\n<li>CTRL & F4\t=\tApply Theme: Dark</li>\r\n<li>CTRL & F5\t=\tApply Theme: None</li></ul>\r\n<font color=\"yellow\"><li>Skin</li></font>\r\n<ul><li>CTRL & F6\t=\tApply Skin: Blue</li>\r\n<li>CTRL & F7\t=\tApply Skin: Green</li>\r\n<li>CTRL & F8\t=\tApply Skin: Red</li>\r\n<li>CTRL & F9\t=\tApply Skin: Dark</li>\r\n<li>CTRL & F10\t=\tApply Skin: None</li></ul>\r\n<font color=\"yellow\"><li>DNS</li></font>\r\n<ul><li>ALT & F6\t=\tApply DNS: Google</li>\r\n<li>ALT & F7\t=\tApply DNS: FreeDNS</li>\r\n<li>ALT & F8\t=\tApply DNS: Watch-DNS</li>\r\n<li>ALT & F9\t=\tApply DNS: Uncensored-DNS</li>\r\n<li>ALT & F10\t=\tApply DNS: Reset to Default</li></ul>\r\n</ul></body></html>";
        /// <summary>
        /// Every path is fixed from the application base directory when the class is first used.
        /// BaseDirectory ends with a separator, so plain concatenation works. CachePath and
        /// CorePath keep a trailing backslash so file names can be appended directly.
        /// </summary>
        internal static class FilePaths
        {
            internal static readonly string ConfigPath = System.AppDomain.CurrentDomain.BaseDirectory + "Core\\Config.ini";
            internal static readonly string CachePath = System.AppDomain.CurrentDomain.BaseDirectory + "Cache\\";
            internal static readonly string UpdaterPath = System.AppDomain.CurrentDomain.BaseDirectory + "Core\\Update.exe";
            internal static readonly string DnsChangerPath = System.AppDomain.CurrentDomain.BaseDirectory + "Core\\pelraRia.exe";
            internal static readonly string ProxyWhiteList = System.AppDomain.CurrentDomain.BaseDirectory + "Core\\Resources\\ib_pbl.dat";
            internal static readonly string UpdateFile = System.AppDomain.CurrentDomain.BaseDirectory + "Core\\Resources\\ib_ucl.dat";
            internal static readonly string CorePath = System.AppDomain.CurrentDomain.BaseDirectory + "Core\\";
        }
        /// <summary>
        /// Returns a copy of image with three exact colours swapped for theme colours; the caller
        /// owns the new bitmap. On any failure the catch returns the original argument, which is
        /// null for a null image. So the result may be the very object that was passed in.
        /// </summary>
        public static Bitmap ImageTransform(Bitmap image, Panel panel, Color back, Color highlight, Color highlight2)
        {
            try
            {
                // new Bitmap(width, height) defaults to 32bpp ARGB, so transparent source pixels
                // stay transparent.
                var formerBitmap = new Bitmap(image.Width, image.Height);

                using (var graph = Graphics.FromImage(formerBitmap))
                {
                    // Only exact ARGB matches with alpha 255 are remapped. A pixel of 26,26,26
                    // becomes back, but 26,26,27 or a half-transparent 26,26,26 is left as it was.
                    var colorMap = new ColorMap[3];

                    colorMap[0] = new ColorMap();
                    colorMap[0].OldColor = Color.FromArgb(26, 26, 26);
                    colorMap[0].NewColor = back;

                    colorMap[1] = new ColorMap();
                    colorMap[1].OldColor = Color.FromArgb(27, 36, 43);
                    colorMap[1].NewColor = highlight;

                    colorMap[2] = new ColorMap();
                    colorMap[2].OldColor = Color.FromArgb(160, 160, 160);
                    colorMap[2].NewColor = highlight2;

                    using (var attr = new ImageAttributes())
                    {
                        attr.SetRemapTable(colorMap);
                        attr.SetWrapMode(WrapMode.Tile);

                        var rect = new Rectangle(0, 0, image.Width, image.Height);
                        // Source and destination are both the full image in pixel units, so nothing is
                        // scaled and the tile wrap mode does not change the result.
                        graph.DrawImage(image, rect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attr);
                    }
                }

                return formerBitmap;
            }
            catch
            {
                return image;
            }
        }
    }
}
