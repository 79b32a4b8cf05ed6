// Stand-in for MaterialSkin's skin manager, colour scheme and palette enums (the library is not served by any registry).
// Written from 019_Iridium's calls: it keeps the managed forms' colours in step with the chosen theme and scheme.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MaterialSkin.Controls;

namespace MaterialSkin
{
    public enum MouseState { HOVER, DOWN, OUT }

    // Palette values are the RGB of the Material colour of the same name.
    public enum Primary { BlueGrey900 = 0x263238, BlueGrey300 = 0x90A4AE }

    public enum Accent { DeepOrange100 = 0xFF9E80 }

    public enum TextShade { WHITE = 0xFFFFFF, BLACK = 0x212121 }

    public class ColorScheme
    {
        public readonly Color PrimaryColor, DarkPrimaryColor, LightPrimaryColor, AccentColor, TextColor;

        public ColorScheme(Primary primary, Primary darkPrimary, Primary lightPrimary, Accent accent, TextShade textShade)
        {
            PrimaryColor = FromRgb((int)primary);
            DarkPrimaryColor = FromRgb((int)darkPrimary);
            LightPrimaryColor = FromRgb((int)lightPrimary);
            AccentColor = FromRgb((int)accent);
            TextColor = FromRgb((int)textShade);
        }

        static Color FromRgb(int rgb) => Color.FromArgb(255, (rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF);
    }

    public class MaterialSkinManager
    {
        public enum Themes { LIGHT, DARK }

        static MaterialSkinManager instance;
        public static MaterialSkinManager Instance => instance ?? (instance = new MaterialSkinManager());

        readonly List<MaterialForm> forms = new List<MaterialForm>();
        Themes theme = Themes.LIGHT;
        ColorScheme colorScheme = new ColorScheme(Primary.BlueGrey900, Primary.BlueGrey900, Primary.BlueGrey300, Accent.DeepOrange100, TextShade.WHITE);

        int formPadding = 14;

        /// <summary>Space in pixels the managed forms keep around their content.</summary>
        public int FORM_PADDING
        {
            get { return formPadding; }
            set { formPadding = value; UpdateForms(); }
        }

        public Themes Theme
        {
            get { return theme; }
            set { theme = value; UpdateForms(); }
        }

        public ColorScheme ColorScheme
        {
            get { return colorScheme; }
            set { colorScheme = value; UpdateForms(); }
        }

        internal Color BackgroundColor => theme == Themes.DARK ? Color.FromArgb(0x33, 0x33, 0x33) : Color.FromArgb(0xF2, 0xF2, 0xF2);

        public void AddFormToManage(MaterialForm form)
        {
            if (!forms.Contains(form))
                forms.Add(form);
            form.FormClosed += (s, e) => forms.Remove(form);
            UpdateForms();
        }

        void UpdateForms()
        {
            foreach (var form in forms)
            {
                form.BackColor = BackgroundColor;
                form.Padding = new Padding(FORM_PADDING);
                form.Invalidate(true);
            }
        }
    }
}
