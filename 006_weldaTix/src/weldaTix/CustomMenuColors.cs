using System.Windows.Forms;

namespace weldaTix
{
    /// <summary>
    /// Colour table whose separator and menu border colours are fixed at construction. Every other
    /// colour keeps the ProfessionalColorTable default.
    /// </summary>
    internal class CustomMenuColors : System.Windows.Forms.ProfessionalColorTable
    {
        private System.Drawing.Color _MenuSeparatorDarkColor;
        private System.Drawing.Color _MenuSeparatorLightColor;
        private System.Drawing.Color _MenuBorderColor;

        public CustomMenuColors(System.Drawing.Color cMenuSeparatorDarkColor, System.Drawing.Color cMenuSeparatorLightColor, System.Drawing.Color cMenuBorderColor) : base()
        {
            _MenuSeparatorDarkColor = cMenuSeparatorDarkColor;
            _MenuSeparatorLightColor = cMenuSeparatorLightColor;
            _MenuBorderColor = cMenuBorderColor;
        }

        public override System.Drawing.Color SeparatorDark
        {
            get { return _MenuSeparatorDarkColor; }
        }

        public override System.Drawing.Color SeparatorLight
        {
            get { return _MenuSeparatorLightColor; }
        }

        public override System.Drawing.Color MenuBorder
        {
            get { return _MenuBorderColor; }
        }
    } 
}
