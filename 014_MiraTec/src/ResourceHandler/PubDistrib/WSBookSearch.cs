/*
 * Answers full-text search requests for one book from a SQLite FTS index file kept in the book's
 * folder under the epubs root. The URL picks the action. check.json reports whether search is
 * enabled and the index file exists and is non-empty. autocomplete.json returns completions for
 * the query, and snippet.json returns matching snippets with a total count. One client, with the
 * book and query it last served, is kept in static fields, so later requests for the same book
 * reuse the open index and a repeated snippet query skips running the search again.
 */
using Chromium.Event;
using MiraTec.Properties;
using Newtonsoft.Json;
using SearchWrapper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web;

namespace MiraTec.ResourceHandler.PubDistrib
{
    /// <summary>
    /// Base of the JSON replies. error_code defaults to "0", and the snippet reply sets "1" when
    /// nothing matched.
    /// </summary>
    internal class SearchData
    {
        public String error_code = "0";
    }

    internal class SearchCheckData : SearchData
    {
        public string id;
        /// <summary>
        /// Serialized as the string "true" or "false", not as a JSON boolean.
        /// </summary>
        public String exist = "false";
    }

    internal class SearchSnippetData : SearchData
    {
        public IList<SQLiteFTSResult> results;
        public int total;
    }

    class WSBookSearch : PubDistribResourceHandler
    {
        /// <summary>
        /// Shared by all instances. The client, the book it was opened for and the last query run
        /// on it are replaced together when the book changes.
        /// </summary>
        private static SQLiteFTSClient client = null;
        private static string clientBookId = null;
        private static string clientSearchQuery = null;

        private string bookId;
        private static String KEY_QUERY = "q";
        private static String KEY_LIMIT = "limit";

        private static int DEFAULT_VALUE_LIMIT = 10;

        public WSBookSearch(string bId)
        {
            bookId = bId;
            // Every branch answers 200, even when its result list is empty.
            responseStatusCode = 200;
            responseStatusText = "OK";
            ProcessRequest += ProcessRequestHandler;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            string parameters = "";
            var indexParameter = e.Request.Url.IndexOf('?');
            // The text after '?' is taken only when something follows it, so "url?" leaves
            // parameters empty.
            if (indexParameter != -1 && indexParameter < e.Request.Url.Length - 1)
            {
                parameters = e.Request.Url.Substring(indexParameter + 1);
            }

            String searchDbFile = Path.Combine(PathHelper.GetEpubsRootFolder(), "epubs/" + bookId + "/search-1.db");

            Dictionary<string, string> kvParameters = this.splitParameters(parameters);
            if (e.Request.Url.Contains("check.json"))
            {
                SearchCheckData checkData = new SearchCheckData();
                checkData.id = bookId;

                // "true" needs three things: search enabled in Config, the index file present, and
                // a length above zero. An empty file reports "false".
                if (Config.SearchEnabled && File.Exists(searchDbFile))
                {
                    var fileInfo = new FileInfo(searchDbFile);
                    if (fileInfo.Length > 0)
                    {
                        checkData.exist = "true";
                    }
                }
                responseContent = JsonConvert.SerializeObject(checkData);
            }
            else
            {

                // Opening a new client also forgets the last query, so the first snippet request
                // on a newly selected book always runs Search.
                if (client == null || bookId != clientBookId)
                {
                    client = new SQLiteFTSClient(searchDbFile);
                    clientBookId = bookId;
                    clientSearchQuery = null;
                }

                if (e.Request.Url.Contains("autocomplete.json"))
                {
                    // Autocomplete clears the remembered query, so the next snippet request runs
                    // Search again even for the same text.
                    clientSearchQuery = null;
                    IList<string> results = null;
                    try
                    {
                        Trace.WriteLine("Calling search : autocomplete - params : " + parameters);
                        // kvParameters[KEY_QUERY] throws when q is missing. The catch then answers
                        // with an empty list.
                        results = client.GetAutoCompletion(kvParameters[KEY_QUERY], this.getEffectiveLimit(kvParameters, DEFAULT_VALUE_LIMIT));
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                        results = new List<string>();
                    }

                    responseContent = JsonConvert.SerializeObject(results);
                }
                else if (e.Request.Url.Contains("snippet.json"))
                {
                    SearchSnippetData searchResult = new SearchSnippetData();
                    int total = 0;
                    IList<SQLiteFTSResult> results;
                    try
                    {
                        Trace.WriteLine("Calling search : snippet - params : " + parameters);
                        // Search runs only when q differs from the last query run. Repeated
                        // snippet requests with the same q only fetch results from the existing
                        // search.
                        if (kvParameters[KEY_QUERY] != clientSearchQuery)
                        {
                            client.Search(kvParameters[KEY_QUERY], false);
                            clientSearchQuery = kvParameters[KEY_QUERY];
                        }
                        results = client.GetResults(this.getEffectiveLimit(kvParameters, DEFAULT_VALUE_LIMIT));
                        total = client.GetResultCount();
                        if (results != null)
                        {

                            foreach (SQLiteFTSResult r in results)
                            {
                                // Each hit is stamped with this book's id before serialization.
                                r.epubId = bookId;
                            }
                        }
                        else
                        {
                            results = new List<SQLiteFTSResult>();
                        }
                    }
                    catch (Exception ex)
                    {
                        results = new List<SQLiteFTSResult>();
                        Trace.WriteLine(ex.Message);
                    }
                    // error_code is "1" whenever the count is zero, including when an exception
                    // left total at 0.
                    searchResult.error_code = (total > 0) ? "0" : "1";
                    searchResult.total = total;
                    searchResult.results = results;

                    responseContent = JsonConvert.SerializeObject(searchResult);
                }

            }

            e.SetReturnValue(true);
            e.Callback.Continue();
        }

        /// <summary>
        /// Splits "a=1&amp;b=x%20y" into {a: "1", b: "x y"}. Pieces without '=' or with an empty
        /// key or value, such as "c=", are dropped. For "k=a=b" only "a" is kept. A repeated key
        /// makes Add throw.
        /// </summary>
        private Dictionary<string, string> splitParameters(string parameters)
        {
            // Cut parameters
            var parameterList = parameters.Split('&');

            // Build result
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (var parameter in parameterList)
            {
                if (!parameter.Equals("") && parameter.Contains("="))
                {
                    var keyVal = parameter.Split('=');

                    if (!keyVal[0].Equals("") && !keyVal[1].Equals(""))
                    {
                        result.Add(keyVal[0], HttpUtility.UrlDecode(keyVal[1]));
                    }
                }
            }

            // return result
            return result;
        }

        /// <summary>
        /// The limit can lower the default but never raise it: limit=5 gives 5, limit=50 gives 10,
        /// and no limit gives 10. A non-numeric value makes Int32.Parse throw, which the callers'
        /// try blocks catch.
        /// </summary>
        private int getEffectiveLimit(Dictionary<string, string> parameters, int defaultLimit)
        {
            if (parameters.ContainsKey(KEY_LIMIT))
            {
                return Math.Min(Int32.Parse(parameters[KEY_LIMIT]), defaultLimit);
            }
            return defaultLimit;
        }

    }
}
