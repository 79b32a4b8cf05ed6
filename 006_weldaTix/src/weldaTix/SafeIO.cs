using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace weldaTix
{
    /// <summary>
    /// Static file helpers that swallow every exception. Failures come back as zero, an empty array
    /// or list, null or false, and never as a throw.
    /// </summary>
    internal static class SafeIO
    {
        /// <summary>
        /// Sums file lengths recursively. If a file vanishes or cannot be read mid-loop, the sum
        /// stops there and the partial total is returned.
        /// </summary>
        internal static long GetDirectorySizeSafely(string path)
        {
            long size = 0;

            try
            {
                foreach (string f in GetfilesSafely(path, "*", System.IO.SearchOption.AllDirectories))
                    size += new FileInfo(f).Length;
            }
            catch { /* ah well...*/ }

            return size;
        }

        internal static string[] GetfilesSafely(string path, string filters, SearchOption option)
        {
            System.Collections.ArrayList files = new System.Collections.ArrayList();

            // Each '|'-separated pattern is searched on its own, so one failing pattern does not
            // drop the others. A file matching two patterns, as with "*.txt|*.t*", is listed
            // twice.
            string[] search_filters = filters.Trim().Split(new char[] { '|' });
            foreach (var f in search_filters)
            {
                try
                {
                    files.AddRange(System.IO.Directory.GetFiles(path, f, option));
                }
                catch
                {
                    //OK.
                }
            }

            return (string[])files.ToArray(typeof(string));
        }

        internal static string[] GetDirectorysSafely(string path)
        {
            System.Collections.ArrayList files = new System.Collections.ArrayList();
            try
            {
                // One failure anywhere in the recursive walk fails the whole call, giving an empty
                // array rather than a partial list.
                files.AddRange(System.IO.Directory.GetDirectories(path, "*", System.IO.SearchOption.AllDirectories));
            }
            catch
            {
                //OK.
            }

            return (string[])files.ToArray(typeof(string));
        }

        internal static void DeleteCacheSafely(bool removeCookies)
        {
            try
            {
                foreach (string f in GetfilesSafely(Macros.FilePaths.CachePath, "*", SearchOption.AllDirectories))
                {
                    if (!removeCookies) //use default
                    {
                        // The test is on the full lowercased path, so a file whose folder name
                        // contains "cookies" is also kept.
                        if (!f.ToLowerInvariant().Contains("cookies")) //ignore cookies
                            DeleteFileSafely(f);
                    }
                    else //delete anything found
                    {
                        DeleteFileSafely(f);
                    }
                }

                foreach (string dir in GetDirectorysSafely(Macros.FilePaths.CachePath))
                {
                    if (removeCookies || GetfilesSafely(dir, "*", SearchOption.AllDirectories).Length == 0)
                        DeleteDirectorySafely(dir); //once the Files are all gone, blow away directory too
                }
            }
            catch
            {
                //OK.
            }
        }

        internal static void WriteAllBytesSafely(string filePath, byte[] bytes)
        {
            // The old file is removed first. If the write then fails, the previous contents are
            // gone and the caller is not told.
            DeleteFileSafely(filePath);
            try
            {
                File.WriteAllBytes(filePath, bytes);
            }
            catch
            {
                //OK.
            }
        }


        internal static void WriteAllTextSafely(string filePath, string data)
        {
            DeleteFileSafely(filePath);
            try
            {
                File.WriteAllText(filePath, data);
            }
            catch
            {
                //OK.
            }
        }


        /// <summary>
        /// Returns true also when no file existed, and false only if the check or delete threw.
        /// </summary>
        internal static bool DeleteFileSafely(string folderPath)
        {
            //File should be gone after this..
            try
            {
                if (System.IO.File.Exists(folderPath))
                    System.IO.File.Delete(folderPath);
            }
            catch
            {
                return false;
            }

            return true;
        }

        internal static bool DeleteDirectorySafely(string folderPath)
        {
            //Directory should be gone after this..
            try
            {
                if (System.IO.Directory.Exists(folderPath))
                    System.IO.Directory.Delete(folderPath, true);
            }
            catch
            {
                return false;
            }

            return true;
        }

        internal static string ReadAllTextSafely(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                    return File.ReadAllText(filePath);

                return null;

            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// Every line, the last included, ends in "\r\n" whatever the file used, so "a\nb" comes
        /// back as "a\r\nb\r\n".
        /// </summary>
        internal static string ReadAllLinesSafely(string filePath)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                if (File.Exists(filePath))
                {
                    string[] lines = File.ReadAllLines(filePath);
                    foreach (string s in lines)
                    {
                        sb.Append(s + "\r\n");
                    }
                    return sb.ToString();
                }

                return null;
            }
            catch
            {
                return null;
            }
        }


        internal static List<string> ReadAllLinesAsArraySafely(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                    return File.ReadAllLines(filePath).ToList();

                return new List<string>();
            }
            catch
            {
                return new List<string>();
            }
        }
    }
}
