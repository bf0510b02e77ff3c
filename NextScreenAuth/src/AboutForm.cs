/*
 * Builds a fixed-size version dialog and fills its labels on Load. Product, edition and the two
 * link labels come from the owning NsAuthor when there is one. The version comes from the
 * application, and the license line from the stored editor key.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// バージョン情報ダイアログ
	/// </summary>
	public class AboutForm : Form
	{
		private Label label_Product;
		private Label label_Version;
		private Label label_Edition;
		private Label label_Key;
		private LinkLabel linkLabel_Support;
		private LinkLabel linkLabel_Resaler;
		private Button button_OK;

		public AboutForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label_Product = new Label();
			this.label_Version = new Label();
			this.label_Edition = new Label();
			this.label_Key = new Label();
			this.linkLabel_Support = new LinkLabel();
			this.linkLabel_Resaler = new LinkLabel();
			this.button_OK = new Button();
			this.SuspendLayout();
			this.label_Product.Font = new Font("MS UI Gothic", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(128)));
			this.label_Product.Location = new Point(16, 16);
			this.label_Product.Name = "label_Product";
			this.label_Product.Size = new Size(330, 20);
			this.label_Version.Location = new Point(16, 44);
			this.label_Version.Name = "label_Version";
			this.label_Version.Size = new Size(330, 16);
			this.label_Edition.Location = new Point(16, 64);
			this.label_Edition.Name = "label_Edition";
			this.label_Edition.Size = new Size(330, 16);
			this.label_Key.Location = new Point(16, 84);
			this.label_Key.Name = "label_Key";
			this.label_Key.Size = new Size(330, 16);
			this.linkLabel_Support.Location = new Point(16, 108);
			this.linkLabel_Support.Name = "linkLabel_Support";
			this.linkLabel_Support.Size = new Size(330, 16);
			this.linkLabel_Support.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
			this.linkLabel_Resaler.Location = new Point(16, 128);
			this.linkLabel_Resaler.Name = "linkLabel_Resaler";
			this.linkLabel_Resaler.Size = new Size(330, 16);
			this.linkLabel_Resaler.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
			this.button_OK.DialogResult = DialogResult.OK;
			this.button_OK.Location = new Point(271, 156);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new Size(75, 23);
			this.button_OK.TabIndex = 0;
			this.button_OK.Text = "OK";
			this.AcceptButton = this.button_OK;
			this.CancelButton = this.button_OK;
			this.ClientSize = new Size(362, 191);
			this.Controls.Add(this.label_Product);
			this.Controls.Add(this.label_Version);
			this.Controls.Add(this.label_Edition);
			this.Controls.Add(this.label_Key);
			this.Controls.Add(this.linkLabel_Support);
			this.Controls.Add(this.linkLabel_Resaler);
			this.Controls.Add(this.button_OK);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "バージョン情報";
			this.Load += new EventHandler(this.AboutForm_Load);
			this.ResumeLayout(false);
		}

		private void AboutForm_Load( object sender, EventArgs e )
		{
			string product = "NextScreen Editor";
			// Without an NsAuthor owner, the default product name is used and the edition and link
			// labels keep their initial state.
			NsAuthor owner = this.Owner as NsAuthor;
			if( owner != null )
			{
				product = owner.dialogCommonTitle;
				label_Edition.Text = string.Format( "{0} Edition", Enum.GetName( typeof( NextScreenDefine.Grades ), owner.grade ) );
				SetLink( linkLabel_Support, owner.ExProductInfo.Support, owner.ExProductInfo.SupportUrl );
				SetLink( linkLabel_Resaler, owner.ExProductInfo.Resaler, owner.ExProductInfo.ResalerUrl );
			}
			this.Text = product + " のバージョン情報";
			label_Product.Text = product;
			label_Version.Text = "バージョン " + Application.ProductVersion;

			LicenseKey lk = new LicenseKey( LicenseKey.NextScreenApp.Editor );
			if( lk.GetUserKey() )
			{
				label_Key.Text = "ライセンスキー：" + lk.MaskKey;
				if( lk.AuthTrialKey( lk.Key, false ) )
				{
					string start = lk.ReadFromRegistry();
					// Remaining days appear only for a trial key whose start date is already
					// recorded; an empty registry value adds nothing.
					if( start.Length > 0 )
					{
						label_Key.Text += string.Format( "（試用版 残り {0} 日）", lk.GetRemnantsOfDays( start ) );
					}
				}
			}
		}

		private static void SetLink( LinkLabel link, string text, string url )
		{
			link.Text = text;
			link.Tag = url;
			// An entry with empty text hides its link. The shared click handler opens the address
			// kept in Tag, and ignores a null or empty Tag.
			link.Visible = text.Length > 0;
		}

		private void linkLabel_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
		{
			string url = ((LinkLabel)sender).Tag as string;
			if( !string.IsNullOrEmpty( url ) )
			{
				try
				{
					System.Diagnostics.Process.Start( url );
				}
				catch
				{
				}
			}
		}
	}
}
