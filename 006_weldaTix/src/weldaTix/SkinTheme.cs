using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace weldaTix
{
    /// <summary>
    /// DockPanelSuite 3.x needs a theme on the DockPanel and keeps the 2.x DockPanelSkin on it.
    /// This theme carries the designer's skin (ThemeEngine recolours it) and draws the document
    /// and auto-hide tab strips from it; the other painters are the panel's built-in ones.
    /// </summary>
    internal class SkinTheme : ThemeBase
    {
        public SkinTheme(ThemeBase painters, DockPanelSkin skin)
        {
            Skin = skin;
            DockPanelExtender from = painters.Extender;
            Extender.AutoHideStripFactory = new Factory();
            Extender.AutoHideWindowFactory = new Factory();
            Extender.DockIndicatorFactory = from.DockIndicatorFactory;
            Extender.DockOutlineFactory = from.DockOutlineFactory;
            Extender.DockPaneCaptionFactory = from.DockPaneCaptionFactory;
            Extender.DockPaneFactory = from.DockPaneFactory;
            Extender.DockPaneSplitterControlFactory = from.DockPaneSplitterControlFactory;
            Extender.DockPaneStripFactory = new Factory();
            Extender.DockWindowFactory = from.DockWindowFactory;
            Extender.FloatWindowFactory = from.FloatWindowFactory;
            Extender.PaneIndicatorFactory = from.PaneIndicatorFactory;
            Extender.PanelIndicatorFactory = from.PanelIndicatorFactory;
            Extender.WindowSplitterControlFactory = from.WindowSplitterControlFactory;
        }

        private class Factory : DockPanelExtender.IDockPaneStripFactory, DockPanelExtender.IAutoHideStripFactory, DockPanelExtender.IAutoHideWindowFactory
        {
            public DockPanel.AutoHideWindowControl CreateAutoHideWindow(DockPanel panel) { return new AutoHideWindow(panel); }
            public DockPaneStripBase CreateDockPaneStrip(DockPane pane) { return new PaneStrip(pane); }
            public AutoHideStripBase CreateAutoHideStrip(DockPanel panel) { return new AutoHideStrip(panel); }
        }

        private static void Fill(Graphics g, Rectangle r, Color start, Color end, LinearGradientMode mode)
        {
            if (r.Width <= 0 || r.Height <= 0) return;
            using (LinearGradientBrush b = new LinearGradientBrush(r, start, end, mode)) g.FillRectangle(b, r);
        }

        private static void DrawTab(Graphics g, Rectangle r, TabGradient tab, Font font, string text)
        {
            Fill(g, r, tab.StartColor, tab.EndColor, tab.LinearGradientMode);
            TextRenderer.DrawText(g, text, font, r, tab.TextColor, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
        }

        private static int TabWidth(string text, Font font)
        {
            return Math.Min(200, TextRenderer.MeasureText(text ?? "", font).Width + 16);
        }

        /// <summary>Tabs of a document or tool-window pane, coloured by Skin.DockPaneStripSkin.</summary>
        private class PaneStrip : DockPaneStripBase
        {
            public PaneStrip(DockPane pane) : base(pane)
            {
                SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            }

            private DockPaneStripSkin StripSkin { get { return DockPane.DockPanel.Theme.Skin.DockPaneStripSkin; } }

            private DockPaneStripGradient Gradient { get { return Appearance == DockPane.AppearanceStyle.Document ? StripSkin.DocumentGradient : (DockPaneStripGradient)StripSkin.ToolWindowGradient; } }

            protected override int MeasureHeight() { return StripSkin.TextFont.Height + 10; }

            protected override void EnsureTabVisible(IDockContent content) { }

            protected override void OnRefreshChanges() { Invalidate(); }

            private Rectangle TabRect(int index)
            {
                int x = 2;
                for (int i = 0; i < index; i++) x += TabWidth(Tabs[i].Content.DockHandler.TabText, StripSkin.TextFont) + 2;
                return new Rectangle(x, 2, TabWidth(Tabs[index].Content.DockHandler.TabText, StripSkin.TextFont), Height - 2);
            }

            protected override int HitTest(Point point)
            {
                for (int i = 0; i < Tabs.Count; i++) if (TabRect(i).Contains(point)) return i;
                return -1;
            }

            protected override Rectangle GetTabBounds(Tab tab) { return TabRect(Tabs.IndexOf(tab)); }

            public override GraphicsPath GetOutline(int index)
            {
                GraphicsPath path = new GraphicsPath();
                path.AddRectangle(RectangleToScreen(TabRect(index)));
                path.AddRectangle(DockPane.RectangleToScreen(DockPane.DisplayingRectangle));
                return path;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                DockPaneStripGradient gradient = Gradient;
                Fill(e.Graphics, ClientRectangle, gradient.DockStripGradient.StartColor, gradient.DockStripGradient.EndColor, gradient.DockStripGradient.LinearGradientMode);
                for (int i = 0; i < Tabs.Count; i++)
                {
                    IDockContent content = Tabs[i].Content;
                    DrawTab(e.Graphics, TabRect(i), content == DockPane.ActiveContent ? gradient.ActiveTabGradient : gradient.InactiveTabGradient, StripSkin.TextFont, content.DockHandler.TabText);
                }
            }
        }

        /// <summary>The slide-out window of an auto-hidden pane: the active pane fills it.</summary>
        private class AutoHideWindow : DockPanel.AutoHideWindowControl
        {
            public AutoHideWindow(DockPanel panel) : base(panel) { }

            protected override void OnLayout(LayoutEventArgs e)
            {
                Rectangle shown = DisplayingRectangle;
                foreach (Control c in Controls)
                {
                    DockPane pane = c as DockPane;
                    if (pane != null) pane.Bounds = pane == ActivePane ? shown : new Rectangle(-shown.Width, shown.Y, shown.Width, shown.Height);
                }
                base.OnLayout(e);
            }
        }

        /// <summary>Tabs of the auto-hidden windows along the panel's edges, coloured by Skin.AutoHideStripSkin.</summary>
        private class AutoHideStrip : AutoHideStripBase
        {
            private static readonly DockState[] States = { DockState.DockTopAutoHide, DockState.DockBottomAutoHide, DockState.DockLeftAutoHide, DockState.DockRightAutoHide };

            public AutoHideStrip(DockPanel panel) : base(panel)
            {
                SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.SupportsTransparentBackColor, true);
                BackColor = Color.Transparent;
            }

            private AutoHideStripSkin StripSkin { get { return DockPanel.Theme.Skin.AutoHideStripSkin; } }

            protected override int MeasureHeight() { return StripSkin.TextFont.Height + 8; }

            /// <summary>
            /// The strip spans the whole panel; the docked windows lie inside its edges, so it
            /// stays behind them (it gets no clipping region under Mono).
            /// </summary>
            protected override void OnRefreshChanges()
            {
                if (Parent != null && Parent.Controls.GetChildIndex(this) != Parent.Controls.Count - 1) SendToBack();
                Invalidate();
            }

            private PaneCollection Panes(DockState state)
            {
                return state == DockState.DockTopAutoHide ? PanesTop : state == DockState.DockBottomAutoHide ? PanesBottom : state == DockState.DockLeftAutoHide ? PanesLeft : PanesRight;
            }

            /// <summary>Each tab with its bounds; tabs run along the strip (downwards on the sides).</summary>
            private void ForEachTab(Action<Tab, Rectangle, DockState> action)
            {
                foreach (DockState state in States)
                {
                    Rectangle strip = GetTabStripRectangle(state);
                    bool vertical = state == DockState.DockLeftAutoHide || state == DockState.DockRightAutoHide;
                    int pos = 0;
                    foreach (Pane pane in Panes(state))
                        foreach (Tab tab in pane.AutoHideTabs)
                        {
                            int size = vertical ? MeasureHeight() * 3 : TabWidth(tab.Content.DockHandler.TabText, StripSkin.TextFont);
                            action(tab, vertical ? new Rectangle(strip.X, strip.Y + pos, strip.Width, size) : new Rectangle(strip.X + pos, strip.Y, size, strip.Height), state);
                            pos += size + 2;
                        }
                }
            }

            protected override Rectangle GetTabBounds(Tab tab)
            {
                Rectangle found = Rectangle.Empty;
                ForEachTab((t, r, s) => { if (t == tab) found = r; });
                return found;
            }

            protected override IDockContent HitTest(Point point)
            {
                IDockContent found = null;
                ForEachTab((t, r, s) => { if (r.Contains(point)) found = t.Content; });
                return found;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                DockPanelGradient strip = StripSkin.DockStripGradient;
                foreach (DockState state in States)
                    if (Panes(state).Count > 0) Fill(e.Graphics, GetTabStripRectangle(state), strip.StartColor, strip.EndColor, strip.LinearGradientMode);
                ForEachTab((t, r, s) => DrawTab(e.Graphics, r, StripSkin.TabGradient, StripSkin.TextFont, t.Content.DockHandler.TabText));
            }
        }
    }
}
