using System.Windows.Forms;

namespace DorraRel.Controls
{
    /// <summary>
    /// Invalidates the whole tree after the native control has handled a scroll or wheel message.
    /// The next paint then redraws everything, not just the area the scroll exposed.
    /// </summary>
    class ExtTreeView : TreeView
    {
        private const int WM_HSCROLL = 0x0114;
        private const int WM_VSCROLL = 0x0115;
        private const int WM_MOUSEWHEEL = 0x020A;

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            switch (m.Msg)
            {
                case WM_HSCROLL:
                    {
                        this.Invalidate();
                        break;
                    }
                case WM_VSCROLL:
                    {
                        this.Invalidate();
                        break;
                    }
                case WM_MOUSEWHEEL:
                    {
                        this.Invalidate();
                        break;
                    }
            }
        }
    }
}
