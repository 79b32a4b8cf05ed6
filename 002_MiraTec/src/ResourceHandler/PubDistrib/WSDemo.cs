/*
 * Serves canned answers in demo mode, where the factory sends every request here, and installs the
 * bundled demo book on the local disk. The request handler matches the URL by substring and fills
 * responseContent. Any matched answer becomes 200, and unmatched URLs keep the 404 default with an
 * empty body. importEpub extracts an epub archive on a background worker into the demo book
 * folder, reporting start, progress and result to the page through JSHelper. The /user answer
 * marks the demo book as downloaded once that folder exists, and copyDemoCover puts the bundled
 * cover image in place.
 */
using Chromium;
using Chromium.Event;
using Ionic.Zip;
using MiraTec.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSDemo : PubDistribResourceHandler
    {

        #region Demo Vo for callback
        
        /// <summary>
        /// Serialized by JsonConvert with its public field names as JSON keys; it holds exactly one
        /// demo book.
        /// </summary>
        public class DemoUserVO
        {

            public String username = "demo";
            
            public String password = "demo";
            
            public String firstname = "user";
            
            public String lastname = "demo";
            
            public String email = "userdemo@demo.example";

            public List<DemoBookVO> books = new List<DemoBookVO>();

            public DemoUserVO()
            {
                this.books = new List<DemoBookVO>();
                this.books.Add(new DemoBookVO());
            }
        }

        public class DemoBookVO
        {
            public String id = "demobook";
            public String title = "Demo book";
            public String updated_at = "2016-01-01T00:00:00+0100";
            public String url_download = "http://www.demo.example";
            public String url_cover = "/epubs/jouvejdpdemobook/cover.jpg";
            public String url_prefix = "/epubs/jouvejdpdemobook/epub";
            public long? number_downloads_limit = 100L;
            public long? number_downloads = 0L;
            public bool userbook_is_associated = true;
            public string expired_at;
            public bool @public;
            public IDictionary<string, List<String>> metadatas;
            public string download_date;
            public string userbook_last_open_date;
            public string userbook_last_open_page;
            public bool mode_offline;
        }
        #endregion

        public WSDemo()
        {
            ProcessRequest += ProcessRequestHandler;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            // Tested before "/user"; the order of the tests decides which canned answer a URL
            // matching several of them gets.
            if (e.Request.Url.Contains("/editorId"))
            {
                this.responseContent = "\"demoeditorid\"";
            }
            else if (e.Request.Url.Contains("/user"))
            {
                DemoUserVO demoUser = new DemoUserVO();
                // The demo book counts as downloaded only when its extracted folder exists;
                // download_date then copies updated_at.
                if(Directory.Exists(Path.Combine(PathHelper.GetEpubsRootFolder(), "epubs/jouvejdpdemobook/epub")))
                {
                    demoUser.books[0].download_date = demoUser.books[0].updated_at;
                }
                this.responseContent = JsonConvert.SerializeObject(demoUser);
            }
            else if (e.Request.Url.Contains("/metadatas"))
            {
                this.responseContent = "[]";
            }
            else if (e.Request.Url.Contains("/ads"))
            {
                this.responseContent = "{\"last_modified\":null,\"ads\":[]}";
            }
            else if (e.Request.Url.Contains("/openExternal"))
            {
                // The 204 status is set on this handler, but the work is handed to a
                // WSBookOpenExternal created here. This method returns without calling
                // SetReturnValue or Continue itself.
                this.responseStatusCode = 204;
                this.responseStatusText = "No Content";

                WSBookOpenExternal wsOpenWeb = new WSBookOpenExternal();
                wsOpenWeb.ProcessRequestHandler(sender, e);
                return;
            }
            else if (e.Request.Url.Contains("/preferences") && e.Request.Method == "GET")
            {
                this.responseContent = "{\"tutorial_viewed-reader-teacher-demo\":\"true\",\"tutorial_viewed-reader-student-demo\":\"true\"}";
            }

            // Any branch that set content turns into 200 OK. A /preferences request with a method
            // other than GET, or an unknown URL, stays 404.
            if (this.responseContent != null)
            {
                this.responseStatusCode = 200;
                this.responseStatusText = "OK";
            }

            e.SetReturnValue(true);
            e.Callback.Continue();
        }

        /// <summary>
        /// Reports DOWNLOAD_STARTED right away, empties the demo folder and then extracts in the
        /// background; this method returns before extraction ends.
        /// </summary>
        public static void importEpub(string epubFile)
        {
            JSData data = new JSData
            {
                type = "DOWNLOAD_STARTED",
                detail = { bookId = "demobook" }
            };

            JSHelper.executeJS(data);

            string epubFolder = Path.Combine(PathHelper.GetEpubsRootFolder(), "epubs/jouvejdpdemobook/epub");

            // A folder that cannot be deleted is only logged; extraction then overwrites the
            // existing files in place.
            try
            {
                if (Directory.Exists(epubFolder))
                {
                    Directory.Delete(epubFolder, true);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Error removing folder epub : " + e.Message);
            }

            Directory.CreateDirectory(epubFolder);

            BackgroundWorker bw = new BackgroundWorker();
            bw.RunWorkerCompleted += ExtractEpubCompleted;
            bw.DoWork += (o, ev) =>
            {
                using (ZipFile zip = ZipFile.Read(epubFile))
                {
                    int i = 0;
                    int lastProgress = 0;
                    foreach (ZipEntry entry in zip)
                    {
                        // Progress is the integer percentage of entries already extracted and is
                        // sent only when it changes. With 3 entries the values are 0, 33 and 66. 0
                        // is never sent because lastProgress starts at 0, and 100 is never reached
                        // here. An empty archive skips the loop, so there is no division by a
                        // zip.Count of 0.
                        int progress = (100 * i++) / zip.Count;
                        if (lastProgress != progress)
                        {
                            lastProgress = progress;
                            data = new JSData
                            {
                                type = "DOWNLOAD_PROGRESS",
                                detail = { bookId = "demobook", progress = lastProgress }
                            };
                            JSHelper.executeJS(data);
                        }
                        entry.Extract(epubFolder, ExtractExistingFileAction.OverwriteSilently);
                    }
                }
            };
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Runs even when extraction threw; then DOWNLOAD_FAILED is reported in place of success and OPEN_EPUB.
        /// </summary>
        private static void ExtractEpubCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Trace.WriteLine("Error extracting epub : " + e.Error.Message);
                JSHelper.executeJS(new JSData { type = "DOWNLOAD_FAILED", detail = { bookId = "demobook", error = "Error" } });
                return;
            }
            JSData data = new JSData
            {
                type = "DOWNLOAD_SUCCESS",
                detail = { bookId = "demobook" }
            };

            JSHelper.executeJS(data);

            // The same data object, still carrying the book id, is sent again as OPEN_EPUB right
            // after DOWNLOAD_SUCCESS.
            data.type = "OPEN_EPUB";
            JSHelper.executeJS(data);
        }

        public static void copyDemoCover()
        {
            // Does nothing outside demo mode or when the cover already exists. The source is
            // assets/cover.jpg in the folder of the executing assembly.
            if (!Settings.Default.ModeDemo) return;

            string coverPath = Path.Combine(PathHelper.GetEpubsRootFolder(), "epubs/jouvejdpdemobook/cover.jpg");

            if (!File.Exists(coverPath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(coverPath));
                string coverSource = Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString(), "assets/cover.jpg");
                File.Copy(coverSource, coverPath);
            }
        }

    }
}
