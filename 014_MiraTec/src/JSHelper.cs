using Newtonsoft.Json;
using Chromium.WebBrowser;

namespace MiraTec
{
	public class JSDetailData
	{
		public string bookId = null;
		public string error = null;

		public string filepath = null;
		public string filename = null;

		public int? progress = null;

		public bool teacherEdition = false;
		/// <summary>
		/// Defaults to true, so events that leave it unset report deleted as true.
		/// </summary>
		public bool deleted = true;

		public string parameters = null;
		public bool isAssociated = false;

        public bool offline = false;
	}

	public class JSData
	{
		public string type;
		public JSDetailData detail = new JSDetailData();
	}

	public class JSHelper
	{
		public static ChromiumWebBrowser webBrowser { get; set; }

		/// <summary>
		/// Queues data as an event in the page's WinJS application. webBrowser must be set first.
		/// The object is passed as a JSON literal, so its strings arrive escaped.
		/// </summary>
		public static void executeJS(JSData data)
		{
			string js = "WinJS.Application.queueEvent(" + JsonConvert.SerializeObject(data) + ");";
			
			webBrowser.ExecuteJavascript(js);
		}
	}
}
