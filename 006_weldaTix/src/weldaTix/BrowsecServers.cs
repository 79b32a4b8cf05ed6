/*
 * Downloads a JSON-like list of proxy servers grouped by country code and flattens it with string
 * replacements instead of a JSON parser, keeping it as country-to-host:port pairs. GetServers
 * fetches the text and hands it to TryParse, which rebuilds the shared list. Next and Random both
 * read from that list, and each triggers a download first when the list is empty. Next picks at
 * random within one country; Random picks a country and then a host, using one shared Random
 * instance. Enumerating the object yields the stored key/value pairs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Net;

namespace weldaTix
{
    /// <summary>
    /// Defines common methods for interacting with the BrowseC server address list
    /// </summary>
    class BrowsecServers : IEnumerable
    {
        /// <summary>
        /// Ordered pairs of country code to host:port strings; a list rather than a dictionary, so
        /// duplicate codes are kept and Next returns from the first match.
        /// </summary>
        private List<KeyValuePair<string, List<string>>> m_InternalServerList;
        /// <summary>
        /// Read from the app setting named after this class, falling back to the built-in address
        /// when that setting is absent.
        /// </summary>
        private string m_ServerAddress = System.Configuration.ConfigurationManager.AppSettings["BrowsecServers"] ?? "https://drah7iczdw1tu.cloudfront.net/v1/servers";
        /// <summary>
        /// One instance for the object's lifetime, so repeated picks share one random sequence
        /// instead of being seeded afresh on each call.
        /// </summary>
        private Random m_Rngenerator = new Random();

        /// <summary>
        /// Allows for the creation of a browsec server object to interface with the API.
        /// </summary>
        /// <param name="autoUpdate">Instruct client to automatically update the server list from the API</param>
        public BrowsecServers(bool autoUpdate = false)
        {
            m_InternalServerList = new List<KeyValuePair<string, List<string>>>();

            // Leaving autoUpdate false defers the download until Next or Random finds the list
            // empty.
            if (autoUpdate)
                GetServers(true);
        }

        /// <summary>
        /// Gets the server list from the online BrowseC directory
        /// </summary>
        /// <returns>True if the server list is available</returns>
        internal bool GetServers(bool update)
        {
            // Downloads only when the list is empty or update is forced; otherwise it reports true
            // without touching the network.
            if ((m_InternalServerList == null || m_InternalServerList.Count == 0) || update)
            {
                // Any network or parse exception is swallowed and reported as false, and an empty
                // response also falls through to false.
                try
                {
                    using (WebClient cln = new WebClient())
                    {
                        string jsonData = cln.DownloadString(m_ServerAddress);
                        if (!string.IsNullOrEmpty(jsonData))
                            return TryParse(jsonData);
                    }
                }
                catch { }
                return false;
            }
            else
                return true;
        }

        internal bool TryParse(string formattedServerArray)
        {
            // Each ']' closes a server array, so each block holds one country's code followed by
            // its hosts; empty pieces are dropped.
            string[] servers = formattedServerArray.Split(new char[]{']'}, StringSplitOptions.RemoveEmptyEntries);

            // Fewer than two blocks is treated as an unusable response and leaves the current list
            // untouched.
            if (servers.Length < 2)
                return false;

            if (m_InternalServerList == null)
                m_InternalServerList = new List<KeyValuePair<string, List<string>>>();

            // The old list is cleared before parsing, so a successful parse fully replaces it.
            m_InternalServerList.Clear();

            List<string> perCountryServerList = new List<string>();

            try
            {
                foreach (string block in servers)
                {
                    // Blocks mentioning premium_servers are skipped whole.
                    if (!block.ToLowerInvariant().Contains("premium_servers"))
                    {
                        // A '}' or ',' left over from the previous ']' is trimmed first. For a
                        // block such as
                        // "us":{"servers":[{"host":"a","port":1},{"host":"b","port":2} the
                        // replacements give us a:1 b:2, which splits into the code us and the
                        // entries a:1 and b:2.
                        string formattedBlock = block.Trim(new char[] { '}', ',' });
                        formattedBlock = formattedBlock.Replace("\"", "").Replace(":{servers:[{", " ").Replace("{", "").Replace("}", "").Replace("host:", "").Replace(",port", "").Replace(",", " ");

                        string[] servs = formattedBlock.Split(' ');

                        // A block that yields only a code and no hosts is not stored.
                        if (servs.Length > 1)
                        {
                            for (int i = 1; i < servs.Length; i++)
                            {
                                perCountryServerList.Add(servs[i]);
                            }

                            m_InternalServerList.Add(new KeyValuePair<string, List<string>>(servs[0], perCountryServerList));
                            // A fresh list is started for the next country because the stored pair
                            // keeps a reference to this one.
                            perCountryServerList = new List<string>();
                        }
                    }
                }
                // Reports success even when every block was skipped and no country was stored.
                return true;
            }
            catch
            {

            }
            
            return false;
        }


        /// <summary>
        /// Gets the next server for the specified country code
        /// </summary>
        /// <param name="countryCode">The target country code (2 character)</param>
        /// <returns>The next server string</returns>
        internal string Next(string countryCode)
        {
            // Forces a download when the list is empty; if that fails, the list stays empty and
            // null is returned below.
            if (m_InternalServerList == null || m_InternalServerList.Count == 0)
                GetServers(true);

            if (m_InternalServerList.Count == 0)
                return null;

            foreach (var kvp in m_InternalServerList)
            {
                // Country codes compare case-insensitively, so "US" matches a stored "us".
                if (kvp.Key.ToLowerInvariant().Equals(countryCode.ToLowerInvariant()))
                {
                    if (kvp.Value.Count == 0)
                        return null;

                    // The upper bound is exclusive, so pos runs from 0 to Count-1.
                    int pos = m_Rngenerator.Next(0, kvp.Value.Count);
                    return kvp.Value[pos];
                }
            }
            return null;
        }

        /// <summary>
        /// Gets a random server from the server API
        /// </summary>
        /// <returns>The next server string</returns>
        internal string Random()
        {
            if (m_InternalServerList == null || m_InternalServerList.Count == 0)
                GetServers(true);

            if (m_InternalServerList.Count == 0)
                return null;
            try
            {
                // Picks a country uniformly first and then a host within it, so a host in a
                // country with few hosts is more likely than one in a country with many.
                int countryPosition = m_Rngenerator.Next(0, m_InternalServerList.Count);
                // A country with no hosts gives index 0 on an empty list; the resulting exception
                // is caught and null is returned.
                int serverPosition = m_Rngenerator.Next(0, m_InternalServerList[countryPosition].Value.Count);

                return m_InternalServerList[countryPosition].Value[serverPosition];
            }
            catch
            {

            }

            return null;
        }
        
        /// <summary>
        /// Wrapper for IEnumerable object
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            // A missing list is replaced by an empty one, so enumeration does not fail on null.
            if (m_InternalServerList == null)
                m_InternalServerList = new List<KeyValuePair<string, List<string>>>();

            return m_InternalServerList.GetEnumerator();
        }

    }
}
