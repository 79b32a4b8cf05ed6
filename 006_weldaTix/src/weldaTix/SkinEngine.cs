/*
 * Maps a theme name to four window colours: title text, background, outer line and inner border.
 * Get matches red, blue, green and none case-insensitively and falls back to the dark theme for
 * any other name. Each property builds a new mutable SkinColours on every read, so changing one
 * returned object does not alter later results.
 */
using System.Drawing;

namespace weldaTix
{
    internal class SkinEngine
    {
        public static SkinColours Get(string name)
        {
            // name must not be null, since ToLowerInvariant is called on it directly; an unknown
            // name such as "purple" gets Dark.
            switch (name.ToLowerInvariant()) 
            {
                case "red": return SkinEngine.Red;
                case "blue": return SkinEngine.Blue;
                case "green": return SkinEngine.Green;
                case "none": return SkinEngine.None;
                default: return SkinEngine.Dark;
            }
        }

        public static SkinColours Red
        {
            get
            {
                // Arguments go in the order title, background, outer line, inner border, matching
                // the constructor rather than the order the properties are declared.
                return new SkinColours(Color.FromArgb(255, 255, 255),
                                       Color.FromArgb(74, 0, 0),
                                       Color.FromArgb(16, 16, 16),
                                       Color.FromArgb(150, 15, 18));
            }
        }

        public static SkinColours Blue
        {
            get
            {
                return new SkinColours(Color.FromArgb(255, 255, 255),
                                       Color.FromArgb(0, 46, 107),
                                       Color.FromArgb(16, 16, 16),
                                       Color.FromArgb(0, 115, 188)); 
            }
        }

        public static SkinColours Green
        {
            get
            {
                return new SkinColours(Color.FromArgb(255, 255, 255),
                                       Color.FromArgb(0, 95, 0),
                                       Color.FromArgb(0, 25, 0),
                                       Color.FromArgb(0, 25, 0));
            }
        }

        public static SkinColours Dark
        {
            get
            {
                return new SkinColours(Color.FromArgb(255, 255, 255),
                                       Color.FromArgb(32, 32, 32),
                                       Color.FromArgb(16, 16, 16),
                                       Color.FromArgb(0, 0, 0));
            }
        }

        public static SkinColours None
        {
            get
            {
                // Uses the current system colours, so this theme follows the Windows appearance
                // instead of fixed values.
                return new SkinColours(SystemColors.ControlText,
                                       SystemColors.Control,
                                       SystemColors.ControlDark,
                                       SystemColors.ControlDark);
            }
        }
    }

    /// <summary>
    /// Mutable holder for four colours; the fields start as Color.Empty, but the only constructor
    /// sets all four.
    /// </summary>
    internal class SkinColours
    {
        private Color m_Background = Color.Empty;
        private Color m_OuterLine = Color.Empty;
        private Color m_InnerBoarder = Color.Empty;
        private Color m_Title = Color.Empty;

        public Color Background { get { return this.m_Background; } set { this.m_Background = value; } }
        public Color OuterLine { get { return this.m_OuterLine; } set { this.m_OuterLine = value; } }
        public Color InnerBoarder { get { return this.m_InnerBoarder; } set { this.m_InnerBoarder = value; } }
        public Color Title { get { return this.m_Title; } set { this.m_Title = value; } }
        

        /// <summary>
        /// Parameters arrive title first, then background, outer and inner, and each is stored in
        /// its matching field.
        /// </summary>
        public SkinColours(Color title, Color backgroud, Color outer, Color inner)
        {
            this.m_Title = title;
            this.m_Background = backgroud;
            this.m_OuterLine = outer;
            this.m_InnerBoarder = inner;
        }
    }
}
