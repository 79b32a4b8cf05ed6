using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
namespace UserControls
{
    public class XRichTextBox : RichTextBox
    {
        [DllImport("user32.dll")]
        private static extern bool HideCaret(IntPtr hWnd);

        /// <summary>
        /// Every message is handled first, then the caret is hidden again so base processing cannot
        /// leave it showing.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            HideCaret(Handle);
        }
    }
}
