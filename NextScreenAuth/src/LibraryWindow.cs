/*
 * Shows the movie, image, flash, telop and web folders under the owner NsAuthor's data folder as a
 * tree. It copies user-picked files into those folders and hands nodes to the owner for dragging,
 * previews, editing and hover thumbnails. RefreshTree rebuilds all nodes from disk on load and
 * after copies, carrying open folders and the selection across by FullPath; FindNode turns such
 * relative paths back into nodes. A node's ImageIndex doubles as its kind (0 root, 1 and 2 folder,
 * 3 and up file), so the icon order in imageList1 must match the constants. Closing only hides the
 * window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Ralvanex.Component.MultiSelectTreeView;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// データフォルダのコンテンツ（movie, image, flash, telop, web）をツリーで表示するツールウィンドウ。
	/// ノードの FullPath がデータフォルダからの相対パスになり、シーケンスへドラッグして使う。
	/// </summary>
	public class LibraryWindow : Form
	{
		#region 定数

		/// <summary>
		/// Gives the order of the top-level nodes; each name is also a subfolder of the data folder
		/// and the value compared with a file's media type in CopyFilesToLibrary.
		/// </summary>
		private static readonly string[] ROOT_FOLDERS = new string[] { "movie", "image", "flash", "telop", "web" };
		/// <summary>
		/// Skipped at every level of the tree.
		/// </summary>
		private const string THUMBNAIL_FOLDER = "._fdthumb";

		// ImageIndex（1, 2 はフォルダとしてシーケンスに置かれる）
		private const int ICON_ROOT = 0;
		private const int ICON_FOLDER = 1;
		private const int ICON_FOLDER_OPEN = 2;
		private const int ICON_MOVIE = 3;
		private const int ICON_IMAGE = 4;
		private const int ICON_FLASH = 5;
		private const int ICON_TELOP = 6;
		private const int ICON_WEB = 7;
		/// <summary>
		/// Used for PowerPoint files, which still count as file nodes because IsFileNode tests
		/// ImageIndex &gt;= ICON_MOVIE.
		/// </summary>
		private const int ICON_OTHER = 8;

		#endregion

		#region メンバ変数

		private MultiSelectTreeView treeView1;
		private ImageList imageList1;
		/// <summary>
		/// Captured in the constructor, before the user can resize, so SetWindowSizeToDefault can
		/// restore it.
		/// </summary>
		private Size defaultSize;

		#endregion

		public LibraryWindow()
		{
			InitializeComponent();
			defaultSize = this.Size;
		}

		private void InitializeComponent()
		{
			this.treeView1 = new MultiSelectTreeView();
			this.imageList1 = new ImageList();
			this.SuspendLayout();
			//
			// imageList1
			//
			this.imageList1.ImageSize = new Size(16, 16);
			this.imageList1.Images.Add(CreateIcon(Color.DimGray, false));
			this.imageList1.Images.Add(CreateIcon(Color.Goldenrod, true));
			this.imageList1.Images.Add(CreateIcon(Color.Gold, true));
			this.imageList1.Images.Add(CreateIcon(Color.RoyalBlue, false));
			this.imageList1.Images.Add(CreateIcon(Color.SeaGreen, false));
			this.imageList1.Images.Add(CreateIcon(Color.IndianRed, false));
			this.imageList1.Images.Add(CreateIcon(Color.DarkOrange, false));
			this.imageList1.Images.Add(CreateIcon(Color.DarkCyan, false));
			this.imageList1.Images.Add(CreateIcon(Color.Silver, false));
			//
			// treeView1
			//
			this.treeView1.Dock = DockStyle.Fill;
			this.treeView1.HideSelection = false;
			this.treeView1.ImageList = this.imageList1;
			this.treeView1.PathSeparator = "\\";
			this.treeView1.Name = "treeView1";
			this.treeView1.ItemDrag += new ItemDragEventHandler(this.treeView1_ItemDrag);
			this.treeView1.DoubleClick += new EventHandler(this.treeView1_DoubleClick);
			this.treeView1.MouseMove += new MouseEventHandler(this.treeView1_MouseMove);
			this.treeView1.MouseLeave += new EventHandler(this.treeView1_MouseLeave);
			this.treeView1.AfterExpand += new TreeViewEventHandler(this.treeView1_AfterExpand);
			this.treeView1.AfterCollapse += new TreeViewEventHandler(this.treeView1_AfterCollapse);
			//
			// LibraryWindow
			//
			this.ClientSize = new Size(216, 460);
			this.Controls.Add(this.treeView1);
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.Name = "LibraryWindow";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "ライブラリ";
			this.Load += new EventHandler(this.LibraryWindow_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.LibraryWindow_Closing);
			this.ResumeLayout(false);
		}

		// 単色の小さなアイコン（フォルダはつまみ付き）
		private static Bitmap CreateIcon(Color color, bool folder)
		{
			// Draws a 14x10 body at (1,4) with a gray outline; folders add a 6x3 tab at (1,2) that
			// overlaps the body by one row.
			Bitmap bmp = new Bitmap(16, 16);
			using (Graphics g = Graphics.FromImage(bmp))
			using (SolidBrush b = new SolidBrush(color))
			{
				if (folder)
				{
					g.FillRectangle(b, 1, 2, 6, 3);
				}
				g.FillRectangle(b, 1, 4, 14, 10);
				g.DrawRectangle(Pens.Gray, 1, 4, 13, 9);
			}
			return bmp;
		}

		#region プロパティ

		public MultiTreeNodeCollection SelectedTreeViewNodes
		{
			get { return treeView1.SelectedNodes; }
		}

		private NsAuthor Author
		{
			// Assumes the window was shown with an NsAuthor as Owner; RefreshTree and most event
			// handlers go through this cast.
			get { return (NsAuthor)Owner; }
		}

		#endregion

		#region 公開メソッド

		public void AddMovie()
		{
			AddFiles("movie", "動画ファイルを選択してください。", "動画ファイル");
		}

		public void AddPicture()
		{
			AddFiles("image", "静止画ファイルを選択してください。", "静止画ファイル");
		}

		public void AddFlash()
		{
			AddFiles("flash", "フラッシュファイルを選択してください。", "フラッシュファイル");
		}

		/// <summary>
		/// 最上位のノード（movie, telop など）を選択して開く
		/// </summary>
		public void SelectTreeNode(string name)
		{
			foreach (TreeNode node in treeView1.Nodes)
			{
				// Case-insensitive match on top-level text only; an unknown name leaves the
				// selection unchanged.
				if (string.Compare(node.Text, name, true) == 0)
				{
					treeView1.SelectSingleNode(node);
					node.Expand();
					node.EnsureVisible();
					return;
				}
			}
		}

		/// <summary>
		/// ツリーを読み直し、データフォルダからの相対パス（image\PowerPoint\x_ppt など）のノードを選択する
		/// </summary>
		public void SelectTreeNodeAtPath(string relativePath)
		{
			// Refreshing first gives a file just written to disk a node that FindNode can reach.
			RefreshTree();
			TreeNode node = FindNode(relativePath);
			if (node != null)
			{
				treeView1.SelectSingleNode(node);
				node.EnsureVisible();
			}
		}

		public void SetWindowSizeToDefault()
		{
			this.Size = defaultSize;
		}

		/// <summary>
		/// データフォルダを読み直してツリーを作る。開いていたフォルダと選択は残す
		/// </summary>
		private void RefreshTree()
		{
			List<string> expanded = new List<string>();
			// Paths are saved before Nodes.Clear discards the old TreeNode objects and are mapped
			// to the new nodes by FullPath.
			CollectExpanded(treeView1.Nodes, expanded);
			List<string> selected = new List<string>();
			foreach (TreeNode tn in treeView1.SelectedNodes)
			{
				selected.Add(tn.FullPath);
			}

			treeView1.BeginUpdate();
			treeView1.ClearSelection();
			treeView1.Nodes.Clear();
			string dataDir = Author.Config.DataDir;
			foreach (string root in ROOT_FOLDERS)
			{
				TreeNode rootNode = new TreeNode(root, ICON_ROOT, ICON_ROOT);
				rootNode.Name = root;
				// Only a temp folder directly under web is hidden; deeper temp folders stay in the
				// tree.
				AddChildNodes(rootNode, Path.Combine(dataDir, root), root == "web");
				treeView1.Nodes.Add(rootNode);
			}
			// CollectExpanded lists parents before children, and FindNode also expands ancestors
			// on the way down.
			foreach (string path in expanded)
			{
				TreeNode tn = FindNode(path);
				if (tn != null)
				{
					tn.Expand();
				}
			}
			treeView1.EndUpdate();

			List<TreeNode> reselect = new List<TreeNode>();
			foreach (string path in selected)
			{
				TreeNode tn = FindNode(path);
				if (tn != null)
				{
					reselect.Add(tn);
				}
			}
			// Paths whose file or folder vanished from disk are dropped without notice.
			treeView1.SelectNodes(reselect);
		}

		#endregion

		#region ツリーの作成

		private void AddChildNodes(TreeNode parent, string dir, bool isWebRoot)
		{
			// A missing root folder yields a root node with no children.
			if (!Directory.Exists(dir))
			{
				return;
			}
			// An I/O error stops listing this folder without notice; nodes added before it stay.
			try
			{
				string[] dirs = Directory.GetDirectories(dir);
				// Sorted so folders, then files, appear in name order whatever order the file
				// system returns.
				Array.Sort(dirs, StringComparer.OrdinalIgnoreCase);
				foreach (string sub in dirs)
				{
					string name = Path.GetFileName(sub);
					// サムネールの置き場と、Web切替効果の一時フォルダは出さない
					if (name == THUMBNAIL_FOLDER || (isWebRoot && string.Compare(name, "temp", true) == 0))
					{
						continue;
					}
					TreeNode node = new TreeNode(name, ICON_FOLDER, ICON_FOLDER);
					node.Name = name;
					// Passes false, so only the web root itself gets the temp-folder rule.
					AddChildNodes(node, sub, false);
					parent.Nodes.Add(node);
				}
				string[] files = Directory.GetFiles(dir);
				Array.Sort(files, StringComparer.OrdinalIgnoreCase);
				foreach (string file in files)
				{
					string name = Path.GetFileName(file);
					int icon = GetIconIndex(name);
					// -1 hides the file, e.g. a dot-prefixed name or an extension GetMediaType
					// does not map.
					if (icon < 0)
					{
						continue;
					}
					TreeNode node = new TreeNode(name, icon, icon);
					node.Name = name;
					parent.Nodes.Add(node);
				}
			}
			catch
			{
			}
		}

		// 拡張子からアイコンを決める。ライブラリに出さないファイルは -1
		private static int GetIconIndex(string fileName)
		{
			string ext = Path.GetExtension(fileName);
			// Dot-prefixed names are hidden whatever their extension, e.g. ._x.jpg.
			if (fileName.StartsWith("."))
			{
				return -1;
			}
			// Tested before the media-type lookup, so .ppt and .pptx get ICON_OTHER whatever
			// GetMediaType returns.
			if (IsPowerPointFile(fileName))
			{
				return ICON_OTHER;
			}
			switch (NsExtension.GetMediaType(ext))
			{
				case NsExtension.MediaTypes.Movie:
					return ICON_MOVIE;
				case NsExtension.MediaTypes.Image:
					return ICON_IMAGE;
				case NsExtension.MediaTypes.Flash:
					return ICON_FLASH;
				case NsExtension.MediaTypes.Telop:
					return ICON_TELOP;
				case NsExtension.MediaTypes.Web:
					return ICON_WEB;
			}
			return -1;
		}

		private static bool IsPowerPointFile(string fileName)
		{
			string ext = Path.GetExtension(fileName).ToLower();
			return ext == ".ppt" || ext == ".pptx";
		}

		private static bool IsFileNode(TreeNode node)
		{
			// Root (0) and folder (1, 2) icons lie below ICON_MOVIE; null counts as not a file.
			return node != null && node.ImageIndex >= ICON_MOVIE;
		}

		private void CollectExpanded(TreeNodeCollection nodes, List<string> list)
		{
			foreach (TreeNode tn in nodes)
			{
				// Collapsed nodes are not descended, so an open folder inside a closed one is not
				// remembered.
				if (tn.IsExpanded)
				{
					list.Add(tn.FullPath);
					CollectExpanded(tn.Nodes, list);
				}
			}
		}

		// 相対パス（\ でも / でもよい）のノードを探す。途中のフォルダは開く
		private TreeNode FindNode(string relativePath)
		{
			// "image/PowerPoint/x_ppt" gives three names, matched case-insensitively level by
			// level; an empty or separator-only path returns null.
			string[] names = relativePath.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
			TreeNodeCollection nodes = treeView1.Nodes;
			TreeNode found = null;
			foreach (string name in names)
			{
				TreeNode next = null;
				foreach (TreeNode tn in nodes)
				{
					if (string.Compare(tn.Text, name, true) == 0)
					{
						next = tn;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				// Each ancestor is expanded once its child is found; the last node is not
				// expanded, and ancestors stay expanded even if a later name fails.
				if (found != null)
				{
					found.Expand();
				}
				found = next;
				nodes = next.Nodes;
			}
			return found;
		}

		// ライブラリの相対パスを、この環境のフルパスにする
		private string GetFullPath(TreeNode node)
		{
			// Tree paths use backslash (PathSeparator) and are converted to the platform separator
			// before joining.
			return Path.Combine(Author.Config.DataDir, node.FullPath.Replace('\\', Path.DirectorySeparatorChar));
		}

		#endregion

		#region ファイルの追加

		/// <summary>
		/// 選んだファイルをデータフォルダの root（選択中のフォルダが同じ root の下ならそのフォルダ）にコピーする
		/// </summary>
		private void AddFiles(string root, string title, string filterName)
		{
			string pattern = NsExtension.GetRegexString(root).ToString();
			// Turns the extension regex into a dialog pattern by string substitution, e.g.
			// (?:\.jpg$)|(?:\.png$) becomes *.jpg|*.png and then *.jpg;*.png; the bars must go
			// because Filter uses | between label and pattern.
			pattern = pattern.Replace("(?:\\", "*").Replace("$)", "").Replace("|", ";");
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Title = title;
				dlg.Filter = string.Format("{0}({1})|{1}", filterName, pattern);
				dlg.Multiselect = true;
				if (dlg.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				CopyFilesToLibrary(root, dlg.FileNames);
			}
		}

		/// <summary>
		/// ファイルをライブラリにコピーし、ツリーで選択する
		/// </summary>
		private void CopyFilesToLibrary(string root, string[] files)
		{
			string relDir = root;
			// The target is the root folder unless the first selected node (a file's parent
			// folder) lies under the same root, compared by the first FullPath segment.
			if (treeView1.SelectedNodes.Count > 0)
			{
				TreeNode sel = treeView1.SelectedNodes[0];
				if (IsFileNode(sel))
				{
					sel = sel.Parent;
				}
				if (sel != null && string.Compare(sel.FullPath.Split('\\')[0], root, true) == 0)
				{
					relDir = sel.FullPath;
				}
			}
			string destDir = Path.Combine(Author.Config.DataDir, relDir.Replace('\\', Path.DirectorySeparatorChar));

			List<string> copied = new List<string>();
			try
			{
				Directory.CreateDirectory(destDir);
				foreach (string file in files)
				{
					string name = Path.GetFileName(file);
					// フォルダの種類（NsExtension の拡張子）でないファイルは入れない
					if (NsExtension.GetMediaType(Path.GetExtension(file)) != root)
					{
						MessageBox.Show(this, string.Format("このフォルダには追加できない種類のファイルです。{0}{0}{1}", Environment.NewLine, name), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						continue;
					}
					string dest = Path.Combine(destDir, name);
					// When source and destination are the same file the copy is skipped, but the
					// file is still recorded so it gets selected.
					if (string.Compare(Path.GetFullPath(file), Path.GetFullPath(dest), true) != 0)
					{
						if (File.Exists(dest))
						{
							string msg = string.Format("同名のファイルがライブラリ内に存在します。上書きしますか？{0}{0}{1}", Environment.NewLine, name);
							DialogResult dr = MessageBox.Show(this, msg, this.Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
							if (dr == DialogResult.Cancel)
							{
								// Cancel stops the remaining files; files copied earlier are still
								// selected and thumbnailed below.
								break;
							}
							if (dr == DialogResult.No)
							{
								continue;
							}
						}
						File.Copy(file, dest, true);
					}
					// Backslash-joined to match the tree's FullPath, which FindNode expects.
					copied.Add(relDir + "\\" + name);
				}
			}
			catch (Exception ex)
			{
				// An exception ends the loop; files recorded before it are still refreshed and
				// selected.
				MessageBox.Show(this, "ファイルの追加に失敗しました。" + Environment.NewLine + ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			// Runs even when nothing was copied, so files copied before an error still appear.
			RefreshTree();
			List<TreeNode> nodes = new List<TreeNode>();
			foreach (string path in copied)
			{
				TreeNode tn = FindNode(path);
				if (tn != null)
				{
					nodes.Add(tn);
				}
			}
			treeView1.SelectNodes(nodes);
			if (nodes.Count > 0)
			{
				nodes[0].EnsureVisible();
			}

			// 追加したファイルのサムネールを作っておく
			if (copied.Count > 0 && Author.Config.BasicSpec.UseThumbnail)
			{
				new Thumbnail(copied, Author.Config, true, false).CreateASync();
				Author.ClearThumbnailFilePath();
			}
		}

		#endregion

		#region イベント

		private void LibraryWindow_Load(object sender, EventArgs e)
		{
			RefreshTree();
		}

		/// <summary>
		/// 閉じるときは位置を保存して隠すだけにする（ほかのツールウィンドウと同じ）
		/// </summary>
		private void LibraryWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Author.SaveCurrentWindowPosAndSizeOnEditStage();

			// Cancelling the close keeps the form alive for the owner to show again; the menu
			// check is cleared to match.
			e.Cancel = true;
			Author.menuItem_LibraryWindow.Checked = false;
			this.Visible = false;
		}

		private void treeView1_ItemDrag(object sender, ItemDragEventArgs e)
		{
			TreeNode node = e.Item as TreeNode;
			if (node == null)
			{
				return;
			}
			// Dragging an unselected node replaces the selection with it; dragging a selected node
			// drags the whole selection.
			if (!treeView1.SelectedNodes.Contains(node))
			{
				treeView1.SelectSingleNode(node);
			}
			Author.HideThumbnailWindow();
			// シーケンスのドロップ先は MultiTreeNodeCollection があるかを見る
			MultiTreeNodeCollection data = new MultiTreeNodeCollection();
			data.AddRange(treeView1.SelectedNodes);
			DoDragDrop(data, DragDropEffects.Copy);
		}

		/// <summary>
		/// テロップ・Webは編集画面を開き、動画・静止画・フラッシュはプレビューする
		/// </summary>
		private void treeView1_DoubleClick(object sender, EventArgs e)
		{
			// Acts only on the first selected node; roots and folders are ignored.
			TreeNode node = treeView1.SelectedNodes.Count > 0 ? treeView1.SelectedNodes[0] : null;
			if (!IsFileNode(node))
			{
				return;
			}
			Author.HideThumbnailWindow();
			string ext = Path.GetExtension(node.Text);
			if (IsPowerPointFile(node.Text))
			{
				Author.ShowPptToImageForm(GetFullPath(node));
				return;
			}
			switch (NsExtension.GetMediaType(ext))
			{
				case NsExtension.MediaTypes.Telop:
					// An .xml telop opens ShowEditText, any other telop ShowEditPlainText; editors
					// get the relative path, previews the full path.
					if (string.Compare(ext, ".xml", true) == 0)
					{
						Author.ShowEditText(node.FullPath);
					}
					else
					{
						Author.ShowEditPlainText(node.FullPath);
					}
					break;
				case NsExtension.MediaTypes.Web:
					Author.ShowEditWeb(node.FullPath);
					break;
				case NsExtension.MediaTypes.Movie:
					Author.LaunchFdMediaPlayer(GetFullPath(node), NsAuthor.FdMediaPlayerModes.Movie, this);
					break;
				case NsExtension.MediaTypes.Image:
					Author.LaunchFdMediaPlayer(GetFullPath(node), NsAuthor.FdMediaPlayerModes.Image, this);
					break;
				case NsExtension.MediaTypes.Flash:
					Author.LaunchFdMediaPlayer(GetFullPath(node), NsAuthor.FdMediaPlayerModes.Flash, this);
					break;
			}
		}

		private void treeView1_MouseMove(object sender, MouseEventArgs e)
		{
			// Thumbnails follow only a hovering mouse; with any button held, e.g. during a drag,
			// the current state is left alone.
			if (e.Button != MouseButtons.None)
			{
				return;
			}
			TreeNode node = treeView1.GetNodeAt(e.X, e.Y);
			if (!IsFileNode(node) || IsPowerPointFile(node.Text))
			{
				Author.HideThumbnailWindow();
				return;
			}
			Author.ShowThumbnailWindow(node.FullPath, treeView1.PointToScreen(e.Location), -1, false);
		}

		private void treeView1_MouseLeave(object sender, EventArgs e)
		{
			Author.HideThumbnailWindow();
		}

		private void treeView1_AfterExpand(object sender, TreeViewEventArgs e)
		{
			// Only folder nodes swap icons, roots keep ICON_ROOT; SelectedImageIndex is set too so
			// selecting the node does not show another icon.
			if (e.Node.ImageIndex == ICON_FOLDER)
			{
				e.Node.ImageIndex = ICON_FOLDER_OPEN;
				e.Node.SelectedImageIndex = ICON_FOLDER_OPEN;
			}
		}

		private void treeView1_AfterCollapse(object sender, TreeViewEventArgs e)
		{
			if (e.Node.ImageIndex == ICON_FOLDER_OPEN)
			{
				e.Node.ImageIndex = ICON_FOLDER;
				e.Node.SelectedImageIndex = ICON_FOLDER;
			}
		}

		#endregion
	}
}
