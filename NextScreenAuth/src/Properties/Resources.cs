/*
 * Loads embedded resources by name through one ResourceManager, created on first use for this
 * assembly's Properties.Resources set. CheckStatus_NG returns the object stored under that name,
 * cast to Bitmap.
 */
namespace Ralvanex.NextScreen.NextScreenAuthor.Properties
{
	/// <summary>
	/// Properties/Resources.resx に埋め込んだリソース
	/// </summary>
	internal class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if( resourceMan == null )
				{
					resourceMan = new global::System.Resources.ResourceManager( "Ralvanex.NextScreen.NextScreenAuthor.Properties.Resources", typeof( Resources ).Assembly );
				}
				return resourceMan;
			}
		}

		/// <summary>
		/// ファイルが見つからないコンテンツに重ねるアイコン
		/// </summary>
		internal static global::System.Drawing.Bitmap CheckStatus_NG
		{
			get { return ( (global::System.Drawing.Bitmap)( ResourceManager.GetObject( "CheckStatus_NG" ) ) ); }
		}
	}
}
