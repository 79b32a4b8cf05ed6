// Stand-in for the CCWin skin control library (not served): the skinned controls 009's forms declare,
// as plain WinForms controls without the skin.
using System.Windows.Forms;

namespace CCWin.SkinControl
{
    public class SkinTextBox : TextBox
    {
    }

    public class SkinRadioButton : RadioButton
    {
    }

    public class SkinComboBox : ComboBox
    {
    }

    public class SkinButton : Button
    {
    }

    public class SkinLabel : Label
    {
    }
}
