namespace weldaTix
{
    internal static class LongExtender
    {
        /// <summary>
        /// Byte count as text in the largest unit that keeps it at least 1, e.g. 1536 gives "1.5KB".
        /// </summary>
        public static string GetFileSize(this long bytes)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double size = bytes;
            int unit = 0;
            while (size >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return size.ToString("0.##") + units[unit];
        }
    }
}
