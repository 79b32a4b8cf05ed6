// Stand-in for MaterialSkin.Controls (MaterialForm, MaterialTabControl and the customised MaterialTabSelector with
// _tabRects, _onPaint and UpdateTabRects), drawn with plain WinForms. Written from 019_Iridium's calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MaterialSkin.Controls
{
    /// <summary>Form whose top strip (title area) is painted in the skin's primary colour.</summary>
    public class MaterialForm : Form
    {
        const int TitleHeight = 23;

        public MaterialForm()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate(new Rectangle(0, 0, Width, TitleHeight));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var scheme = MaterialSkinManager.Instance.ColorScheme;
            using (var back = new SolidBrush(scheme.DarkPrimaryColor))
            using (var fore = new SolidBrush(scheme.TextColor))
            using (var font = new Font(Font.FontFamily, 10f, FontStyle.Bold))
            {
                e.Graphics.FillRectangle(back, 0, 0, ClientSize.Width, TitleHeight);
                e.Graphics.DrawString(Text, font, fore, 8, 3);
            }
        }
    }

    /// <summary>Tab control whose own tab headers are hidden: a MaterialTabSelector draws them.</summary>
    public class MaterialTabControl : TabControl
    {
        public int Depth { get; set; }
        public MouseState MouseState { get; set; }

        public MaterialTabControl()
        {
            Appearance = TabAppearance.FlatButtons;
            SizeMode = TabSizeMode.Fixed;
            ItemSize = new Size(0, 1);
        }
    }

    /// <summary>Draws the headers of BaseTabControl and selects a tab on a left click.</summary>
    public class MaterialTabSelector : Control
    {
        const int IconSpace = 22, TextPadding = 12, MinTabWidth = 80;

        MaterialTabControl baseTabControl;

        /// <summary>One rectangle per tab page of BaseTabControl, in page order.</summary>
        public List<Rectangle> _tabRects = new List<Rectangle>();

        /// <summary>Called at the end of every paint, after the headers are drawn.</summary>
        public Action<PaintEventArgs> _onPaint;

        public int Depth { get; set; }
        public MouseState MouseState { get; set; }

        public MaterialTabSelector()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            Height = 24;
        }

        public MaterialTabControl BaseTabControl
        {
            get { return baseTabControl; }
            set
            {
                baseTabControl = value;
                if (value == null) return;
                value.SelectedIndexChanged += (s, e) => Invalidate();
                value.ControlAdded += (s, e) => { UpdateTabRects(); Invalidate(); };
                value.ControlRemoved += (s, e) => Invalidate();
            }
        }

        public void UpdateTabRects()
        {
            var rects = new List<Rectangle>();
            if (baseTabControl != null)
            {
                int x = 0;
                using (var g = CreateGraphics())
                {
                    foreach (TabPage page in baseTabControl.TabPages)
                    {
                        int w = Math.Max(MinTabWidth, IconSpace + (int)g.MeasureString(page.Text, Font).Width + TextPadding);
                        rects.Add(new Rectangle(x, 0, w, Height));
                        x += w;
                    }
                }
            }
            _tabRects = rects;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && baseTabControl != null)
            {
                for (int i = 0; i < _tabRects.Count && i < baseTabControl.TabCount; i++)
                    if (_tabRects[i].Contains(e.Location))
                    {
                        baseTabControl.SelectedIndex = i;
                        break;
                    }
            }
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            UpdateTabRects();
            var scheme = MaterialSkinManager.Instance.ColorScheme;
            var g = e.Graphics;
            using (var back = new SolidBrush(scheme.PrimaryColor))
            using (var fore = new SolidBrush(scheme.TextColor))
            using (var accent = new SolidBrush(scheme.AccentColor))
            using (var selected = new SolidBrush(scheme.LightPrimaryColor))
            {
                g.FillRectangle(back, ClientRectangle);
                for (int i = 0; i < _tabRects.Count; i++)
                {
                    var r = _tabRects[i];
                    if (i == baseTabControl.SelectedIndex)
                    {
                        g.FillRectangle(selected, r.X, r.Y, r.Width, r.Height);
                        g.FillRectangle(accent, r.X, r.Bottom - 2, r.Width, 2);
                    }
                    g.DrawString(baseTabControl.TabPages[i].Text, Font, fore, r.X + IconSpace, r.Y + (r.Height - Font.Height) / 2);
                }
            }
            _onPaint?.Invoke(e);
        }
    }
}
