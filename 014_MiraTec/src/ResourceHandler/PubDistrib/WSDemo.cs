/*
 * Stands in for the remote service in demo mode. The handler matches fixed URL fragments and
 * returns canned JSON for the editor id, the user profile, metadata, ads and preferences, and
 * forwards /openExternal to WSBookOpenExternal. The static helpers install the bundled demo book.
 * importEpub clears and recreates its epub folder, then extracts the archive on a BackgroundWorker
 * while sending progress events to the page through JSHelper. ExtractEpubCompleted reports failure
 * or success and then asks the page to open the book. copyDemoCover places the bundled cover
 * beside the book in demo mode. DemoBookVO and DemoUserVO are the serialized shapes of the fake
 * profile.
 */
using Chromium.Event;
using MiraTec.ResourceHandler;
using MiraTec.ResourceHandler.PubDistrib;
using MiraTec.Properties;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using Ionic.Zip;
using System.Reflection;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSDemo : PubDistribResourceHandler
    {
        public WSDemo()
        {
            ProcessRequest += ProcessRequestHandler;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            
            // Fragments are tested in order with Contains, so a URL holding several takes the
            // first match. An unmatched URL keeps the base class's status and an empty body.
            if (e.Request.Url.Contains("/editorId")) {
                responseContent = "\"demoeditorid\"";                
            } else if (e.Request.Url.Contains("/user")) {
                DemoUserVO demoUser = new DemoUserVO();
                // download_date is copied from updated_at only once the epub folder exists. Until
                // then it serializes as null.
                if (Directory.Exists(Path.Combine(PathHelper.GetEpubsRootFolder(), "epubs/jouvejdpdemobook/epub")))
                {
                    demoUser.books[0].download_date = demoUser.books[0].updated_at;
                }
                responseContent = JsonConvert.SerializeObject(demoUser);
            } else if (e.Request.Url.Contains("/metadatas")) {
                responseContent = "[]";
            } else if (e.Request.Url.Contains("/ads")) {
                responseContent = "{\"last_modified\":null,\"ads\":[]}"; 
            } else if (e.Request.Url.Contains("/openExternal")) {
                // The forwarded handler sets its own status and calls SetReturnValue and Continue,
                // so this branch returns before the shared tail, which would otherwise complete
                // the request a second time.
                responseStatusCode = 204;
                responseStatusText = "No Content";
                WSBookOpenExternal obj = new WSBookOpenExternal();
                obj.ProcessRequestHandler(sender, e);
                return;
            } else if (e.Request.Url.Contains("/preferences") && e.Request.Method == "GET") {
                responseContent = "{\"tutorial_viewed-reader-teacher-demo\":\"true\",\"tutorial_viewed-reader-student-demo\":\"true\"}";
            }
            
            if (responseContent != null) {
                responseStatusCode = 200;
                responseStatusText = "OK";
            }
            e.SetReturnValue(true);
            e.Callback.Continue();
        }

        public static void importEpub(string epubFile) {
            // The page receives DOWNLOAD_STARTED before the old folder is removed.
            JSHelper.executeJS(new JSData { type = "DOWNLOAD_STARTED", detail = { bookId = "demobook" } });
            // Retrieve epub folder path
            String epubFolder = Path.Combine(PathHelper.GetEpubsRootFolder(), "epubs/jouvejdpdemobook/epub");

            // Remove epub sub folder
            try
            {
                // A failed delete is only logged. Extraction then overwrites whatever files
                // remain.
                if (Directory.Exists(epubFolder))
                {
                    Directory.Delete(epubFolder, true);
                }
            }
            catch(Exception e)
            {
                Trace.WriteLine("Error removing folder epub : " + e.Message);
            }

            // Create it
            Directory.CreateDirectory(epubFolder);

            BackgroundWorker bw = new BackgroundWorker();

            // what to do in the background thread
            bw.DoWork += new DoWorkEventHandler(
            delegate(object o, DoWorkEventArgs evt)
            {
                // Extract epub
                using (ZipFile zip = ZipFile.Read(epubFile))
                {
                    // Progress is 100*i/count with integer division, taken before each entry is
                    // extracted. With 200 entries it goes 0, 0, 1, and so on. An event is sent
                    // only when the whole percent changes, so 0 and 100 are never sent from here.
                    int i = 0;
                    int oldPercent = 0;
                    foreach (ZipEntry e in zip)
                    {
                        int percent = 100 * i / zip.Count;
                        // Report progression
                        if (oldPercent != percent)
                        {
                            oldPercent = percent;
                            JSHelper.executeJS(new JSData { type = "DOWNLOAD_PROGRESS", detail = { bookId = "demobook", progress = oldPercent } });
                        }
                        i++;
                        // So we can control which action to take, if an entry already exists in the file system. 
                        e.Extract(epubFolder, ExtractExistingFileAction.OverwriteSilently);
                    }
                }               
            });

            // what to do when worker completes its task (notify the user)
            bw.RunWorkerCompleted += ExtractEpubCompleted;

            // kick off asynchronous execution of the code in bw.DoWork
            bw.RunWorkerAsync();            
        }

        private static void ExtractEpubCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown while reading or extracting in DoWork arrives here as e.Error.
            // It is logged and reported to the page as DOWNLOAD_FAILED.
            if (e.Error != null)
            {
                Trace.WriteLine("Error extracting epub : " + e.Error.Message);
                JSHelper.executeJS(new JSData { type = "DOWNLOAD_FAILED", detail = { bookId = "demobook", error = "Error" } });
                return;
            }
            // The same JSData object is sent twice: first as DOWNLOAD_SUCCESS, then retyped as
            // OPEN_EPUB with the same book id.
            JSData data = new JSData();
            data.type = "DOWNLOAD_SUCCESS";
            data.detail.bookId = "demobook";
            JSHelper.executeJS(data);
            data.type = "OPEN_EPUB";
            JSHelper.executeJS(data);
        }

        public static void copyDemoCover()
        {
            // Outside demo mode nothing is copied.
            if (!Settings.Default.ModeDemo)
            {
                return;
            }

            string targetCoverPath = Path.Combine(PathHelper.GetEpubsRootFolder(), "epubs/jouvejdpdemobook/cover.jpg");
            // The copy happens only while the target cover is missing. An existing file is left as
            // it is.
            if (!File.Exists(targetCoverPath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(targetCoverPath));
                // The source is assets/cover.jpg in the folder holding the running assembly.
                string sourceCoverPath = Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString(), "assets/cover.jpg");
                File.Copy(sourceCoverPath, targetCoverPath);
            }
        }

        /// <summary>
        /// Field names become the JSON keys written by JsonConvert. public carries an @ because it
        /// is a C# keyword.
        /// </summary>
        public class DemoBookVO
        {
            public string id = "demobook";
            public string title = "Demo book";
            public string updated_at = "2016-01-01T00:00:00+0100";
            public string expired_at;
            public string url_download = "http://www.publisher.example";
            public Int64? number_downloads_limit = 100;
            public Int64? number_downloads = 0;
            public bool @public;
            public IDictionary<string, List<string>> metadatas;
            public string url_cover = "/epubs/jouvejdpdemobook/cover.jpg";
            public string url_prefix = "/epubs/jouvejdpdemobook/epub";
            public string download_date;
            public string userbook_last_open_date;
            public string userbook_last_open_page;
            public bool userbook_is_associated = true;
        }

        public class DemoUserVO
        {
            public string username = "demo";
            public string password = "demo";
            public string firstname = "user";
            public string lastname = "demo";
            public string email = "userdemo@publisher.example";
            public List<DemoBookVO> books = new List<DemoBookVO>();

            /// <summary>
            /// Replaces the initial list with one that holds exactly one default book, which the
            /// handler reaches as books[0].
            /// </summary>
            public DemoUserVO()
            {
                books = new List<DemoBookVO>();
                books.Add(new DemoBookVO());
            }
        }
    }
}
