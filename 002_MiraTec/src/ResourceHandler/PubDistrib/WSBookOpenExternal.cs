/*
 * Reads a JSON body and opens the value of its "url" key through OpenExternalFile, answering 204
 * only when that key was found.
 */
using System;
using Chromium;
using Chromium.Event;
using MiraTec.ResourceHandler.Epub;
using Newtonsoft.Json.Linq;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSBookOpenExternal : PubDistribResourceHandler
    {
        public WSBookOpenExternal()
        {
            ProcessRequest += new CfxProcessRequestEventHandler(ProcessRequestHandler);
        }

        public void ProcessRequestHandler(Object sender, CfxProcessRequestEventArgs e)
        {
            string postdata = ReadPostData(e.Request);

            if (postdata != null)
            {
                JObject jb = JObject.Parse(postdata);

                // Only the first "url" key is used; the break stops the scan. Without that key the
                // status stays at the base default.
                foreach (var itm in jb)
                {
                    if (itm.Key == "url")
                    {
                        OpenExternalFile oef = new OpenExternalFile((string)itm.Value.ToObject(typeof(string)));
                        oef.Open();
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
