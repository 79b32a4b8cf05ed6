using System;
using System.Collections.Generic;
using Chromium;
using Chromium.Event;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace MiraTec.ResourceHandler.PubDistrib
{
    /// <summary>
    /// GET returns the stored audio for an annotation. PUT saves audio sent as a JSON string to the
    /// path the database gives for that uid.
    /// </summary>
    class WSBookAnnotationAudioHandler : JDPResourceHandler
    {
        private int bytesDone;
        private byte[] buffer;
        private FileStream fileStream;
        private DatabaseHelper dbHelper;
        /// <summary>
        /// These defaults stay when the URL is too short, the method is neither GET nor PUT, or the
        /// GET file is missing.
        /// </summary>
        int responseStatusCode = 404;
        string responseStatusText = "Not Found";

        public WSBookAnnotationAudioHandler(DatabaseHelper databaseHelper ) {
            dbHelper = databaseHelper;
            ReadResponse += new CfxReadResponseEventHandler(ReadResponseHandler);
            GetResponseHeaders += new CfxGetResponseHeadersEventHandler(GetResponseHeadersHandler);
            ProcessRequest += new CfxProcessRequestEventHandler(ProcessRequestHandler);
        }

        private void ProcessRequestHandler(Object sender, CfxProcessRequestEventArgs e)
        {
            bytesDone = 0;
			// The URL must contain "/annotations/". Otherwise IndexOf gives -1 and Remove throws.
			string url = e.Request.Url.Remove(0,e.Request.Url.IndexOf("/annotations/"));
            // "/annotations/abc/audio" splits into "", "annotations", "abc", "audio", so split[2]
            // is the uid and at least four segments are needed.
            string[] split = url.Split(new[] { '/' });
            
            if (split.Length > 3)
            {
                string uid = split[2];
                string path = dbHelper.annotations.GetAudioFilepath(uid);
                if (e.Request.Method == "GET"){
                    if (File.Exists(path)){
                        // A file that cannot be opened (locked, access denied) keeps the 404.
                        try {
                            fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                            responseStatusCode = 200;
                            responseStatusText = "OK";
                        } catch (IOException) {
                        } catch (UnauthorizedAccessException) {
                        }
					}
				} else if (e.Request.Method == "PUT"){
					string content = ReadPostData(e.Request);
		            // The body must be a JSON string literal holding the base64 data.
		            string base64_String = JsonConvert.DeserializeObject<string>(content);
					dbHelper.annotations.SaveAudioFile(base64_String, path);
					responseStatusCode = 204;
					responseStatusText = "No Content";
				}
			}	
		
            e.SetReturnValue(true);
			e.Callback.Continue();
		}
		
		private void GetResponseHeadersHandler(Object sender, CfxGetResponseHeadersEventArgs e)
        {
			if (fileStream != null){
				e.ResponseLength = fileStream.Length;
			} else {
				// PUT and not-found responses carry no body.
				e.ResponseLength = 0;
			}
            e.Response.Status = responseStatusCode;
            e.Response.StatusText = responseStatusText;
		}

        private void ReadResponseHandler(Object sender, CfxReadResponseEventArgs e) {
			if (fileStream == null){
				e.SetReturnValue(false);
				return;
			}
			int toIO = (int)fileStream.Length - bytesDone;
			if (toIO > e.BytesToRead){
				toIO = e.BytesToRead;
			}
			if (buffer == null || buffer.Length < toIO){
				buffer = new byte[toIO];
			}
			fileStream.Read(buffer, 0, toIO);
			Marshal.Copy(buffer, 0, e.DataOut, toIO);
			e.BytesRead = toIO;
			bytesDone += toIO;
			e.SetReturnValue(true);
		}

        /// <summary>
        /// This class has no finalizer, so this is the only place fileStream is closed.
        /// </summary>
        public override void ResourceLoadComplete() {
			if (fileStream != null){
				fileStream.Close();
			}
			fileStream = null;
		}
    }
}
