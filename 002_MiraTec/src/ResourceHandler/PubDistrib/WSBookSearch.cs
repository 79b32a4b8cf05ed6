/*
 * Answers three JSON endpoints chosen by substring of the URL. check.json reports whether search
 * is enabled and a non-empty search-1.db exists for the book. autocomplete.json and snippet.json
 * query that database through SQLiteFTSClient. The client, its book id and the last query are
 * static, so every instance shares one client. That client is rebuilt only when the book changes,
 * and a search is rerun only when the query text differs. Failures are traced and answered with
 * empty lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Chromium;
using Chromium.Event;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class SearchData
    {
        /// <summary>
        /// Base payload field; "0" unless a derived case sets it otherwise.
        /// </summary>
        public string error_code = "0";
    }

    class SearchCheckData : SearchData
    {
        public string id;
        /// <summary>
        /// Sent as the strings "true" or "false", not as JSON booleans.
        /// </summary>
        public string exist = "false";
    }

    class SearchSnippetData : SearchData
    {
        public IList<SearchWrapper.SQLiteFTSResult> results;
        public int total;
    }

    class WSBookSearch : PubDistribResourceHandler
    {
        private string bookId;

        public WSBookSearch(string bId)
        {
            bookId = bId;

            responseStatusCode = 200;
            responseStatusText = "OK";

            ProcessRequest += new CfxProcessRequestEventHandler(ProcessRequestHandler);
        }

        void ProcessRequestHandler(Object sender, CfxProcessRequestEventArgs e)
        {
            string parameters = "";
            int queryStringPosition = e.Request.Url.IndexOf('?');
            // A '?' as the last character leaves parameters empty, for example "check.json?"
            // yields "".
            if (queryStringPosition != -1 && queryStringPosition < e.Request.Url.Length - 1) {
                parameters = e.Request.Url.Substring(queryStringPosition + 1);
            }

            // The index lives at epubs/<bookId>/search-1.db under the epubs root folder.
            string dbPath = System.IO.Path.Combine(PathHelper.GetEpubsRootFolder(), "epubs/" + bookId + "/search-1.db");

            var splittedParameters = splitParameters(parameters);

            if (e.Request.Url.Contains("check.json"))
            {
                SearchCheckData data = new SearchCheckData();
                data.id = bookId;
                // Only a file of non-zero length counts as present, and only while
                // Config.SearchEnabled is on.
                if (Config.SearchEnabled && System.IO.File.Exists(dbPath) && (new System.IO.FileInfo(dbPath)).Length > 0)
                {
                    data.exist = "true";
                }
                responseContent = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            }
            else
            {
                // A change of book replaces the shared client and forgets the last query, so the
                // next snippet request always searches.
                if (client == null || bookId != clientBookId) {
                    client = new SearchWrapper.SQLiteFTSClient(dbPath);
                    clientBookId = bookId;
                    clientSearchQuery = null;
                }
                if (e.Request.Url.Contains("autocomplete.json"))
                {
                    // Clearing the cached query here forces a following snippet.json to call
                    // Search again, even with the same text.
                    clientSearchQuery = null;
                    IList<string> completions;
                    try
                    {
                        System.Diagnostics.Trace.WriteLine("Calling search : autocomplete - params : " + parameters);
                        // A request without q throws KeyNotFoundException from the dictionary,
                        // which the catch below turns into an empty list.
                        completions = client.GetAutoCompletion(splittedParameters[KEY_QUERY], getEffectiveLimit(splittedParameters, DEFAULT_VALUE_LIMIT));
                    }
                    catch (Exception err)
                    {
                        System.Diagnostics.Trace.WriteLine(err.Message);
                        completions = new List<string>();
                    }
                    
                    responseContent = Newtonsoft.Json.JsonConvert.SerializeObject(completions);
                }
                else if (e.Request.Url.Contains("snippet.json"))
                {
                    SearchSnippetData data = new SearchSnippetData();
                    int resultCount = 0;
                    IList<SearchWrapper.SQLiteFTSResult> results;
                    try
                    {
                        System.Diagnostics.Trace.WriteLine("Calling search : snippet - params : " + parameters);
                        // Search runs only for a new query text; otherwise GetResults reads from
                        // the search already held by the shared client.
                        if (splittedParameters[KEY_QUERY] != clientSearchQuery) {
                            client.Search(splittedParameters[KEY_QUERY], false);
                            clientSearchQuery = splittedParameters[KEY_QUERY];
                        }
                        results = client.GetResults(getEffectiveLimit(splittedParameters, DEFAULT_VALUE_LIMIT));
                        resultCount = client.GetResultCount();
                        if (results != null)
                        {
                            foreach (SearchWrapper.SQLiteFTSResult result in results)
                            {
                                // Each result is stamped with this book's id before serialization.
                                result.epubId = bookId;
                            }
                        }
                        else
                        {
                            results = new List<SearchWrapper.SQLiteFTSResult>();
                        }
                    }
                    catch (Exception err)
                    {
                        results = new List<SearchWrapper.SQLiteFTSResult>();
                        System.Diagnostics.Trace.WriteLine(err.Message);
                    }

                    // error_code is "1" whenever no result was counted, including after an
                    // exception, since resultCount stays 0.
                    data.error_code = resultCount > 0 ? "0" : "1";
                    data.total = resultCount;
                    data.results = results;
                    responseContent = Newtonsoft.Json.JsonConvert.SerializeObject(data);
                }
            }
            e.SetReturnValue(true);
            e.Callback.Continue();
        }

        /// <summary>
        /// Example: "q=a%20b&amp;limit=5&amp;x&amp;y=" gives q "a b" and limit "5"; "x" has no '='
        /// and "y=" has an empty value, so both are skipped. In "a=b=c" only "b" is kept as the
        /// value.
        /// </summary>
        private Dictionary<String, String> splitParameters(String parameters)
        {
            string[] splittedParameterArray = parameters.Split('&');

            Dictionary<String, String> splittedParameters = new Dictionary<string, string>();

            foreach (string parameter in splittedParameterArray)
            {
                if (!parameter.Equals("") && parameter.Contains("="))
                {
                    String[] tmp = parameter.Split('=');
                    if (!tmp[0].Equals("") && !tmp[1].Equals(""))
                    {
                        splittedParameters.Add(tmp[0], System.Web.HttpUtility.UrlDecode(tmp[1]));
                    }
                }
            }

            return splittedParameters;
        }

        private int getEffectiveLimit(Dictionary<string, string> parameters, int defaultLimit)
        {
            // The requested limit can only lower the default: limit=50 gives 10 and limit=3 gives
            // 3. A non-numeric value makes int.Parse throw inside the callers' try blocks.
            if (parameters.ContainsKey(KEY_LIMIT))
            {
                return Math.Min(int.Parse(parameters[KEY_LIMIT]), defaultLimit);
            }
            return defaultLimit;
        }

        /// <summary>
        /// Static, so shared by all WSBookSearch instances and requests.
        /// </summary>
        static SearchWrapper.SQLiteFTSClient client = null;
        static string clientBookId = null;
        static string clientSearchQuery = null;
        static string KEY_QUERY = "q";
        static string KEY_LIMIT = "limit";
        static int DEFAULT_VALUE_LIMIT = 10;

    }
}
