using System.Net;

namespace MiraTec
{
	/// <summary>
	/// State handed to ThreadPool.RegisterWaitForSingleObject with a pending request, so that the
	/// timeout callback can abort it.
	/// </summary>
	public class RequestState
	{
		public HttpWebRequest Request { get; set; }
	}
}
