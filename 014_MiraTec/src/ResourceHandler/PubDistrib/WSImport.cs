/*
 * Returns GARDEVELImportManager.CheckImport as a 200 body on every request. When the base class
 * reports ResourceLoadComplete, it calls StartNextImport on the same manager.
 */
using Chromium.Event;
using MiraTec.Download;
using MiraTec.ResourceHandler;
using MiraTec.ResourceHandler.PubDistrib;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSImport : PubDistribResourceHandler
    {
        private GARDEVELImportManager importManager;

        public WSImport(DatabaseHelper db)
        {
            importManager = new GARDEVELImportManager(db);
            ProcessRequest += ProcessRequestHandler;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {      
            responseContent = importManager.CheckImport();          
            responseStatusCode = 200;
            responseStatusText = "OK";
            e.SetReturnValue(true);
            e.Callback.Continue();
        }

        public override void ResourceLoadComplete()
        {
            importManager.StartNextImport();
        }
    }
}
