using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing;

namespace DorraRel.Controls
{
    /// <summary>
    /// A panel that paints its own back colour and a 1 px border in BorderColour.
    /// </summary>
    class ExtPanel : Panel
    {
        private Color m_BorderColour = Color.FromArgb(152, 16, 16);
        
        [Category("Appearance")]
        [Description("Sets/Gets the colour to use for the border.")]
        public Color BorderColour
        {
            get {return m_BorderColour;}
            set 
            {
                m_BorderColour = value;
                Invalidate(true);
            }
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            // The border is drawn around the client area, so a full invalidate is needed for it
            // to land on the edges after a size change.
            Invalidate(true);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // LinearGradientBrush throws on an empty rectangle; the empty catch then skips
            // painting.
            try
            {
                Rectangle gradientRect = e.ClipRectangle;

                using (LinearGradientBrush backBrush = new LinearGradientBrush(gradientRect, BackColor, BackColor, LinearGradientMode.Horizontal))
                    e.Graphics.FillRectangle(backBrush, gradientRect);

                // Shrinking by 1 keeps the right and bottom edges inside, e.g. a 100x25 area gives
                // a 99x24 outline covering pixels 0..99.
                Rectangle borderRect = ClientRectangle;
                borderRect.Width -= 1;
                borderRect.Height -= 1;
                using (Pen border = new Pen(m_BorderColour, 1f))
                    e.Graphics.DrawRectangle(border, borderRect);
            }
            catch { }

        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            this.Invalidate(true);
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            this.Invalidate(true);
        }

        /// <summary>
        /// Tag works as a flag here: the first mouse move requests one repaint. OnInvalidated
        /// clears the flag, so Tag is not free for other uses.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (Tag == null)
            {
                Invalidate(ClientRectangle);
                Tag = "tagged";
            }
        }

        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            base.OnInvalidated(e);
            if (Tag == null) return;
            Tag = null;
        }
    }
}
