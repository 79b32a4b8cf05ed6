using System.IO;
using System.Net;
using System.Windows.Forms;

namespace Iridium
{
    class HttpWebResponseCompatTest
    {
        public static void Test()
        {
            // Synchronous: the caller waits until the whole page is read.
            using (WebResponse response = WebRequest.Create("http://www.google.com").GetResponse())
            {
                using (Stream responseStream = response.GetResponseStream())
                {
                    string text = new StreamReader(responseStream).ReadToEnd();
                    // The count is of decoded characters, not bytes.
                    MessageBox.Show(string.Format("Read {0} characters from System.Net.HttpWebResponse.", text.Length));
                }
            }
        }


    }
}
