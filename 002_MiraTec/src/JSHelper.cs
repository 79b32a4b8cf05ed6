/*
 * Pushes events from the host into the page shown in the embedded Chromium browser. A JSData is
 * serialized to JSON and queued with WinJS.Application.queueEvent. The static webBrowser must be
 * assigned before executeJS is called.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json;
using MiraTec.Model;
using MiraTec.Model.VO;
using System.Data.SQLite;
using System.Data.Common;
using System.Windows.Forms;

namespace MiraTec {
    public class JSDetailData {
        public string bookId = null;
        public int? progress = null;
        public string error = null;
        public string filepath;
        public string filename;
        public bool teacherEdition;
        public string parameters;
        public bool isAssociated;
        public bool offline = false;
        public bool fromProxy = false;
        /// <summary>
        /// Defaults to true, so every serialized event carries deleted: true unless the sender sets
        /// it.
        /// </summary>
        public bool deleted = true;
    }

    public class JSData {
        public string type;
        public JSDetailData detail = new JSDetailData();
    }

    public class JSHelper {
        public static ChromiumWebBrowser webBrowser { get; set; }
        public static void executeJS(JSData data) {
            string json = JsonConvert.SerializeObject(data);
            string command = "WinJS.Application.queueEvent(" + json + ");";
            webBrowser.ExecuteJavascript(command);
        }
    }
}
