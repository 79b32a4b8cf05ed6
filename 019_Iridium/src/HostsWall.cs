using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace Iridium
{
    class HostsWall
    {

        public static HashSet<string> Hosts = new HashSet<string>();

        public static void DownloadMVPSHosts()
        {
            string url = "http://winhelp2002.mvps.org/hosts.txt";

            using (WebClient wc = new WebClient())
            {

                wc.DownloadStringCompleted += (sender, args) =>
                {
                    if (args.Error == null && !args.Cancelled)
                    {
                        PopulateHosts(args.Result);
                    }
                };
                wc.DownloadStringAsync(new Uri(url));
            }
        }

        static void PopulateHosts(string result)
        {

            Hosts.Clear();
            using (StringReader sr = new StringReader(result))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (line.Length > 0 && !line.StartsWith("#"))
                    {
                        Hosts.Add(" " + line.Replace("0.0.0.0 ", "") + " ");
                    }
                }
            }
            Console.WriteLine(Hosts.Count);
        }

        internal static bool MustBlock(string url)
        {
            try
            {
                Uri box = new Uri(url);

                // Padded the same way, so "ads.example.com" does not match an entry for
                // "x.ads.example.com".
                string host = " " + box.Host + " ";
                // URIs without a host, such as file URIs, are never blocked.
                if (host.Trim() == "")
                {

                    return false;
                }

                return Hosts.Any(h => h.Contains(host));
            }
            catch (Exception)
            {
            }
            return false;

        }
    }
}
