// Strongly typed access to Properties/Resources.resx (menu art, toolbar icons, logo and the built-in pages' texts).
namespace Iridium.Properties
{
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("Iridium.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        internal static global::System.Drawing.Bitmap white => (global::System.Drawing.Bitmap)ResourceManager.GetObject("white", Culture);
        internal static global::System.Drawing.Bitmap download_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("download_icon_16", Culture);
        internal static global::System.Drawing.Bitmap round_delete_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("round_delete_icon_16", Culture);
        internal static global::System.Drawing.Bitmap doc_empty_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("doc_empty_icon_16", Culture);
        internal static global::System.Drawing.Bitmap doc_edit_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("doc_edit_icon_16", Culture);
        internal static global::System.Drawing.Bitmap delete_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("delete_icon_16", Culture);
        internal static global::System.Drawing.Bitmap zoom_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("zoom_icon_16", Culture);
        internal static global::System.Drawing.Bitmap star_fav_empty_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("star_fav_empty_icon_16", Culture);
        internal static global::System.Drawing.Bitmap round_plus_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("round_plus_icon_16", Culture);
        internal static global::System.Drawing.Bitmap round_minus_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("round_minus_icon_16", Culture);
        internal static global::System.Drawing.Bitmap refresh_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("refresh_icon_16", Culture);
        internal static global::System.Drawing.Bitmap print_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("print_icon_16", Culture);
        internal static global::System.Drawing.Bitmap page_layout_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("page_layout_icon_16", Culture);
        internal static global::System.Drawing.Bitmap info_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("info_icon_16", Culture);
        internal static global::System.Drawing.Bitmap globe_2_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("globe_2_icon_16", Culture);
        internal static global::System.Drawing.Bitmap folder_open_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("folder_open_icon_16", Culture);
        internal static global::System.Drawing.Bitmap eye_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("eye_icon_16", Culture);
        internal static global::System.Drawing.Bitmap doc_delete_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("doc_delete_icon_16", Culture);
        internal static global::System.Drawing.Bitmap cogs_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("cogs_icon_16", Culture);
        internal static global::System.Drawing.Bitmap clipboard_copy_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("clipboard_copy_icon_16", Culture);
        internal static global::System.Drawing.Bitmap br_prev_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("br_prev_icon_16", Culture);
        internal static global::System.Drawing.Bitmap br_next_icon_16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("br_next_icon_16", Culture);
        internal static global::System.Drawing.Bitmap Raptor => (global::System.Drawing.Bitmap)ResourceManager.GetObject("Raptor", Culture);

        internal static string privacypolicy => ResourceManager.GetString("privacypolicy", Culture);
        internal static string chromiumfx => ResourceManager.GetString("chromiumfx", Culture);
        internal static string materialskin => ResourceManager.GetString("materialskin", Culture);
    }
}
