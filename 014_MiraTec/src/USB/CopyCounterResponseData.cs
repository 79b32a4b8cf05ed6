using System.Data.SQLite;
using System.Windows.Forms;
using System.Xml.Serialization;
using MiraTec.USB;

namespace MiraTec.USB
{
    public class CopyCounterResponseData
    {
        public bool status;
        public int code = 200; //http request code : 200 - sucess, others for errors
    }
}
