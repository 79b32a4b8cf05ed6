using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace DorraRel.Controls
{
    /// <summary>
    /// A ListView that owner-draws rows and reports its horizontal scroll position through
    /// onScroll, so a separate header strip can follow it.
    /// </summary>
    class ExtListView : ListView
    {
        #region Call Backs
        public event ScrollEventHandler onScroll;
        #endregion 

        #region Variables
        /// <summary>
        /// These are decimal forms of the Win32 ids: 276 = 0x0114, 522 = 0x020A, 256 = 0x0100.
        /// </summary>
        private const int WM_HSCROLL = 276;
        private const int WM_MOUSEWHEEL = 522;
        private const int WM_KEYDOWN = 256;
        private const int SB_HORZ = 0;
        #endregion 

        #region Color Properties

        private Color m_SelectedTextColour = Color.FromArgb(255, 255, 255);
        private Color m_SelectedBackColour = Color.FromArgb(152, 16, 16);
        private Color m_SelectedBorderColour = Color.FromArgb(255, 0, 0);
        private Color m_HeaderAndListSeperatorColour = Color.FromArgb(40, 119, 240);

        public Color SelectedTextColour
        {
            get { return m_SelectedTextColour; }
            set { m_SelectedTextColour = value; }
        }
        public Color SelectedBackColour
        {
            get { return m_SelectedBackColour; }
            set { m_SelectedBackColour = value; }
        }
        public Color SelectedBorderColour
        {
            get { return m_SelectedBorderColour; }
            set { m_SelectedBorderColour = value; }
        }
        public Color HeaderAndListSeperatorColour
        {
            get { return m_HeaderAndListSeperatorColour; }
            set { m_HeaderAndListSeperatorColour = value; }
        }
        /// <summary>
        /// Reading Handle creates the native window if it does not exist yet.
        /// </summary>
        public int ScrollPosition
        { get { return NativeMethods.GetScrollPos(this.Handle, SB_HORZ); } }
        #endregion 

        #region Call Backs

        public ExtListView()
        {
            // OwnerDraw must be true for OnDrawItem and OnDrawSubItem to be called.
            OwnerDraw = true;
        }
        #region WndProc Scrolling

        protected override void WndProc(ref Message m)
        {
            // The base runs first, so GetScrollPos reads the position after the scroll has been
            // applied.
            base.WndProc(ref m);

            switch (m.Msg)
            {
                case WM_HSCROLL:
                    {
                        // The event type is fixed. ListViewPlus reads only NewValue.
                        ScrollEventArgs sEventArgs = new ScrollEventArgs(ScrollEventType.EndScroll, NativeMethods.GetScrollPos(this.Handle, SB_HORZ));
                        // onScroll is raised without a null check, so a handler must be attached
                        // before the control gets scroll or key messages. ListViewPlus attaches
                        // one in its constructor.
                        onScroll(this, sEventArgs);
                        break;
                    }
                case WM_MOUSEWHEEL:
                    {
                        ScrollEventArgs sEventArgs = new ScrollEventArgs(ScrollEventType.EndScroll, NativeMethods.GetScrollPos(this.Handle, SB_HORZ));
                        onScroll(this, sEventArgs);
                        break;
                    }
                case WM_KEYDOWN:
                    {
                        // Keys that can move the view also report the position. ListViewPlus
                        // ignores the event type, so the types carry no meaning there.
                        switch (m.WParam.ToInt32())
                        {
                            case (int)Keys.Right:
                                {
                                    onScroll(this, new ScrollEventArgs(ScrollEventType.SmallDecrement, NativeMethods.GetScrollPos(this.Handle, SB_HORZ)));
                                    break;
                                }
                            case (int)Keys.Left:
                                {
                                    onScroll(this, new ScrollEventArgs(ScrollEventType.SmallIncrement, NativeMethods.GetScrollPos(this.Handle, SB_HORZ)));
                                    break;
                                }
                            case (int)Keys.PageDown:
                                {
                                    onScroll(this, new ScrollEventArgs(ScrollEventType.LargeDecrement, NativeMethods.GetScrollPos(this.Handle, SB_HORZ)));
                                    break;
                                }
                            case (int)Keys.PageUp:
                                {
                                    onScroll(this, new ScrollEventArgs(ScrollEventType.LargeIncrement, NativeMethods.GetScrollPos(this.Handle, SB_HORZ)));
                                    break;
                                }
                            case (int)Keys.Home:
                                {
                                    onScroll(this, new ScrollEventArgs(ScrollEventType.First, NativeMethods.GetScrollPos(this.Handle, SB_HORZ)));
                                    break;
                                }
                            case (int)Keys.End:
                                {
                                    onScroll(this, new ScrollEventArgs(ScrollEventType.Last, NativeMethods.GetScrollPos(this.Handle, SB_HORZ)));
                                    break;
                                }
                        }
                        break;
                    }
            }
        }
        #endregion 

        /// <summary>
        /// Item Tag serves as a hover flag. Each invalidate clears it on every item, a pass over
        /// all items, so the next mouse move may repaint that item again.
        /// </summary>
        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            base.OnInvalidated(e);
            foreach (ListViewItem item in this.Items)
            {
                if (item == null) return;
                item.Tag = null;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // The hit test uses x = 5 so a click anywhere on the row, even past the last column,
            // still finds the item.
            ListViewItem item = this.GetItemAt(5, e.Y);
            if (item !=null)
            {
                item.Selected = true;
                item.Focused = true;
                Invalidate();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Only the first move over an item repaints its bounds; later moves skip until an
            // invalidate clears the tag.
            ListViewItem item = this.GetItemAt(e.X, e.Y);
            if (item != null)
                if (item.Tag == null)
                {
                    Invalidate(item.Bounds);
                    item.Tag = "tagged";
                }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Invalidate(true);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            try
            {
                if (e.Item.Selected)
                {
                    // Gradient for the selected list item.
                    Rectangle gradientRect = e.Item.Bounds;
                    // The fill runs 2000 px past the control width to cover the row when scrolled.
                    // E.g. bounds y 20, height 17 give a fill at y 21, height 15, with border
                    // lines at y 21 and 36.
                    gradientRect.Width = this.Width + 2000;
                    gradientRect.Height -= 2;
                    gradientRect.X -= 1;
                    gradientRect.Y += 1;

                    using (LinearGradientBrush backBrush = new LinearGradientBrush(gradientRect, m_SelectedBackColour, m_SelectedBackColour, LinearGradientMode.Horizontal))
                        e.Graphics.FillRectangle(backBrush, gradientRect);

                    using (Pen border = new Pen(m_SelectedBorderColour, 1f))
                        e.Graphics.DrawLine(border, 0, gradientRect.Y, this.Width, gradientRect.Y);

                    using (Pen border = new Pen(m_SelectedBorderColour, 1f))
                        e.Graphics.DrawLine(border, 0, gradientRect.Y + e.Item.Bounds.Height - 2, this.Width, gradientRect.Y + e.Item.Bounds.Height - 2);
                }

                // The line at y = 0 is the separator between the header strip and the rows, drawn
                // again with every item.
                using (Pen border = new Pen(m_HeaderAndListSeperatorColour, 1f))
                    e.Graphics.DrawLine(border, 0, 0, this.Width, 0);
            }
            catch{ e.DrawDefault = true; }

        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {

            try
            {
                // HeaderStyle is forced back to None on every sub-item paint, so setting it
                // elsewhere does not last.
                HeaderStyle = ColumnHeaderStyle.None;

                Rectangle rc = e.SubItem.Bounds;
                rc.X += 1;
                rc.Width = Columns[e.ColumnIndex].Width;

                // HasFlag on the combined value is true only when the item is both focused and
                // selected; otherwise ForeColor is used.
                Color textcolor = (e.ItemState.HasFlag(ListViewItemStates.Focused | ListViewItemStates.Selected) ?
                                       m_SelectedTextColour : ForeColor);

                using (LinearGradientBrush gradient = new LinearGradientBrush(rc,
                                                            textcolor,
                                                            textcolor,
                                                            LinearGradientMode.Vertical))
                using (StringFormat format = new StringFormat
                {
                    Trimming = StringTrimming.EllipsisCharacter,
                    FormatFlags = StringFormatFlags.NoWrap,
                    Alignment = StringAlignment.Near,
                    LineAlignment = StringAlignment.Center,
                })
                    e.Graphics.DrawString(e.SubItem.Text, e.SubItem.Font, gradient, rc, format);

                // Leaving DrawDefault false stops the system drawing its own text over this. The
                // catch falls back to default drawing.
                e.DrawDefault = false;

            }
            catch { e.DrawDefault = true; }

        }

        private static class NativeMethods
        {
            [DllImport("user32.dll", EntryPoint = "GetScrollPos", CharSet = CharSet.Auto)]
            public static extern int GetScrollPos(IntPtr hWnd, int nBar);
        }
        #endregion 

    }
}
