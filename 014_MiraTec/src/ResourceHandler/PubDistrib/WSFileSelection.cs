/*
 * Lets the page ask for a local file. The request completes at once with an empty 204. While the
 * headers are prepared, a BackgroundWorker hands off to the main form's UI thread to show an
 * open-file dialog. If the user confirms, the chosen path goes to the page as a FILE_SELECTED
 * event through JSHelper, and cancelling sends nothing. The HTTP reply never carries the path.
 */
using Chromium.Event;
using MiraTec.Locale;
using System.ComponentModel;
using System.Windows.Forms;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSFileSelection : GARDEVELResourceHandler
    {
        private Form form;

        public WSFileSelection(Form mainForm)
        {
            form = mainForm;
            ProcessRequest += ProcessRequestHandler;
            GetResponseHeaders += GetResponseHeadersHandler;
            ReadResponse += ReadResponseHandler;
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
            
            // what to do in the background thread
            bw.DoWork += new DoWorkEventHandler(
            delegate(object o, DoWorkEventArgs evt)
            {
                // Form.Invoke runs the dialog on the form's UI thread, where WinForms dialogs must
                // run, and blocks the worker until the dialog closes.
                form.Invoke(new MethodInvoker(delegate()
                {
                    OpenFileDialog openFileDialog1 = new OpenFileDialog();
                    openFileDialog1.Title = Resource.file_selection_title;
                    if (openFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        JSHelper.executeJS(new JSData { type = "FILE_SELECTED", detail = { filepath = openFileDialog1.FileName } });
                    }
                }));                
            });

            // kick off asynchronous execution of the code in bw.DoWork
            bw.RunWorkerAsync();
        }

        private void ReadResponseHandler(object sender, CfxReadResponseEventArgs e)
        {
            e.SetReturnValue(true);
        }
    }
}
