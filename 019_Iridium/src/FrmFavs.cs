using MaterialSkin;
using MaterialSkin.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Iridium
{
    public class FrmFavs : MaterialForm
    {
        /// <summary>
        /// Separates path segments in each saved entry. It must match the TreeView's PathSeparator,
        /// which SaveToFav relies on.
        /// </summary>
        public static char sep = '\\';
        /// <summary>
        /// Separates title from URL in a link's Text. Folders have no URL part.
        /// </summary>
        public static char sepUrl = '\t';
        public static FrmFavs Instance = null;
        static System.Drawing.Font f1 = null, f2 = null;

        System.Collections.Specialized.StringCollection favs;
        public class FavNode : TreeNode
        {
            public bool IsFolder;

            public string[] TitleAndUrl()
            {
                return Text.Split(sepUrl);
            }
            public List<FavNode> CollectLinks()
            {
                List<FavNode> links = new List<FavNode>();
                // A folder adds only the links found below it, so opening a folder opens every
                // link in its subtree.
                if (!IsFolder)
                    links.Add(this);
                foreach (FavNode node in Nodes)
                    links.AddRange(node.CollectLinks());
                return links;
            }
            public bool HasInChildren(FavNode n)
            {
                // Checks all descendants, not only direct children.
                if (Nodes.Contains(n)) return true;
                return Nodes.Cast<FavNode>().Any(node => node.HasInChildren(n));
            }
            public void SaveToFav()
            {
                if (Nodes.Count == 0)
                    Properties.Settings.Default.Favs.Add(FullPath + (IsFolder ? "" : " "));
                foreach (FavNode node in Nodes)
                    node.SaveToFav();
            }
            public void MoveUp()
            {
                var parent = Parent;
                var treeView = TreeView;

                // Root nodes have no Parent, so they are moved within the TreeView's own
                // collection.
                if (parent != null)
                {
                    int index = parent.Nodes.IndexOf(this);
                    if (index > 0)
                    {
                        parent.Nodes.RemoveAt(index);
                        parent.Nodes.Insert(index - 1, this);
                    }
                }
                else if (TreeView.Nodes.Contains(this))
                {
                    int index = treeView.Nodes.IndexOf(this);
                    if (index > 0)
                    {
                        treeView.Nodes.RemoveAt(index);
                        treeView.Nodes.Insert(index - 1, this);
                    }
                }
            }
            public void MoveDown()
            {
                var parent = Parent;
                var treeView = TreeView;

                if (parent != null)
                {
                    int index = parent.Nodes.IndexOf(this);
                    if (index < parent.Nodes.Count - 1)
                    {
                        parent.Nodes.RemoveAt(index);
                        parent.Nodes.Insert(index + 1, this);
                    }
                }
                else if (treeView != null && treeView.Nodes.Contains(this))
                {
                    int index = treeView.Nodes.IndexOf(this);
                    if (index < treeView.Nodes.Count - 1)
                    {
                        treeView.Nodes.RemoveAt(index);
                        treeView.Nodes.Insert(index + 1, this);
                    }
                }
            }
        }
        public FrmFavs()
        {
            InitializeComponent();

            var skinManager = MaterialSkinManager.Instance;
            skinManager.AddFormToManage(this);
            skinManager.FORM_PADDING = 0;
            skinManager.Theme = MaterialSkinManager.Themes.DARK;
            skinManager.ColorScheme = new ColorScheme(Primary.BlueGrey900, Primary.BlueGrey900, Primary.BlueGrey300, MaterialSkin.Accent.DeepOrange100, TextShade.WHITE);

            favs = Properties.Settings.Default.Favs;

            Populate();
        }
        public static void OpenUp()
        {
            // Keeps a single window, reused until it closes.
            if (Instance == null)
                Instance = new FrmFavs();
            Instance.Show();
        }
        public void Populate()
        {
            // Clearing first stops a repeated call from duplicating nodes.
            Tree.Nodes.Clear();
            foreach (string f in favs)
                MakeBranch(f.Split(sep), 0, Tree.Nodes);
            Tree.ExpandAll();
        }
        void MakeBranch(string[] fav, int idx, TreeNodeCollection nodes)
        {
            // A trailing space marks a link segment. For example, "Work\News\Title<tab>url " gives
            // folders Work and News holding one link. Any segments after a link are ignored, so no
            // title, folder name or URL may contain a backslash, and a folder name must not end
            // with a space.
            if (fav[idx].EndsWith(" "))
            {
                FavNode link = new FavNode
                {
                    IsFolder = false,
                    Name = fav[idx].Trim(),
                    Text = fav[idx].Trim(),
                    ImageIndex = 1,
                    SelectedImageIndex = 1
                };
                nodes.Add(link);
                return;
            }

            // Folders are merged by key, so several saved paths share one folder node. Key lookup
            // in TreeNodeCollection ignores case. Links are never merged, so duplicate entries
            // give duplicate nodes.
            if (!nodes.ContainsKey(fav[idx]))
            {
                FavNode node = new FavNode
                {
                    IsFolder = true,
                    Name = fav[idx],
                    Text = fav[idx],
                    ImageIndex = 0,
                    SelectedImageIndex = 0
                };
                nodes.Add(node);
                if (idx < fav.Length - 1)
                    MakeBranch(fav, idx + 1, node.Nodes);
            }
            else
            {
                TreeNode[] nn = nodes.Find(fav[idx], false);
                if (idx < fav.Length - 1)
                    MakeBranch(fav, idx + 1, nn[0].Nodes);
            }
        }
        private void Tree_Click(object sender, EventArgs e)
        {
        }
        private void FrmFavs_Deactivate(object sender, EventArgs e)
        {
        }
        public void SaveFavs()
        {
            var fs = Properties.Settings.Default.Favs;
            // The settings collection is rebuilt from scratch. The order of the tree becomes the
            // order of the entries.
            fs.Clear();
            foreach (FavNode n in Tree.Nodes)
                n.SaveToFav();
            Properties.Settings.Default.Save();
        }
        FavNode dragged = null;
        private void Tree_ItemDrag(object sender, ItemDragEventArgs e)
        {
            dragged = (FavNode)e.Item;
            Tree.DoDragDrop(e.Item, DragDropEffects.All);
        }
        private void Tree_DragOver(object sender, DragEventArgs e)
        {
            var pt = Tree.PointToClient(new System.Drawing.Point(e.X, e.Y));
            // A drop in the leftmost 20 pixels moves the node to the end of the root level.
            // Elsewhere it may only land on a folder that is not inside the dragged node.
            if(pt.X < 20)
            {
                e.Effect = DragDropEffects.Move;
                Tree.SelectedNode = null;
            }
            else
            {
                var n = (FavNode)Tree.GetNodeAt(pt.X, pt.Y);
                if (n != null && n != dragged && n.IsFolder && !dragged.HasInChildren(n))
                {
                    e.Effect = DragDropEffects.Move;
                    // Selection doubles as the highlight for the drop target.
                    Tree.SelectedNode = n;
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                    Tree.SelectedNode = null;
                }
            }
        }
        private void Tree_DragDrop(object sender, DragEventArgs e)
        {
            var pt = Tree.PointToClient(new System.Drawing.Point(e.X, e.Y));
            if (pt.X < 20)
            {
                dragged.Remove();
                Tree.Nodes.Add(dragged);
                Tree.SelectedNode = dragged;
            }
            else
            {
                var n = (FavNode)Tree.GetNodeAt(pt.X, pt.Y);
                dragged.Remove();
                n.Nodes.Add(dragged);
                Tree.SelectedNode = dragged;
            }
        }
        private void Tree_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            // The fonts are static, so they are built only once and shared by every instance.
            if (f1 == null)
            {
                f1 = new System.Drawing.Font(Tree.Font, System.Drawing.FontStyle.Bold);
                f2 = Tree.Font;
            }
            e.DrawDefault = false;
            // Folders give one part and links give two. The URL is drawn 8 pixels after the bold
            // title's measured width.
            string[] p = ((FavNode)e.Node).TitleAndUrl();
            var sz = e.Graphics.MeasureString(p[0], f1);
            e.Graphics.DrawString(p[0], f1, e.Node.IsSelected ? System.Drawing.Brushes.White : System.Drawing.Brushes.Black, e.Bounds.X, e.Bounds.Y+1);
            if (p.Length > 1)
                e.Graphics.DrawString(p[1], f2, e.Node.IsSelected ? System.Drawing.Brushes.DarkOrange : System.Drawing.Brushes.DarkOrange, e.Bounds.X + sz.Width + 8, e.Bounds.Y + 1);
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            if (Tree.SelectedNode != null)
            {
                foreach(FavNode node in ((FavNode)Tree.SelectedNode).CollectLinks())
                {
                    // The argument differs between a menu click and a call from a double-click or
                    // Enter, where sender is null.
                    var bc = BrowserForm.Instance.AddBrowser(sender == null);
                    bc.LoadUrl(node.TitleAndUrl()[1]);
                }
            }
        }

        private void Tree_MouseDown(object sender, MouseEventArgs e)
        {
            // Runs for every mouse button, so a right-click selects the node under the cursor
            // before the context menu acts on it.
            FavNode n = (FavNode)Tree.GetNodeAt(e.X, e.Y);
            if(n != null)
                Tree.SelectedNode = n;
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if(Tree.SelectedNode != null)
                Tree.SelectedNode.Remove();
        }

        private void btnNewFolder_Click(object sender, EventArgs e)
        {
            FavNode n = new FavNode
            {
                IsFolder = true,
                Name = "New Folder",
                Text = "New Folder",
                ImageIndex = 0,
                SelectedImageIndex = 0
            };
            if(Tree.SelectedNode != null && ((FavNode)Tree.SelectedNode).IsFolder)
            {
                Tree.SelectedNode.Nodes.Add(n);
                Tree.SelectedNode.Expand();
            }
            else
                Tree.Nodes.Add(n);
        }

        private void Tree_DoubleClick(object sender, EventArgs e)
        {
            btnOpen_Click(null, null);
            Close();
        }

        private void editToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if(Tree.SelectedNode != null)
            {
                DontClose = true;
                FavNode n = (FavNode)Tree.SelectedNode;
                FrmFavEditor f = new FrmFavEditor();
                f.txtTitle.Text = n.TitleAndUrl()[0];
                if (n.IsFolder)
                    f.txtUrl.Hide();
                else
                    f.txtUrl.Text = n.TitleAndUrl()[1].TrimEnd();
                if (f.ShowDialog() == DialogResult.OK)
                    n.Text = f.txtTitle.Text + (n.IsFolder ? "" : sepUrl + f.txtUrl.Text + ' ');
                f.Dispose();
                DontClose = false;
            }
        }

        bool DontClose = false;
        private void FrmFavs_FormClosed(object sender, FormClosedEventArgs e)
        {
            // This is the only place where changes are saved.
            SaveFavs();
            // Clearing Instance makes OpenUp build a fresh form next time.
            Instance = null;
            Dispose();
        }

        private void FrmFavs_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview sends keys here before the tree sees them. Escape closes the window,
            // which also saves.
            if(Form.ActiveForm == this)
            {
                if(e.KeyCode == Keys.Escape)
                {
                    Close();
                    e.Handled = true;
                }
                else
                if (e.KeyCode == Keys.Return)
                    btnOpen_Click(null, null);
            }
        }

        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        private void btnMoveUp_Click(object sender, EventArgs e)
        {
            var node = (FavNode)Tree.SelectedNode;
            if(node != null)
            {
                node.MoveUp();
                // The node is removed and reinserted during the move, so it is selected again
                // afterwards.
                Tree.SelectedNode = node;
            }
        }

        private void btnMoveDown_Click(object sender, EventArgs e)
        {
            var node = (FavNode)Tree.SelectedNode;
            if (node != null)
            {
                node.MoveDown();
                Tree.SelectedNode = node;
            }
        }

        private System.ComponentModel.IContainer components = null;
        private TreeView Tree;
        private ImageList imageList1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem btnOpen;
        private ToolStripMenuItem btnNewFolder;
        private ToolStripMenuItem btnDelete;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem btnMoveUp;
        private ToolStripMenuItem btnMoveDown;
        private ToolStripSeparator toolStripSeparator3;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmFavs));
            this.Tree = new TreeView();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.btnOpen = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.btnNewFolder = new ToolStripMenuItem();
            this.editToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.btnDelete = new ToolStripMenuItem();
            this.btnMoveUp = new ToolStripMenuItem();
            this.btnMoveDown = new ToolStripMenuItem();
            this.imageList1 = new ImageList(this.components);
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // Tree
            // 
            this.Tree.AllowDrop = true;
            this.Tree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.Tree.ContextMenuStrip = this.contextMenuStrip1;
            this.Tree.DrawMode = TreeViewDrawMode.OwnerDrawText;
            this.Tree.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Tree.FullRowSelect = true;
            this.Tree.HideSelection = false;
            this.Tree.ImageIndex = 0;
            this.Tree.ImageList = this.imageList1;
            this.Tree.Location = new System.Drawing.Point(3, 27);
            this.Tree.Name = "Tree";
            this.Tree.SelectedImageIndex = 0;
            this.Tree.ShowLines = false;
            this.Tree.ShowRootLines = false;
            this.Tree.Size = new System.Drawing.Size(600, 396);
            this.Tree.TabIndex = 0;
            this.Tree.DrawNode += new DrawTreeNodeEventHandler(this.Tree_DrawNode);
            this.Tree.ItemDrag += new ItemDragEventHandler(this.Tree_ItemDrag);
            this.Tree.Click += new EventHandler(this.Tree_Click);
            this.Tree.DragDrop += new DragEventHandler(this.Tree_DragDrop);
            this.Tree.DragOver += new DragEventHandler(this.Tree_DragOver);
            this.Tree.DoubleClick += new EventHandler(this.Tree_DoubleClick);
            this.Tree.MouseDown += new MouseEventHandler(this.Tree_MouseDown);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.BackgroundImage = Properties.Resources.white;
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                this.btnOpen,
                this.toolStripSeparator2,
                this.btnNewFolder,
                this.editToolStripMenuItem,
                this.toolStripSeparator1,
                this.btnMoveUp,
                this.btnMoveDown,
                this.toolStripSeparator3,
                this.btnDelete});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(204, 176);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // btnOpen
            // 
            this.btnOpen.Image = Properties.Resources.doc_empty_icon_16;
            this.btnOpen.ImageScaling = ToolStripItemImageScaling.None;
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(203, 22);
            this.btnOpen.Text = "Open";
            this.btnOpen.Click += new EventHandler(this.btnOpen_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(200, 6);
            // 
            // btnNewFolder
            // 
            this.btnNewFolder.Image = Properties.Resources.folder_open_icon_16;
            this.btnNewFolder.ImageScaling = ToolStripItemImageScaling.None;
            this.btnNewFolder.Name = "btnNewFolder";
            this.btnNewFolder.ShortcutKeys = Keys.Control | Keys.N;
            this.btnNewFolder.Size = new System.Drawing.Size(203, 22);
            this.btnNewFolder.Text = "New Folder";
            this.btnNewFolder.Click += new EventHandler(this.btnNewFolder_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.Image = Properties.Resources.doc_edit_icon_16;
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.ShortcutKeys = Keys.F2;
            this.editToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.editToolStripMenuItem.Text = "Edit";
            this.editToolStripMenuItem.Click += new EventHandler(this.editToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(200, 6);
            // 
            // btnDelete
            // 
            this.btnDelete.Image = Properties.Resources.delete_icon_16;
            this.btnDelete.ImageScaling = ToolStripItemImageScaling.None;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.ShortcutKeys = Keys.Control | Keys.Delete;
            this.btnDelete.Size = new System.Drawing.Size(203, 22);
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            // 
            // btnMoveUp
            // 
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.ShortcutKeys = Keys.Control | Keys.Up;
            this.btnMoveUp.Size = new System.Drawing.Size(203, 22);
            this.btnMoveUp.Text = "Move Up";
            this.btnMoveUp.Click += new EventHandler(this.btnMoveUp_Click);
            // 
            // btnMoveDown
            // 
            this.btnMoveDown.Name = "btnMoveDown";
            this.btnMoveDown.ShortcutKeys = Keys.Control | Keys.Down;
            this.btnMoveDown.Size = new System.Drawing.Size(203, 22);
            this.btnMoveDown.Text = "Move Down";
            this.btnMoveDown.Click += new EventHandler(this.btnMoveDown_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "folder.png");
            this.imageList1.Images.SetKeyName(1, "page.png");
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(200, 6);
            // 
            // FrmFavs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(606, 426);
            this.Controls.Add(this.Tree);
            this.KeyPreview = true;
            this.Name = "FrmFavs";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Show;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "WebRaptor // Favs";
            this.TopMost = true;
            this.Deactivate += new EventHandler(this.FrmFavs_Deactivate);
            this.FormClosed += new FormClosedEventHandler(this.FrmFavs_FormClosed);
            this.KeyDown += new KeyEventHandler(this.FrmFavs_KeyDown);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
