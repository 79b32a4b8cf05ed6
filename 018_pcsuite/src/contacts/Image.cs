using System;
using System.Drawing.Imaging;
using System.IO;

namespace pcsuite.contacts
{
    public static class Image
    {
        public static string ToBase64(System.Drawing.Image image, ImageFormat format)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, format);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
