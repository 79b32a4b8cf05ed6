using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DorraRel.Controls
{
    /// <summary>
    /// A label that paints its own background, border, sort image and text.
    /// </summary>
    class ExtLabel : Label
    {
        private Color m_BorderColour = Color.FromArgb(152, 16, 16);

        [Category("Appearance")]
        [Description("Sets/Gets the colour to use for the border.")]
        public Color BorderColour 
        {
            get { return m_BorderColour; }
            set 
            { 
                m_BorderColour = value;
                Invalidate(true);
            }
        }

        /// <summary>
        /// The border follows the client area.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            try
            {
                Rectangle gradientRect = this.ClientRectangle;

                using (LinearGradientBrush backBrush = new LinearGradientBrush(gradientRect, BackColor, BackColor, LinearGradientMode.Horizontal))
                    e.Graphics.FillRectangle(backBrush, gradientRect);
                using (Pen border = new Pen(m_BorderColour))
                    e.Graphics.DrawRectangle(border, gradientRect.X, gradientRect.Y, gradientRect.Width - 1, gradientRect.Height - 1);
		
		        // The image is drawn here at a fixed 17x17, 4 px from the top and 1 px from the
		        // right. E.g. width 120 puts it at x 102..118. ImageAlign plays no part.
		        if(Image!=null)
		        {
			        gradientRect.Size = new Size(17, 17);
			        gradientRect.Y = 4;
			        gradientRect.X = this.Width - 18;
			        e.Graphics.DrawImage(Image, gradientRect);	
		        }
            }
            catch { }
        }

        /// <summary>
        /// base.OnPaint is not called, so only this text is drawn. It sits top-left with a 2 px
        /// inset, no wrap, ellipsis trimmed. E.g. a 100x25 client area gives a text box at 2,2 sized
        /// 96x21.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                Rectangle gradientRect = this.ClientRectangle;

                using (LinearGradientBrush foreBrush = new LinearGradientBrush(gradientRect, ForeColor, ForeColor, LinearGradientMode.Horizontal))
                using (StringFormat format = new StringFormat())
                {
                    format.Alignment = StringAlignment.Near;
                    format.FormatFlags = StringFormatFlags.NoWrap;
                    format.Trimming = StringTrimming.EllipsisCharacter;
                    format.LineAlignment = StringAlignment.Near;

                    gradientRect.X += 2;
                    gradientRect.Y += 2;
                    gradientRect.Height -= 4;
                    gradientRect.Width -= 4;

                    e.Graphics.DrawString(this.Text, this.Font, foreBrush, gradientRect, format);
                }
            }
            catch { }
        }
    }
}
