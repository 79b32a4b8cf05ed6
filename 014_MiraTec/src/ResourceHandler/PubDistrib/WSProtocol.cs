/*
 * Returns the part of the launch argument after "://" when the program was started with exactly
 * one argument. Otherwise the body is empty, and the status is always 200.
 */
using Chromium.Event;
using System;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSProtocol : PubDistribResourceHandler
    {
        public WSProtocol()
        {
            ProcessRequest += ProcessRequestHandler;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e) {
            responseContent = "";
            string[] args = Environment.GetCommandLineArgs();
            // GetCommandLineArgs puts the program path at index 0, so a length of 2 means exactly
            // one argument.
            if(args.Length == 2) {
                string argsData = args[1];
                int paramIndex = 3+argsData.IndexOf("://");
                if (paramIndex > 2)
                {
                    responseContent = argsData.Substring(paramIndex, argsData.Length - paramIndex);
                }
            }        
            responseStatusCode = 200;
            responseStatusText = "OK";
            e.SetReturnValue(true);
            e.Callback.Continue();
        }
    }
}
