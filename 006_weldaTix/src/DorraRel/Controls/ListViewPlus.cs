using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DorraRel.Controls
{
    public partial class ListViewPlus : UserControl
    {
        #region Variables
        
        #region Header

        private Color m_HeaderBackColour = Color.FromArgb(32, 36, 39);
        private Color m_HeaderBackColourHot = Color.FromArgb(152, 16, 16);
        private Color m_HeaderTextColour = Color.FromArgb(255, 255, 255);
        private Color m_HeaderTextColourHot = Color.FromArgb(0, 0, 0);
        private Color m_HeaderSplitterColour = Color.FromArgb(152, 16, 16);

        [Category("Header")]
        [Description("Sets/Gets the back colour of the headers.")]
        public Color HeaderBackColour
        {
            get { return m_HeaderBackColour; }
            set
            {
                m_HeaderBackColour = value;
                // Both panels take the colour because HeaderContainer is wider than its labels and
                // the strip past the last header shows through.
                HeaderScrollPanel.BackColor = value;
                HeaderContainer.BackColor = value;
                foreach (Header hdr in m_Headers)
                    hdr.Label.BackColor = value;
            }
        }
        [Category("Header")]
        [Description("Sets/Gets the back colour to use when the mouse is over the header.")]
        public Color HeaderBackColourHot
        {
            get { return m_HeaderBackColourHot; }
            set { m_HeaderBackColourHot = value; }
        }
        [Category("Header")]
        [Description("Sets/Gets the text colour of the headers.")]
        public Color HeaderTextColour
        {
            get { return m_HeaderTextColour; }
            set
            {
                m_HeaderTextColour = value;
                foreach (Header hdr in m_Headers)
                    hdr.Label.ForeColor = value;
            }
        }
        [Category("Header")]
        [Description("Sets/Gets the text colour to use when the mouse is over the header.")]
        public Color HeaderTextColourHot
        {
            get { return m_HeaderTextColourHot; }
            set { m_HeaderTextColourHot = value; }
        }
        [Category("Header")]
        [Description("Sets/Gets the text colour if the header splitters")]
        public Color HeaderSplitterColour
        {
            get { return m_HeaderSplitterColour; }
            set 
            {
                m_HeaderSplitterColour = value;
                // The splitter colour also drives the outer border and the header/list separator
                // line.
                UpdateBorderColour(); 
                foreach (Header hdr in m_Headers)
                {
                    hdr.Splitter.BackColor = value;
                    hdr.Label.BorderColour = value;
                }
            }
        }
        [Category("Header")]
        [Description("Sets/Gets the image used to display descending ordered columns.")]
        public Image UpImage { get; set; }
        [Category("Header")]
        [Description("Sets/Gets the image used to display ascending ordered columns.")]
        public Image DownImage { get; set; }

        #endregion 

        #region List

        private Color m_BackColour = Color.FromArgb(32, 36, 39);
        private Color m_TextColour = Color.FromArgb(255, 255, 255);
        private Color m_SelectedTextColour = Color.FromArgb(255, 255, 255);
        private Color m_SelectedBackColour = Color.FromArgb(152, 16, 16);
        private Color m_SelectedBorderColour = Color.FromArgb(255, 0, 0);

        /// <summary>
        /// Columns added straight through List get no header label; AddHeader is the path that
        /// keeps labels and columns paired.
        /// </summary>
        public ListView List { get { return this.IListView; } }
        [Category("List")]
        [Description("Sets/Gets the text colour to use on selected items within the list.")]
        public Color SelectedTextColour
        {
            get { return m_SelectedTextColour; }
            set
            {
                m_SelectedTextColour = value;
                this.IListView.SelectedTextColour = m_SelectedTextColour;
            }
        }
        [Category("List")]
        [Description("Sets/Gets the back colour to use on selected items within the list.")]
        public Color SelectedBackColour
        {
            get { return m_SelectedBackColour; }
            set
            {
                m_SelectedBackColour = value;
                this.IListView.SelectedBackColour = m_SelectedBackColour;
            }
        }
        [Category("List")]
        [Description("Sets/Gets the border colour to use on selected items within the list.")]
        public Color SelectedBorderColour
        {
            get { return m_SelectedBorderColour; }
            set
            {
                m_SelectedBorderColour = value;
                this.IListView.SelectedBorderColour = m_SelectedBorderColour;
            }
        }
        [Category("List")]
        [Description("Sets/Gets the back colour of the list.")]
        public Color BackColour
        {
            get { return m_BackColour; }
            set
            {
                m_BackColour = value;
                base.BackColor = value;
                this.IListView.BackColor = value;
            }
        }
        [Category("List")]
        [Description("Sets/Gets the text colour of the list.")]
        public Color ForeColour
        {
            get { return m_TextColour; }
            set
            {
                m_TextColour = value;
                this.IListView.ForeColor = value;

            }
        }

        #endregion 

        private List<Header> m_Headers = new List<Header>();
        #endregion 

        #region Constructor
        /// <summary>
        /// The inner list hides its own header (HeaderStyle None), so each column's header is a
        /// label in HeaderContainer that is shifted to follow the list's horizontal scroll. The
        /// inner list keeps its own colour copies, so they are pushed to it here.
        /// </summary>
        public ListViewPlus()
        {
            InitializeComponent();
            IListView.onScroll +=new ScrollEventHandler(IListView_onScroll);
            IListView.Resize +=new EventHandler(IListView_Resize);

            HeaderContainer.BackColor = m_HeaderBackColour;
            HeaderContainer.ForeColor = m_HeaderTextColour;

            IListView.SelectedBackColour = m_SelectedBackColour;
            IListView.SelectedBorderColour = m_SelectedBorderColour;
            IListView.SelectedTextColour = m_SelectedTextColour;
            IListView.BackColor = m_BackColour;
            IListView.ForeColor = m_TextColour;

            UpdateBorderColour();
        }

        /// <summary>
        /// The four 1 px panels docked on each side form the control's outer border.
        /// </summary>
        private void UpdateBorderColour()
        {
            this.panel1.BackColor = m_HeaderSplitterColour;
            this.panel2.BackColor = m_HeaderSplitterColour;
            this.panel3.BackColor = m_HeaderSplitterColour;
            this.panel4.BackColor = m_HeaderSplitterColour;
            this.IListView.HeaderAndListSeperatorColour = this.m_HeaderSplitterColour;
        }

        void IListView_Resize(object sender, EventArgs e)
        {
            // HeaderContainer is 2000 px wider than the list so it still spans the visible strip
            // when shifted left. E.g. list 608 wide, scroll 300: container at -300, width 2608,
            // right edge 2308.
            HeaderContainer.Width = IListView.Width + 2000;
            HeaderContainer.Left = -IListView.ScrollPosition;

            Invalidate(true);
        }

        void IListView_onScroll(object sender, ScrollEventArgs e)
        {
            // The header moves opposite to the list's horizontal scroll position so labels stay
            // over their columns.
            HeaderContainer.Left = -e.NewValue;
            Invalidate(true);
        }
        #endregion

        #region Column Header

        /// <summary>
        /// Hover colours are applied directly to the label. MouseLeave restores the stored normal
        /// colours, overwriting anything set while hovered.
        /// </summary>
        void ColoumHeader_MouseEnter(object sender, EventArgs e)
        {
            ((ExtLabel)sender).BackColor = m_HeaderBackColourHot;
            ((ExtLabel)sender).ForeColor = m_HeaderTextColourHot;
        }

        private void ColoumHeader_MouseLeave(object sender, EventArgs e)
        {
            ((ExtLabel)sender).BackColor = m_HeaderBackColour;
            ((ExtLabel)sender).ForeColor = m_HeaderTextColour;
        }

        /// <summary>
        /// Any header click flips the single sort order of the list. Only the clicked header then
        /// shows an arrow: UpImage for Ascending, DownImage otherwise.
        /// </summary>
        void ColoumHeader_Clicked(object sender, EventArgs e)
        {
            Header hdr = GetHeader((ExtLabel)sender);
            // The column index is carried in the args, but the handler only flips
            // IListView.Sorting.
            PortMap_ListView_ColumnClick(IListView, new ColumnClickEventArgs((int)hdr.ColumnHeader.Index));
            // Arrows are cleared on every header first, so at most one header shows one.
            ResetHeaderImages();
            ((ExtLabel)sender).ImageAlign  = ContentAlignment.MiddleRight;
            ((ExtLabel)sender).Image =  IListView.Sorting == SortOrder.Ascending ? UpImage: DownImage;
        }

        private void ResetHeaderImages()
        {
            foreach (Header hdr in m_Headers)
                hdr.Label.Image = null;
        }

        /// <summary>
        /// Adds 2 px per header for its splitter. E.g. three 100 px labels give 306.
        /// </summary>
        private int HeadersWidth()
        {
            int width = 0;
            foreach (Header hdr in m_Headers)
                width += hdr.Label.Width + 2;
            return width;
        }

        /// <summary>
        /// An unknown key is ignored. With duplicate keys only the first match is removed.
        /// </summary>
        public void RemoveHeader(string key)
        {
            Header hdr = GetHeader(key);
            if (hdr == null) return;
            m_Headers.Remove(hdr);
            IListView.Columns.Remove(hdr.ColumnHeader);
            hdr.ColumnHeader.Dispose();
            hdr.Label.Dispose();
            hdr.Splitter.Dispose();
            hdr = null;
        }

        /// <summary>
        /// This hides Control.Invalidate() rather than overriding it, so it runs only through a
        /// ListViewPlus reference.
        /// </summary>
        public new void Invalidate()
        {
            Invalidate(true);
            foreach (Header hdr in m_Headers)
            {
                hdr.Label.Invalidate(true);
                hdr.Splitter.Invalidate(true);
            }
        }

        /// <summary>
        /// Label and splitter are both docked Left and brought to front, so each new pair is laid
        /// out to the right of earlier ones, splitter after label. Headers therefore appear in the
        /// order added.
        /// </summary>
        public void AddHeader(string key,string text, int width)
        {
            ColumnHeader header = IListView.Columns.Add(key, text, width);

            // left coloum header
            ExtLabel ColoumHeader1 = new ExtLabel();
            ColoumHeader1.BorderColour = m_HeaderSplitterColour;
            ColoumHeader1.AutoEllipsis = true;
            ColoumHeader1.BackColor = m_HeaderBackColour;
            ColoumHeader1.Dock = DockStyle.Left;
            ColoumHeader1.ForeColor = m_HeaderTextColour;
            ColoumHeader1.Location = new Point(0, 0);
            ColoumHeader1.Name = key;
            // Height 25 matches HeaderContainer's height.
            ColoumHeader1.Size = new Size(width, 25);
            ColoumHeader1.TabIndex = 3;
            ColoumHeader1.Text = text;
            ColoumHeader1.TextAlign = ContentAlignment.MiddleLeft;
            ColoumHeader1.Click +=new EventHandler(ColoumHeader_Clicked);
            ColoumHeader1.MouseEnter +=new EventHandler(ColoumHeader_MouseEnter);
            ColoumHeader1.MouseLeave +=new EventHandler(ColoumHeader_MouseLeave);
            HeaderContainer.Controls.Add(ColoumHeader1);
            ColoumHeader1.BringToFront();

            // splitter 1

            Splitter splitter1 = new Splitter();
            splitter1.BackColor = m_HeaderSplitterColour;
            // Location is ignored once Dock is Left.
            splitter1.Location = new Point(149, 0);
            splitter1.Dock = DockStyle.Left;
            splitter1.Name = "splitter1";
            splitter1.Size = new Size(2, 25);
            splitter1.TabIndex = 5;
            splitter1.TabStop = false;
            splitter1.DoubleClick +=new EventHandler(ColoumHeaderSplitters_DoubleClick);
            HeaderContainer.Controls.Add(splitter1);
            splitter1.BringToFront();
            splitter1.Paint +=new PaintEventHandler(splitter_Paint);

            Header newHeader = new Header(ColoumHeader1, splitter1, header);
            // The splitter resizes the label docked just before it. The column follows at label
            // width + 2 to include the splitter, e.g. label 120 gives column 122.
            splitter1.SplitterMoving += new SplitterEventHandler((object sender, SplitterEventArgs e) =>
            {
                header.Width = ColoumHeader1.Width + 2;
                Invalidate(true);
            });
            splitter1.SplitterMoved += new SplitterEventHandler((object sender, SplitterEventArgs e) =>
            {
                header.Width = ColoumHeader1.Width + 2;
                Invalidate(true);
            });
            m_Headers.Add(newHeader);
        }

        /// <summary>
        /// Draws a 1 px line from y = 1 in the owning label's current back colour, so it follows
        /// the hot colour. An unmatched splitter uses the normal header back colour.
        /// </summary>
        void splitter_Paint(object sender, PaintEventArgs e)
        {
            Header hdr = GetHeader((Splitter)sender);
            using (Pen border = new Pen(hdr == null? m_HeaderBackColour : hdr.Label.BackColor, 1f))
                e.Graphics.DrawLine(border, 0, 1, 0, e.ClipRectangle.Height);


        }

        Header GetHeader(string key)
        {
            return m_Headers.Find(hdr => hdr.Label.Name == key);
        }
        Header GetHeader(ColumnHeader columnHeader)
        {
            return m_Headers.Find(hdr => hdr.ColumnHeader == columnHeader);
        }
        Header GetHeader(ExtLabel label)
        {
            return m_Headers.Find(hdr => hdr.Label == label);
        }
        Header GetHeader(Splitter splitter)
        {
            return m_Headers.Find(hdr => hdr.Splitter == splitter);
        }
        /// <summary>
        /// Auto-sizes the column to its content, then copies that width onto the label so the
        /// header follows.
        /// </summary>
        void ColoumHeaderSplitters_DoubleClick(object sender, EventArgs e)
        {
            Header hdr = GetHeader((Splitter)sender);
            if (hdr != null)
            {
                hdr.ColumnHeader.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                hdr.Label.Width = hdr.ColumnHeader.Width;
            }
        }
        #endregion


        #region PRIVATE METHODS
        /// <summary>
        /// sender and e are unused. Any order other than Ascending, including the initial None,
        /// becomes Ascending, so the first click sorts ascending.
        /// </summary>
        private void PortMap_ListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            IListView.Sorting = IListView.Sorting == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
        }
        #endregion 

    }
}
