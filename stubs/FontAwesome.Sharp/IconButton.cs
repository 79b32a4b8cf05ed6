// Stand-in for FontAwesome.Sharp (not served): an IconButton is a plain button without the icon font.
using System.Windows.Forms;

namespace FontAwesome.Sharp
{
    public class IconButton : Button
    {
    }
}
