using System.Windows.Forms;

namespace DorraRel.Controls
{
    public partial class ListViewPlus
    {
        /// <summary>
        /// One column of the list: the label drawn as its header, the splitter after it and the
        /// inner list's column.
        /// </summary>
        internal class Header
        {
            internal ExtLabel Label;
            internal Splitter Splitter;
            internal ColumnHeader ColumnHeader;

            internal Header(ExtLabel label, Splitter splitter, ColumnHeader columnHeader)
            {
                Label = label;
                Splitter = splitter;
                ColumnHeader = columnHeader;
            }
        }
    }
}
