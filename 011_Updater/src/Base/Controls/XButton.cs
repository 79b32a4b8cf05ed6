using System.Drawing;
using System.Windows.Forms;

namespace Base.Controls
{
    public class XButton : Button
    {
		private bool _selected;

		public Color NormalColor { get; set; }
		public Color HoverColor { get; set; }
		public Color PressColor { get; set; }
		public bool Selected
		{
			set
			{
				// Setting Selected recolours the button at once; MouseLeave reads it to pick the
				// resting colour.
				_selected = value;
				if (_selected)
				{
					this.BackColor = HoverColor;
				}
				else
				{
					this.BackColor = NormalColor;
				}
			}
			get { return _selected; }
		}

        public XButton()
        {
			NormalColor = Color.FromArgb(60, 180, 120);
			HoverColor = Color.FromArgb(60, 160, 120);
			PressColor = Color.FromArgb(60, 140, 120);
			
			BackColor = NormalColor;

            // Matches the default NormalColor, but BorderSize 0 means no border is drawn.
            FlatAppearance.BorderColor = Color.FromArgb(60, 180, 120);
			FlatAppearance.BorderSize = 0;
            FlatStyle = FlatStyle.Flat;
            ForeColor = Color.White;
            Size = new Size(65, 24);
            // Without this, the visual style would paint over BackColor.
            UseVisualStyleBackColor = false;

            ImageAlign = ContentAlignment.MiddleCenter;
            BackgroundImageLayout = ImageLayout.Center;


            MouseMove += XButton_MouseMove;
            MouseLeave += XButton_MouseLeave;
            MouseDown += XButton_MouseDown;
		}

		/// <summary>
		/// The hover and press colours are copied at event time, so later changes to HoverColor or
		/// PressColor apply from the next mouse move or press.
		/// </summary>
		void XButton_MouseDown(object sender, MouseEventArgs e)
		{
			FlatAppearance.MouseDownBackColor = PressColor;
		}
        void XButton_MouseMove(object sender, MouseEventArgs e)
        {
			FlatAppearance.MouseOverBackColor = HoverColor;
        }

        void XButton_MouseLeave(object sender, System.EventArgs e)
        {
			if (Selected)
			{
				BackColor = HoverColor;
			}
			else
			{
				BackColor = NormalColor;
			}
        }

        // 禁用焦点线
        protected override bool ShowFocusCues
        {
            get
            {
                return false;
            }
        }
    }
}
