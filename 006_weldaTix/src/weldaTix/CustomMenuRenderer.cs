using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace weldaTix
{
    /// <summary>
    /// Paints menus and tool strips from one UICustomColours set, with its ColourLayout as the base
    /// colour table for anything not overridden here.
    /// </summary>
    internal class CustomMenuRenderer : ToolStripProfessionalRenderer, IDisposable
    {
        #region Fields
        private Rectangle _checkMarkRect;
        private UICustomColours _UICustomColours;
        private bool _disposed = false;
        /// <summary>
        /// Last image margin width seen in OnRenderImageMargin. It stays 16 until a strip with a
        /// margin has been painted.
        /// </summary>
        private int _marginWidth = 16;
        #endregion

        #region Constructor
        public CustomMenuRenderer(UICustomColours customColours)
            : base(customColours.ColourLayout ?? new ProfessionalColorTable()) //Fill Color Layout With Our colors (the default table when the set has none).
        {
            _UICustomColours = customColours;
            // Fixed 6x6 square at (10,8) in item coordinates, the same spot for every checked item
            // whatever its size.
            _checkMarkRect = new Rectangle(10, 8, 6, 6);
        }

        #endregion

        #region Methods
        protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e)
        {
            // Drop-down buttons reuse split-button painting, so they also get the divider line and
            // the arrow.
            OnRenderSplitButtonBackground(e);
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            //Handle if selected.
            if (e.Item.Selected)
            {
                using (LinearGradientBrush LG_HlBrush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, e.Item.Bounds.Y - 1, e.Item.Bounds.Width, e.Item.Bounds.Height), _UICustomColours.ToolStripHighlightColor, _UICustomColours.ToolStripHighlightColor2, _UICustomColours.HighlightGradientMode))
                {
                    // A triangular blend at 0.5 puts ToolStripHighlightColor2 in the middle and
                    // ToolStripHighlightColor at both edges.
                    LG_HlBrush.SetBlendTriangularShape(.5F);
                    e.Graphics.FillRectangle(LG_HlBrush, 0, e.Item.Bounds.Y - 1, e.Item.Bounds.Width - 1, e.Item.Bounds.Height - 1);
                }
                using (Pen p = new Pen(_UICustomColours.ToolStripHighlightBorderColor))
                {
                    e.Graphics.DrawRectangle(p, 0, e.Item.Bounds.Y - 1, e.Item.Bounds.Width - 1, e.Item.Bounds.Height - 1);
                }
            }

            else if (e.ToolStrip.GetType() == typeof(ToolStrip))
            {
                // Only ToolStripButton items may reach this branch; any other item type makes the
                // cast throw.
                if (((ToolStripButton)e.Item).Checked)
                {
                    using (LinearGradientBrush Brush = new System.Drawing.Drawing2D.LinearGradientBrush(e.Item.Bounds, _UICustomColours.ToolStripCheckedOuter, _UICustomColours.ToolStripCheckedInner, _UICustomColours.HighlightGradientMode))
                    {
                        e.Graphics.FillRectangle(Brush, 0, e.Item.Bounds.Y - 1, e.Item.Bounds.Width - 1, e.Item.Bounds.Height - 1);
                    }
                    using (Pen p = new Pen(_UICustomColours.ToolStripCheckedBorder))
                    {
                        e.Graphics.DrawRectangle(p, 0, e.Item.Bounds.Y - 1, e.Item.Bounds.Width - 1, e.Item.Bounds.Height - 1);
                    }
                }
            }
        }

        protected override void OnRenderSplitButtonBackground(ToolStripItemRenderEventArgs e)
        {
            if (e.Item.Selected)
            {
                using (LinearGradientBrush LG_HlBrush = new LinearGradientBrush(new Rectangle(0, e.Item.Bounds.Y - 1, e.Item.Bounds.Width, e.Item.Bounds.Height), _UICustomColours.ToolStripHighlightColor, _UICustomColours.ToolStripHighlightColor2, _UICustomColours.HighlightGradientMode))
                {
                    LG_HlBrush.SetBlendTriangularShape(.5F);
                    e.Graphics.FillRectangle(LG_HlBrush, 0, e.Item.Bounds.Y - 1, e.Item.Bounds.Width - 1, e.Item.Bounds.Height - 1);
                }
                using (Pen p = new Pen(_UICustomColours.ToolStripHighlightBorderColor))
                {
                    //First Border
                    e.Graphics.DrawRectangle(p, 0, e.Item.Bounds.Y - 1, e.Item.Bounds.Width - 1, e.Item.Bounds.Height - 1);
                    //Second Border Seperating button
                    e.Graphics.DrawLine(p, e.Item.Bounds.Width - 11, e.Item.Bounds.Y - 1, e.Item.Bounds.Width - 11, e.Item.Bounds.Height - 1);
                }
            }

            //Arrow 
            int Right = e.Item.Bounds.Width - 12;
            // The arrow is a 5px-wide triangle from y 10 to 13, measured from the right edge. For
            // a 60px item, Right is 48 and the points are (52,10), (57,10) and (54,13), right of
            // the divider at x 49.
            Point[] Triangle = new Point[]{
                    new Point(Right + 4, 10),
                    new Point(Right + 9, 10),
                    new Point(Right + 6, 13)};
            using (SolidBrush b = new SolidBrush(e.Item.Selected ? _UICustomColours.ToolStripArrowHighlightColor : _UICustomColours.ToolStripArrowColor))
            {
                e.Graphics.FillPolygon(b, Triangle);
            }
        }

        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
        {
            using (SolidBrush b = new SolidBrush(_UICustomColours.MenuMarginColor))
            {
                e.Graphics.FillRectangle(b, e.AffectedBounds);
            }
            // Stored for OnRenderMenuItemBackground. Items painted before any margin use the
            // previous value.
            _marginWidth = e.AffectedBounds.Width;
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            // These are exact type comparisons; derived strip types fall through and get no
            // background fill.
            if (e.ToolStrip.GetType() == typeof(MenuStrip) || e.ToolStrip.GetType() == typeof(ToolStripDropDownMenu) || e.ToolStrip.GetType() == typeof(ContextMenuStrip))
            {
                using (SolidBrush b = new SolidBrush(_UICustomColours.MenuBackgroundColor))
                {
                    e.Graphics.FillRectangle(b, e.AffectedBounds);
                }
            }
            else if (e.ToolStrip.GetType() == typeof(ToolStrip))
            {
                using (SolidBrush b = new SolidBrush(_UICustomColours.ToolStripBackgroundColor))
                {
                    e.Graphics.FillRectangle(b, e.AffectedBounds);
                }
            }
        }
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            if (e.ToolStrip.GetType() == typeof(MenuStrip) || e.ToolStrip.GetType() == typeof(ToolStripDropDownMenu) || e.ToolStrip.GetType() == typeof(ContextMenuStrip))
            {
                if (e.Item.Enabled)
                    e.TextColor = e.Item.Selected ? _UICustomColours.MenuTextHighlightColor : _UICustomColours.MenuTextEnabledColor;
                else
                    e.TextColor = _UICustomColours.MenuTextDisabledColor;
            }
            else if (e.ToolStrip.GetType() == typeof(ToolStrip))
            {
                if (e.Item.Enabled)
                    e.TextColor = e.Item.Selected ? _UICustomColours.ToolStripTextHighlightColor : _UICustomColours.ToolStripTextEnabledColor;
                else
                    e.TextColor = _UICustomColours.ToolStripTextDisabledColor;
            }
            // The colour is set before the base call because the base draws the text with
            // e.TextColor.
            base.OnRenderItemText(e);
        }
        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            // Disabled arrows take the disabled menu text colour. The highlight colour applies
            // only to enabled, selected items.
            e.ArrowColor = e.Item.Enabled ? _UICustomColours.MenuArrowColor : _UICustomColours.MenuTextDisabledColor;
            if (e.Item.Enabled)
                e.ArrowColor = e.Item.Selected ? _UICustomColours.MenuArrowHighlightColor : e.ArrowColor;
            base.OnRenderArrow(e);
        }

        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
        {
            // A filled Lime square replaces the check glyph, so theme colours never affect it.
            e.Graphics.FillRectangle(Brushes.Lime, _checkMarkRect);
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // Only drop-downs get a border. ConnectedArea is filled with the menu background where
            // the drop-down meets its owner item.
            if (e.ToolStrip.IsDropDown)
            {
                using (SolidBrush b = new SolidBrush(_UICustomColours.MenuBackgroundColor))
                {
                    e.Graphics.FillRectangle(b, e.ConnectedArea);
                }
                using (Pen p = new Pen(_UICustomColours.MenuBorderColor))
                {
                    e.Graphics.DrawRectangle(p, e.AffectedBounds.X, e.AffectedBounds.Y + 1, e.AffectedBounds.Width - 1, e.AffectedBounds.Height - 2);
                }
            }
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            //To highlight Image Margin.
            int MarginWidth = e.ToolStrip.GetType() == typeof(MenuStrip) ? 0 : _marginWidth;

            // The margin offset survives only when DontHighlightMargin is true; otherwise the
            // highlight also covers the image margin. MenuStrip always uses 0.
            if (!_UICustomColours.DontHighlightMargin) MarginWidth = 0;
            //Handle if selected.
            if (e.Item.Enabled && e.Item.Selected)
            {
                using (LinearGradientBrush LG_HlBrush = new System.Drawing.Drawing2D.LinearGradientBrush(e.Item.Bounds, _UICustomColours.MenuHighlightColor, _UICustomColours.MenuHighlightColor2, _UICustomColours.HighlightGradientMode))
                {
                    LG_HlBrush.SetBlendTriangularShape(.5F);
                    e.Graphics.FillRectangle(LG_HlBrush, MarginWidth, 0, e.Item.Width - MarginWidth - 1, e.Item.Height);
                }
                using (Pen p = new Pen(_UICustomColours.MenuHighlightBorderColor))
                {
                    // The border ends on the item's last pixel column on every strip type.
                    e.Graphics.DrawRectangle(p, MarginWidth, 0, e.Item.Width - MarginWidth - 1, e.Item.Height - 1);
                }
            }
        }
        #endregion
        #region IDisposable Members
        void IDisposable.Dispose()
        {
            // Must not be run more than once.
            if (_disposed)
                return;

            _disposed = true;
        }
        #endregion
    }
}
