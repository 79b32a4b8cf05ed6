using System;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace weldaTix
{
    /// <summary>
    /// Switches DockPanel skins, the ToolStripManager renderer and the colours of the downloads,
    /// bookmark and options windows between colour sets.
    /// </summary>
    public class ThemeEngine
    {
        public enum ThemeStyle
        {
            None,
            Dark,
            Red,
            Blue,
            Green
        }
        /// <summary>
        /// The skins captured here are what Apply_Default restores. An engine built after a themed
        /// skin was assigned would restore that themed skin instead.
        /// </summary>
        private AutoHideStripSkin m_AutoHideStripSkin;
        private DockPaneStripSkin m_DockPaneStripSkin;
        private DockPanel m_DockPanel;
        private UICustomColours m_ColorBag;

        public ThemeEngine(DockPanel dockPanel)
        {
            m_DockPanel = dockPanel;
            m_AutoHideStripSkin = dockPanel.Theme.Skin.AutoHideStripSkin;
            m_DockPaneStripSkin = dockPanel.Theme.Skin.DockPaneStripSkin;
        }

        /// <summary>
        /// Applying during construction writes Config.Theme and reads Program.MainForm, so both
        /// must be usable at that point.
        /// </summary>
        public ThemeEngine(DockPanel dockPanel, ThemeStyle themeIndex)
            : this(dockPanel)
        {
            Apply(themeIndex);
        }

        /// <summary>
        /// This is null before any themed Apply and after the default theme.
        /// </summary>
        public UICustomColours ColorBag { get { return m_ColorBag; } }

        public void Apply(String themeId)
        {
            // Unknown ids fall back to Dark, and matching ignores case. A null id throws on
            // ToLower.
            ThemeStyle theme = ThemeStyle.Dark;
            switch (themeId.ToLower())
            {
                case "none":
                    theme = ThemeStyle.None; break;
                case "red":
                    theme = ThemeStyle.Red; break;
                case "blue":
                    theme = ThemeStyle.Blue; break;
                case "green":
                    theme = ThemeStyle.Green; break;
                default:
                    theme = ThemeStyle.Dark; break;
            }
            // This raw value is overwritten by Apply(ThemeStyle) with the enum name, so "RED" is
            // stored as "Red" and "foo" as "Dark".
            Config.Theme = themeId;
            Apply(theme);
        }

        public void Apply(ThemeStyle themeIndex)
        {
            switch (themeIndex)
            {
                case ThemeStyle.None: Apply_Default(); break;
                case ThemeStyle.Dark: Internal_Apply(DarkUIC()); break;
                case ThemeStyle.Red: Internal_Apply(RedUIC()); break;
                case ThemeStyle.Blue: Internal_Apply(BlueUIC()); break;
                case ThemeStyle.Green: Internal_Apply(GreenUIC()); break;
            }
            // The stored value is the enum name, "None" to "Green". An undefined enum value
            // applies nothing but is still stored, as its number.
            Config.Theme = themeIndex.ToString();
        }

        /// <summary>
        /// Unlike Apply, "none" and unknown ids return null here instead of Dark, so callers must
        /// handle null.
        /// </summary>
        public static UICustomColours GetColours(String themeId)
        {
            switch (themeId.ToLower())
            {
                case "dark": return DarkUIC();
                case "red": return RedUIC();
                case "blue": return BlueUIC();
                case "green": return GreenUIC();
                default: return null;
            }
        }

        private static UICustomColours GreenUIC()
        {
            // Thirteen positional colours in UICustomColours constructor order. Only the selected
            // download colours are set afterwards; the other download colours keep the class
            // defaults.
            UICustomColours Bag = new UICustomColours(
               Color.FromArgb(0, 90, 0),
               Color.FromArgb(0, 55, 0),
               Color.FromArgb(9, 90, 130),
               Color.FromArgb(80, 80, 80),
               Color.DimGray,
               Color.FromArgb(0, 95, 0),
               Color.FromArgb(0, 25, 0),
               Color.FromArgb(0, 55, 0),
               Color.FromArgb(255, 255, 255),
               Color.DimGray,
               Color.FromArgb(255, 255, 255),
               Color.FromArgb(255, 255, 255),
               Color.FromArgb(255, 255, 0));
            Bag.HighlightGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;

            Bag.DownloadsSelectedBackColor = Color.FromArgb(0, 25, 0);
            Bag.DownloadsSelectedTextColor = Color.FromArgb(255, 255, 255);
            return Bag;
        }

        private static UICustomColours BlueUIC()
        {
            UICustomColours Bag = new UICustomColours(
                Color.FromArgb(0, 46, 107),
                Color.FromArgb(0, 16, 85),
                Color.FromArgb(9, 90, 130),
                Color.FromArgb(80, 80, 80),
                Color.DimGray,
                Color.FromArgb(0, 115, 188),
                Color.FromArgb(0, 75, 118),
                Color.FromArgb(9, 90, 130),
                Color.White,
                Color.DimGray,
                Color.White,
                Color.White,
                Color.FromArgb(0, 255, 0));
            Bag.HighlightGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;

            Bag.DownloadsSelectedBackColor = Color.FromArgb(0, 0, 25);
            Bag.DownloadsSelectedTextColor = Color.FromArgb(255, 255, 255);
            return Bag;
        }

        private static UICustomColours DarkUIC()
        {
            // Dark takes the parameterless constructor's menu colours and sets all nine download
            // colours explicitly.
            UICustomColours Bag = new UICustomColours();
            Bag.HighlightGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            Bag.DownloadsBackColor = Color.FromArgb(84, 84, 84);
            Bag.DownloadsTextColor = Color.FromArgb(189, 159, 87);
            Bag.DownloadsItemBackColor = Color.FromArgb(64, 64, 64);
            Bag.DownloadsItemAlternativeBackColor = Color.FromArgb(34, 34, 34);
            Bag.DownloadsProgressBarColor1 = Color.FromArgb(0, 55, 0);
            Bag.DownloadsProgressBarColor2 = Color.FromArgb(0, 95, 0);
            Bag.DownloadsProgressBarTextColor = Color.FromArgb(255, 255, 255);
            Bag.DownloadsSelectedBackColor = Color.FromArgb(30, 30, 30);
            Bag.DownloadsSelectedTextColor = Color.FromArgb(255, 255, 255);
            return Bag;
        }

        private static UICustomColours RedUIC()
        {
            UICustomColours Bag = new UICustomColours(
                Color.FromArgb(74, 0, 0),
                Color.FromArgb(60, 0, 0),
                Color.FromArgb(0, 0, 0),
                Color.FromArgb(80, 80, 80),
                Color.FromArgb(64, 64, 64),
                Color.FromArgb(110, 15, 18),
                Color.FromArgb(150, 15, 18),
                Color.FromArgb(9, 90, 130),
                Color.FromArgb(255, 255, 255),
                Color.FromArgb(64, 64, 64),
                Color.FromArgb(255, 255, 255),
                Color.FromArgb(255, 255, 255),
                Color.FromArgb(0, 255, 0));
            Bag.HighlightGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;

            Bag.DownloadsBackColor = Color.FromArgb(60, 0, 0);
            Bag.DownloadsTextColor = Color.FromArgb(255, 255, 255);
            Bag.DownloadsItemBackColor = Color.FromArgb(110, 15, 18);
            Bag.DownloadsItemAlternativeBackColor = Color.FromArgb(150, 15, 18);
            Bag.DownloadsProgressBarColor1 = Color.FromArgb(0, 55, 0);
            Bag.DownloadsProgressBarColor2 = Color.FromArgb(0, 95, 0);
            Bag.DownloadsProgressBarTextColor = Color.FromArgb(255, 255, 255);
            Bag.DownloadsSelectedBackColor = Color.FromArgb(25, 0, 0);
            Bag.DownloadsSelectedTextColor = Color.FromArgb(255, 255, 255);
            return Bag;

        }

        /// <summary>
        /// Restores the skins captured at construction, the light VS2012 style and the system
        /// colours.
        /// </summary>
        private void Apply_Default()
        {
            // Reset the DockPanel's DockPanelSkin property
            m_DockPanel.Theme.Skin.AutoHideStripSkin = m_AutoHideStripSkin;
            m_DockPanel.Theme.Skin.DockPaneStripSkin = m_DockPaneStripSkin;
            m_DockPanel.ForeColor = System.Drawing.SystemColors.ControlText;
            // DockPanelSuite 3.1.1 has no SkinStyle; the skins restored above are the default look.
            // A professional renderer replaces the CustomMenuRenderer installed by Internal_Apply
            // (under Mono setting RenderMode alone keeps the custom one).
            ToolStripManager.Renderer = new ToolStripProfessionalRenderer();
            m_DockPanel.Invalidate(true);
            // ColorBag is cleared before the child windows' UpdateTheme runs, so it is already
            // null during those calls.
            m_ColorBag = null;

            //Re-stylize any child windows
            if (Program.MainForm.DownloadsWindow != null)
            {
                Program.MainForm.DownloadsWindow.UpdateTheme();
            }
            if (Program.MainForm.BookmarkWindow != null)
            {
                Program.MainForm.BookmarkWindow.UpdateTheme();
            }
            if (Program.MainForm.OptionsWindow != null)
            {
                // Only the options window controls are reset here; the two lists' custom colours
                // are left as they were and UpdateTheme is called.
                Program.MainForm.OptionsWindow.pnlInfo.BackColor = SystemColors.Control;
                Program.MainForm.OptionsWindow.pnlInfo.ForeColor = SystemColors.ControlText;
                Program.MainForm.OptionsWindow.pnlGeneral.BackColor = SystemColors.Control;
                Program.MainForm.OptionsWindow.pnlGeneral.ForeColor = SystemColors.ControlText;
                Program.MainForm.OptionsWindow.pnlPrivacy.BackColor = SystemColors.Control;
                Program.MainForm.OptionsWindow.pnlPrivacy.ForeColor = SystemColors.ControlText;
                Program.MainForm.OptionsWindow.lvNav.BackColor = SystemColors.Window;
                Program.MainForm.OptionsWindow.lvNav.ForeColor = SystemColors.WindowText;
                Program.MainForm.OptionsWindow.lPlugins.BackColor = SystemColors.Control;
                Program.MainForm.OptionsWindow.lPlugins.ForeColor = SystemColors.ControlText;
            }
        }

        /// <summary>
        /// Assigning ToolStripManager.Renderer switches ToolStripManager to custom rendering for
        /// every strip that uses the manager's renderer.
        /// </summary>
        private void Internal_Apply(UICustomColours uiCustomColours)
        {
            // Set the DockPanel's DockPanelSkin property
            AutoHideStripSkin autoHideSkin = new AutoHideStripSkin();
            // Start and end share one colour, so the strip fills solid and the gradient mode has
            // no visible effect.
            autoHideSkin.DockStripGradient.StartColor = uiCustomColours.MenuHighlightColor2;
            autoHideSkin.DockStripGradient.EndColor = uiCustomColours.MenuHighlightColor2;
            autoHideSkin.DockStripGradient.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal;
            autoHideSkin.TabGradient.StartColor = uiCustomColours.MenuBackgroundColor;
            autoHideSkin.TabGradient.EndColor = uiCustomColours.MenuBackgroundColor;
            autoHideSkin.TabGradient.TextColor = uiCustomColours.MenuTextEnabledColor;
            // The font is Tahoma 8 for every theme. A new Font is created on each Apply.
            autoHideSkin.TextFont = new System.Drawing.Font("Tahoma", 8);

            m_DockPanel.Theme.Skin.AutoHideStripSkin = autoHideSkin;

            // DockPaneStripSkin
            DockPaneStripSkin dockPaneSkin = new DockPaneStripSkin();
            dockPaneSkin.DocumentGradient.DockStripGradient.StartColor = uiCustomColours.MenuHighlightColor2;
            dockPaneSkin.DocumentGradient.DockStripGradient.EndColor = uiCustomColours.MenuHighlightColor2;
            dockPaneSkin.DocumentGradient.DockStripGradient.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            dockPaneSkin.DocumentGradient.ActiveTabGradient.StartColor = uiCustomColours.MenuBackgroundColor;
            dockPaneSkin.DocumentGradient.ActiveTabGradient.EndColor = uiCustomColours.MenuBackgroundColor;
            dockPaneSkin.DocumentGradient.ActiveTabGradient.TextColor = uiCustomColours.MenuTextHighlightColor;
            dockPaneSkin.DocumentGradient.InactiveTabGradient.StartColor = uiCustomColours.MenuBackgroundColor;
            dockPaneSkin.DocumentGradient.InactiveTabGradient.EndColor = uiCustomColours.MenuBackgroundColor;
            dockPaneSkin.DocumentGradient.InactiveTabGradient.TextColor = uiCustomColours.MenuTextEnabledColor;
            m_DockPanel.ForeColor = uiCustomColours.MenuTextEnabledColor;

            dockPaneSkin.TextFont = new System.Drawing.Font("Tahoma", 8);

            m_DockPanel.Theme.Skin.DockPaneStripSkin = dockPaneSkin;

            //  ToolStripRenderer
            ToolStripManager.Renderer = new CustomMenuRenderer(uiCustomColours);

            //Downloads Window
            if (Program.MainForm.DownloadsWindow != null)
            {
                // Both lists take the same colour mapping. UpdateTheme runs only after all
                // properties are set, so it sees the new values.
                Program.MainForm.DownloadsWindow.lvDLs2.BackColor = uiCustomColours.DownloadsBackColor;
                Program.MainForm.DownloadsWindow.lvDLs2.ForeColor = uiCustomColours.MenuTextEnabledColor;
                Program.MainForm.DownloadsWindow.lvDLs2.HeaderBackColour = uiCustomColours.MenuMarginColor;
                Program.MainForm.DownloadsWindow.lvDLs2.HeaderBackColourHot = uiCustomColours.DownloadsBackColor;
                Program.MainForm.DownloadsWindow.lvDLs2.HeaderSplitterColour = uiCustomColours.MenuHighlightBorderColor;
                Program.MainForm.DownloadsWindow.lvDLs2.HeaderTextColour = uiCustomColours.DownloadsTextColor;
                Program.MainForm.DownloadsWindow.lvDLs2.HeaderTextColourHot = uiCustomColours.DownloadsSelectedTextColor;
                Program.MainForm.DownloadsWindow.lvDLs2.SelectedBackColour = uiCustomColours.DownloadsSelectedBackColor;
                Program.MainForm.DownloadsWindow.lvDLs2.SelectedBorderColour = uiCustomColours.MenuHighlightBorderColor;
                Program.MainForm.DownloadsWindow.lvDLs2.SelectedTextColour = uiCustomColours.DownloadsSelectedTextColor;
                Program.MainForm.DownloadsWindow.UpdateTheme();
            }
            if (Program.MainForm.BookmarkWindow != null)
            {

                //Bookmarks Window
                Program.MainForm.BookmarkWindow.lvFavs2.BackColor = uiCustomColours.DownloadsBackColor;
                Program.MainForm.BookmarkWindow.lvFavs2.ForeColor = uiCustomColours.MenuTextEnabledColor;
                Program.MainForm.BookmarkWindow.lvFavs2.HeaderBackColour = uiCustomColours.MenuMarginColor;
                Program.MainForm.BookmarkWindow.lvFavs2.HeaderBackColourHot = uiCustomColours.DownloadsBackColor;
                Program.MainForm.BookmarkWindow.lvFavs2.HeaderSplitterColour = uiCustomColours.MenuHighlightBorderColor;
                Program.MainForm.BookmarkWindow.lvFavs2.HeaderTextColour = uiCustomColours.DownloadsTextColor;
                Program.MainForm.BookmarkWindow.lvFavs2.HeaderTextColourHot = uiCustomColours.DownloadsSelectedTextColor;
                Program.MainForm.BookmarkWindow.lvFavs2.SelectedBackColour = uiCustomColours.DownloadsSelectedBackColor;
                Program.MainForm.BookmarkWindow.lvFavs2.SelectedBorderColour = uiCustomColours.MenuHighlightBorderColor;
                Program.MainForm.BookmarkWindow.lvFavs2.SelectedTextColour = uiCustomColours.DownloadsSelectedTextColor;
                Program.MainForm.BookmarkWindow.UpdateTheme();
            }
            if (Program.MainForm.OptionsWindow != null)
            {
                Program.MainForm.OptionsWindow.pnlInfo.BackColor = uiCustomColours.MenuBackgroundColor;
                Program.MainForm.OptionsWindow.pnlInfo.ForeColor = uiCustomColours.MenuTextEnabledColor;
                Program.MainForm.OptionsWindow.pnlGeneral.BackColor = uiCustomColours.MenuBackgroundColor;
                Program.MainForm.OptionsWindow.pnlGeneral.ForeColor = uiCustomColours.MenuTextEnabledColor;
                Program.MainForm.OptionsWindow.pnlPrivacy.BackColor = uiCustomColours.MenuBackgroundColor;
                Program.MainForm.OptionsWindow.pnlPrivacy.ForeColor = uiCustomColours.MenuTextEnabledColor;
                Program.MainForm.OptionsWindow.lvNav.BackColor = uiCustomColours.MenuMarginColor;
                Program.MainForm.OptionsWindow.lvNav.ForeColor = uiCustomColours.MenuTextEnabledColor;
                Program.MainForm.OptionsWindow.lPlugins.BackColor = uiCustomColours.MenuMarginColor;
                Program.MainForm.OptionsWindow.lPlugins.ForeColor = uiCustomColours.MenuTextEnabledColor;
            }

            // This is assigned last, so during the UpdateTheme calls above ColorBag still holds
            // the previous set, or null.
            m_ColorBag = uiCustomColours;
        }

    }
}
