/*
 * Takes a JSON object posted by the page and opens the value of its "url" key through
 * OpenExternalFile, answering 204. Only the first "url" key is acted on. A body without that key,
 * or no body at all, completes the request with the status the base class set.
 */
using Chromium.Event;
using MiraTec.ResourceHandler.Epub;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSBookOpenExternal : PubDistribResourceHandler
    {

        public WSBookOpenExternal()
        {
            ProcessRequest += ProcessRequestHandler;
        }

        /// <summary>
        /// Public so the demo handler can forward its /openExternal requests here with the same
        /// event arguments.
        /// </summary>
        public void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            String postData = ReadPostData(e.Request);
            if (postData != null)
            {
                var data = JObject.Parse(postData);

                foreach (var param in data)
                {
                    if (param.Key == "url")
                    {
                        var url = (string)param.Value.ToObject(typeof(string));
                        OpenExternalFile openExternalFile = new OpenExternalFile(url);
                        openExternalFile.Open();
                        responseStatusCode = 204;
                        responseStatusText = "No Content";
                        break;
                    }
                }

            }
            e.SetReturnValue(true);
            e.Callback.Continue();
        }
    }
}
