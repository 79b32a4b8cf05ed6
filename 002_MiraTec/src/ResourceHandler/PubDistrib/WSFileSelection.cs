/*
 * Lets the page ask the user to pick a file. The request itself is answered at once with an empty
 * 204. When the headers are requested, a background worker moves onto the main form's UI thread to
 * show an open-file dialog. A confirmed choice is sent to the page as a FILE_SELECTED event
 * carrying the file path; a cancelled dialog sends nothing.
 */
using Chromium;
using Chromium.Event;
using System.Windows.Forms;
using System.ComponentModel;
using Newtonsoft.Json;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSFileSelection : GARDEVELResourceHandler
    {
        private Form form;

        public WSFileSelection(Form mainForm)
        {
            this.form = mainForm;
            this.ProcessRequest += ProcessRequestHandler;
            this.GetResponseHeaders += GetResponseHeadersHandler;
            this.ReadResponse += ReadResponseHandler;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            e.SetReturnValue(true);
            e.Callback.Continue();
        }

        private void GetResponseHeadersHandler(object sender, CfxGetResponseHeadersEventArgs e)
        {
            e.ResponseLength = 0;
            e.Response.Status = 204;
            e.Response.StatusText = "No Content";

            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (o, ev) =>
                {
                    // Form.Invoke runs the dialog on the UI thread and blocks the worker until the
                    // dialog closes, while GetResponseHeadersHandler itself has already returned
                    // without waiting.
                    form.Invoke((MethodInvoker)delegate
                    {
                        OpenFileDialog fileDialog = new OpenFileDialog
                        {
                             Title = Locale.Resource.file_selection_title
                        };
                        
                        if (fileDialog.ShowDialog() == DialogResult.OK)
                        {
                            JSData data = new JSData { type = "FILE_SELECTED", detail = { filepath = fileDialog.FileName } };
                            JSHelper.executeJS(data);
                        }
                    });
                };
            bw.RunWorkerAsync();
        }

        private void ReadResponseHandler(object sender, CfxReadResponseEventArgs e)
        {
            e.SetReturnValue(true);
        }
    }
}
