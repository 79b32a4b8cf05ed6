/*
 * Holds a palette for custom-drawn menus, tool strips and a downloads grid. Only the menu colours
 * are chosen directly, either as defaults or through one of three constructors. Each constructor
 * then copies them into the tool strip and downloads groups, so those groups mirror the menu
 * values as they were at construction. Later changes to menu properties are not copied again,
 * because copying happens only in the constructors. Only the longest constructor builds
 * ColourLayout; the others leave it null.
 */
using System.Drawing;
using System.Drawing.Drawing2D;


namespace weldaTix
{
    public class UICustomColours
    {
        /// <summary>
        /// Menu colour group; these are the source values that the tool strip and downloads groups
        /// are copied from.
        /// </summary>
        internal Color MenuBackgroundColor { get; set; }
        /// <summary>
        /// No constructor assigns MainMenuBorderColor, so it stays at the default Color value,
        /// Color.Empty, unless it is set later.
        /// </summary>
        internal Color MainMenuBorderColor { get; set; }
        internal Color MenuMarginColor { get; set; }
        internal Color MenuBorderColor { get; set; }
        internal Color MenuSeparatorDarkColor { get; set; }
        internal Color MenuSeparatorLightColor { get; set; }
        /// <summary>
        /// Besides highlighting, MenuHighlightColor also feeds the downloads item, selected and
        /// first progress bar colours, so changing it before construction recolours those too.
        /// </summary>
        internal Color MenuHighlightColor { get; set; }
        /// <summary>
        /// MenuHighlightColor2 also becomes the alternate downloads row colour and the second
        /// progress bar colour.
        /// </summary>
        internal Color MenuHighlightColor2 { get; set; }
        internal Color MenuHighlightBorderColor { get; set; }
        internal Color MenuTextEnabledColor { get; set; }
        internal Color MenuTextDisabledColor { get; set; }
        internal Color MenuTextHighlightColor { get; set; }
        /// <summary>
        /// Built only by the thirteen-colour constructor from the separator and border colours; the
        /// other constructors leave it null.
        /// </summary>
        internal CustomMenuColors ColourLayout { get; set; }
		/// <summary>
		/// No constructor sets this, so it starts false.
		/// </summary>
		internal bool DontHighlightMargin { get; set; }
        /// <summary>
        /// MenuArrowColor is set only by the default and thirteen-colour constructors; the
        /// seven-colour one leaves it Color.Empty, which then flows into ToolStripArrowColor and
        /// DownloadsProgressBarTextColor.
        /// </summary>
        internal Color MenuArrowColor { get; set; }
        internal Color MenuArrowHighlightColor { get; set; }
        /// <summary>
        /// Every constructor sets Horizontal; no constructor takes a parameter for it.
        /// </summary>
        internal LinearGradientMode HighlightGradientMode { get; set; }

        /// <summary>
        /// Tool strip group, filled by ApplyToolStripValues from the menu group.
        /// </summary>
        internal Color ToolStripBackgroundColor { get; set; }
        internal Color ToolStripTextHighlightColor { get; set; }
        internal Color ToolStripTextEnabledColor { get; set; }
        internal Color ToolStripTextDisabledColor{ get; set; }
        internal Color ToolStripArrowColor { get; set; }
        internal Color ToolStripArrowHighlightColor { get; set; }
        internal Color ToolStripHighlightColor { get; set; }
        internal Color ToolStripHighlightColor2 { get; set; }
        internal Color ToolStripHighlightBorderColor { get; set; }
        /// <summary>
        /// All three checked-state colours take the same MenuHighlightBorderColor.
        /// </summary>
        internal Color ToolStripCheckedOuter { get; set; }
        internal Color ToolStripCheckedInner { get; set; }
        internal Color ToolStripCheckedBorder { get; set; }

        /// <summary>
        /// Downloads grid group, filled by ApplyDataGridValues from the menu group.
        /// </summary>
        internal Color DownloadsBackColor { get; set; }
        internal Color DownloadsTextColor { get; set; }
        internal Color DownloadsItemBackColor { get; set; }
        internal Color DownloadsItemAlternativeBackColor { get; set; }
        internal Color DownloadsSelectedTextColor { get; set; }
        internal Color DownloadsSelectedBackColor { get; set; }
        internal Color DownloadsProgressBarColor1 { get; set; }
        internal Color DownloadsProgressBarColor2 { get; set; }
        internal Color DownloadsProgressBarTextColor { get; set; }


        /// <summary>
        /// Default palette: greys rising from 32 to 80 for background, margin, border and dark
        /// separator, DimGray for the light separator, highlight and disabled text, and the same
        /// fixed colour for enabled text and arrows.
        /// </summary>
        public UICustomColours()
        {
            MenuBackgroundColor = Color.FromArgb(32, 32, 32);
            MenuMarginColor = Color.FromArgb(48, 48, 48);
            MenuBorderColor = Color.FromArgb(64, 64, 64);
            MenuSeparatorDarkColor = Color.FromArgb(80, 80, 80);
            MenuSeparatorLightColor = Color.DimGray;
            MenuHighlightColor = Color.DimGray;
            MenuHighlightColor2 = Color.FromArgb(0,0,0);
            MenuHighlightBorderColor = Color.FromArgb(64, 64, 64);
            MenuTextEnabledColor = Color.FromArgb(189, 159, 87);
            MenuTextDisabledColor = Color.DimGray;
            MenuTextHighlightColor = Color.FromArgb(255, 255, 255);
            MenuArrowColor = Color.FromArgb(189, 159, 87);
            MenuArrowHighlightColor = Color.FromArgb(0, 255, 0);
            HighlightGradientMode = LinearGradientMode.Horizontal;
            // The copy steps must come after the menu values are set, or the groups would copy
            // empty colours.
            ApplyToolStripValues();
            ApplyDataGridValues();
        }

        /// <summary>
        /// Seven-colour constructor: the border and separator colours use the same fixed greys as
        /// the default, disabled text is DimGray, and the arrow colours are not set.
        /// </summary>
        public UICustomColours(Color cMenuBackgroundColor, Color cMenuMarginColor, Color cMenuHighlightColor, Color cMenuHighlightColor2, Color cMenuHighlightBorderColor, Color cMenuTextEnabledColor, Color cMenuTextHighlightColor)
        {
            MenuBackgroundColor = cMenuBackgroundColor;
            MenuMarginColor = cMenuMarginColor;
            MenuBorderColor = Color.FromArgb(64, 64, 64);
            MenuSeparatorDarkColor = Color.FromArgb(80, 80, 80);
            MenuSeparatorLightColor = Color.DimGray;
            MenuHighlightColor = cMenuHighlightColor;
            MenuHighlightColor2 = cMenuHighlightColor2;
            MenuHighlightBorderColor = cMenuHighlightBorderColor;
            MenuTextEnabledColor = cMenuTextEnabledColor;
            MenuTextDisabledColor = Color.DimGray;
            MenuTextHighlightColor = cMenuTextHighlightColor;
            HighlightGradientMode = LinearGradientMode.Horizontal;
            ApplyToolStripValues();
            ApplyDataGridValues();
        }

        /// <summary>
        /// Thirteen-colour constructor: every menu colour comes from a parameter, in the order the
        /// menu colour properties are declared, skipping MainMenuBorderColor.
        /// </summary>
        public UICustomColours(Color cMenuBackgroundColor, Color cMenuMarginColor, Color cMenuBorderColor, Color cMenuSeparatorDarkColor, Color cMenuSeparatorLightColor, Color cMenuHighlightColor, Color cMenuHighlightColor2, Color cMenuHighlightBorderColor, Color cMenuTextEnabledColor, Color cMenuTextDisabledColor, Color cMenuTextHighlightColor, Color cMenuArrowColor, Color cMenuArrowHighlightColor)
        {
            MenuBackgroundColor = cMenuBackgroundColor;
            MenuMarginColor = cMenuMarginColor;
            MenuBorderColor = cMenuBorderColor;
            MenuSeparatorDarkColor = cMenuSeparatorDarkColor;
            MenuSeparatorLightColor = cMenuSeparatorLightColor;
            MenuHighlightColor = cMenuHighlightColor;
            MenuHighlightColor2 = cMenuHighlightColor2;
            MenuHighlightBorderColor = cMenuHighlightBorderColor;
            MenuTextEnabledColor = cMenuTextEnabledColor;
            MenuTextDisabledColor = cMenuTextDisabledColor;
            MenuTextHighlightColor = cMenuTextHighlightColor;
            MenuArrowColor = cMenuArrowColor;
            MenuArrowHighlightColor = cMenuArrowHighlightColor;
            HighlightGradientMode = LinearGradientMode.Horizontal;

			// Built after the separator and border properties are assigned, so it receives the
			// parameter values.
			ColourLayout = new CustomMenuColors(MenuSeparatorDarkColor, MenuSeparatorLightColor, MenuBorderColor);

            ApplyToolStripValues();
            ApplyDataGridValues();
        }

        /// <summary>
        /// Mirrors menu values into the tool strip group; it reads the current properties, so it
        /// must run after they are set.
        /// </summary>
        private void ApplyToolStripValues()
        {
            ToolStripBackgroundColor = MenuBackgroundColor;
            ToolStripTextHighlightColor = MenuTextHighlightColor;
            ToolStripTextEnabledColor = MenuTextEnabledColor;
            ToolStripTextDisabledColor = MenuTextDisabledColor;
            ToolStripArrowColor = MenuArrowColor;
            ToolStripArrowHighlightColor = MenuArrowHighlightColor;
            ToolStripHighlightColor = MenuHighlightColor;
            ToolStripHighlightColor2 = MenuHighlightColor2;
            ToolStripHighlightBorderColor = MenuHighlightBorderColor;
            ToolStripCheckedOuter = MenuHighlightBorderColor;
            ToolStripCheckedInner = MenuHighlightBorderColor;
            ToolStripCheckedBorder = MenuHighlightBorderColor;
        }

        /// <summary>
        /// Maps menu colours onto the downloads grid: background and text come from the menu, both
        /// row colours and both progress bar colours come from the two highlight colours, and
        /// progress bar text comes from the arrow colour.
        /// </summary>
        private void ApplyDataGridValues()
        {
            DownloadsBackColor = MenuBackgroundColor;
            // Item and selected backgrounds are both MenuHighlightColor, so a selected row differs
            // from an ordinary one only by its text colour.
            DownloadsItemBackColor = MenuHighlightColor;
            DownloadsItemAlternativeBackColor = MenuHighlightColor2;
            DownloadsTextColor = MenuTextEnabledColor;
            DownloadsSelectedTextColor = MenuTextHighlightColor;
            DownloadsSelectedBackColor = MenuHighlightColor;
            DownloadsProgressBarColor1 = MenuHighlightColor;
            DownloadsProgressBarColor2 = MenuHighlightColor2;
            DownloadsProgressBarTextColor = MenuArrowColor;
        }
    }
}
