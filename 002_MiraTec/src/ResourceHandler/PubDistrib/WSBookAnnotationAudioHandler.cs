/*
 * Serves and stores the audio file of an annotation, named by the URL segment after
 * "/annotations/" and resolved through dbHelper.annotations.GetAudioFilepath. A GET opens that
 * file in ProcessRequest; GetResponseHeaders then reports its length and status, and ReadResponse
 * copies it to CEF in chunks. A PUT decodes a JSON string body, saves it with SaveAudioFile and
 * answers 204. The status stays 404 unless one of these succeeds, and ResourceLoadComplete closes
 * the stream.
 */
using Chromium;
using Chromium.Event;

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using Newtonsoft.Json;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSBookAnnotationAudioHandler : GARDEVELResourceHandler
    {
        public WSBookAnnotationAudioHandler(DatabaseHelper databaseHelper)
        {
            dbHelper = databaseHelper;

            ReadResponse += new CfxReadResponseEventHandler(ReadResponseHandler);
            GetResponseHeaders += new CfxGetResponseHeadersEventHandler(GetResponseHeadersHandler);
            ProcessRequest += new CfxProcessRequestEventHandler(ProcessRequestHandler);
        }

        void ProcessRequestHandler(Object sender, CfxProcessRequestEventArgs e)
        {
            bytesDone = 0; // reset current bytes

            // Example: ".../annotations/a%20b.mp3/audio" becomes "/annotations/a%20b.mp3/audio",
            // which splits into "", "annotations", "a%20b.mp3", "audio"; more than three segments
            // are required, so a segment must follow the file name.
            string[] split = e.Request.Url.Remove(0, e.Request.Url.IndexOf("/annotations/")).Split('/');

            if (split.Length > 3)
            {
                string filename = Uri.UnescapeDataString(split[2]);
                string audioFilepath = dbHelper.annotations.GetAudioFilepath(filename);

                if (e.Request.Method == "GET")
                {
                    if (System.IO.File.Exists(audioFilepath))
                    {
                        // A file that cannot be opened (locked, access denied) keeps the 404.
                        try
                        {
                            fileStream = new FileStream(audioFilepath, FileMode.Open, FileAccess.Read);
                            responseStatusCode = 200;
                            responseStatusText = "OK";
                        }
                        catch (IOException) { }
                        catch (UnauthorizedAccessException) { }
                    }
                }
                else if (e.Request.Method == "PUT")
                {
                    // The body is a JSON string literal, so it is deserialized to the raw string
                    // before being handed to SaveAudioFile.
                    String encodedData = JsonConvert.DeserializeObject<String>(ReadPostData(e.Request));
                    dbHelper.annotations.SaveAudioFile(encodedData, audioFilepath);
                    responseStatusCode = 204;
                    responseStatusText = "No Content";
                }
            }

            // The request is always accepted; the outcome is carried only by the status fields
            // read later in GetResponseHeadersHandler.
            e.SetReturnValue(true);
            e.Callback.Continue();
        }

        void GetResponseHeadersHandler(Object sender, CfxGetResponseHeadersEventArgs e)
        {
            if (fileStream != null)
            {
                // The length comes from the open stream; without one (404 or PUT) the body is
                // empty.
                e.ResponseLength = fileStream.Length;
            }
            else
            {
                e.ResponseLength = 0;
            }

            e.Response.Status = responseStatusCode;
            e.Response.StatusText = responseStatusText;
        }

        void ReadResponseHandler(Object sender, CfxReadResponseEventArgs e)
        {
            if (fileStream == null)
            {
                e.SetReturnValue(false);
                return;
            }

            // Each call sends what is left, capped at what CEF asks for; for example, a 10000-byte
            // file with BytesToRead 4096 goes out as 4096, 4096 and 1808 bytes.
            int numBytes = (int)fileStream.Length - bytesDone;
            if (numBytes > e.BytesToRead)
                numBytes = e.BytesToRead;

            // The buffer is kept across calls and only reallocated when a larger chunk is needed.
            if (buffer == null || buffer.Length < numBytes)
                buffer = new byte[numBytes];

            fileStream.Read(buffer, 0, numBytes);

            Marshal.Copy(buffer, 0, e.DataOut, numBytes);
            e.BytesRead = numBytes;
            bytesDone += numBytes;

            e.SetReturnValue(true);
        }

        public override void ResourceLoadComplete()
        {
            // Nulling the stream makes any later ReadResponse return false and GetResponseHeaders
            // report length 0.
            if (fileStream != null)
                fileStream.Close();

            fileStream = null;
        }

        private int bytesDone; // number of bytes of the current file that are already written
        private byte[] buffer; // buffer to be handed to cef
        private FileStream fileStream;

        private DatabaseHelper dbHelper;

        /// <summary>
        /// Default status, kept when the URL is too short, the method is neither GET nor PUT, or
        /// the file is missing or cannot be opened.
        /// </summary>
        private int responseStatusCode = 404;
        private string responseStatusText = "Not Found";
    }
}
