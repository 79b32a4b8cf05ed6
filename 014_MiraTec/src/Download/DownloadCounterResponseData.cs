/*
 * Holds a status flag and a code that defaults to 200.
 */
namespace MiraTec.Download
{
    public class DownloadCounterResponseData
    {
        public bool status;
        public int code = 200;

        public DownloadCounterResponseData() { }
    }
}
