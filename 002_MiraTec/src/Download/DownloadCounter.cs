/*
 * Plain data holders: a request with a counter and a list of book strings, and a response with a
 * status flag and a code that defaults to 200.
 */
using System.Collections.Generic;

namespace MiraTec.Download
{
    public class DownloadCounterRequestData
    {
        public int counter;
        public List<string> books;

        public DownloadCounterRequestData()
        {
            this.books = new List<string>();
        }
    }

    public class DownloadCounterResponseData
    {
        public bool status;
        public int code = 200;

        public DownloadCounterResponseData()
        {
        }
    }
}
