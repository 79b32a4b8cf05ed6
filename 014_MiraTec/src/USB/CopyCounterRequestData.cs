/*
 * Carries an integer counter and a list of book strings; the constructor starts the list empty
 * rather than null.
 */
using System.Data.SQLite;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections.Generic;
using MiraTec.USB;

namespace MiraTec.USB
{
    public class CopyCounterRequestData
    {
        public int counter;
        public List<string> books;

        public CopyCounterRequestData()
        {
            books = new List<string>();
        }
    }
}
