/*
 * Holds a counter and a list of book strings. The list starts empty, not null.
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
}
