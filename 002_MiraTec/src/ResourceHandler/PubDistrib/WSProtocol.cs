/*
 * Returns the part after "://" of the app's single command-line argument, or an empty body, always
 * with 200.
 */
using System;
using Chromium;
using Chromium.Event;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSProtocol: PubDistribResourceHandler
    {
        public WSProtocol()
        {
            this.ProcessRequest += ProcessRequestHandler;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            this.responseContent = "";

            string[] args = Environment.GetCommandLineArgs();
            // Element 0 is the program itself, so a length of 2 means exactly one argument.
            if (args.Length == 2)
            {
                string argStr = args[1];
                int index = argStr.IndexOf("://") + 3;
                if (index > 2)
                {
                    this.responseContent = argStr.Substring(index, argStr.Length - index);
                }
            }

            this.responseStatusCode = 200;
            this.responseStatusText = "OK";
            e.SetReturnValue(true);
            e.Callback.Continue();
        }
    }
}
