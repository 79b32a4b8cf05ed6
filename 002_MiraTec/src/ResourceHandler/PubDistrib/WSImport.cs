/*
 * Answers with the result of the import manager's check as a 200 response, and starts the next
 * pending import from the ResourceLoadComplete override rather than while answering.
 */
using Chromium;
using Chromium.Event;
using MiraTec.Download;
using MiraTec.Model;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSImport : PubDistribResourceHandler
    {
        private JDPImportManager importManager;

        public WSImport(DatabaseHelper db)
        {
            this.importManager = new JDPImportManager(db);
            this.ProcessRequest += ProcessRequestHandler;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            // Always 200, even when the check returns null and the body is empty.
            this.responseContent = importManager.CheckImport();
            this.responseStatusCode = 200;
            this.responseStatusText = "OK";
            e.SetReturnValue(true);
            e.Callback.Continue();
        }
        
        public override void ResourceLoadComplete()
        {
            importManager.StartNextImport();
            
        }
    }
}
