/*
 * Keeps each channel's upload destinations in an XML file inside the channel folder. ReadFromXml
 * must run first: it parses the file, caps each channel's destinations, and rebuilds
 * ChannelDestinaions in the order of the channel list given to the constructor. Channels with no
 * saved settings get empty entries, and entries for channels no longer listed are kept at the end.
 * WriteToXml writes that whole list back, so settings of removed channels survive a save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// チャネルごとのアップロード先の設定です。
	/// チャネルフォルダの destinations.xml に保存します（channel*.xml と重ならない名前）。
	/// </summary>
	public class ChannelConfig
	{
		/// <summary>
		/// 設定ファイル名
		/// </summary>
		public const string FileName = "destinations.xml";

		private string channelDir;
		private ArrayList channels;
		/// <summary>
		/// Null until ReadFromXml runs; afterwards it holds one entry per listed channel, followed
		/// by leftover entries from the file.
		/// </summary>
		private List<ChannelDestinaion> channelDestinaions;

		/// <summary>
		/// チャネルごとのアップロード先の一覧。ReadFromXml の前は null です。
		/// </summary>
		public List<ChannelDestinaion> ChannelDestinaions
		{
			get { return this.channelDestinaions; }
		}

		public ChannelConfig(string channelDir, ArrayList channels, Config config)
		{
			this.channelDir = channelDir;
			this.channels = channels;
		}

		private string FilePath
		{
			get { return Path.Combine(this.channelDir, FileName); }
		}

		/// <summary>
		/// アップロード先の設定を読み込みます。各チャネルのアップロード先は maxDestination 件までです。
		/// 設定のないチャネルはアップロード先なしで一覧に入ります。
		/// </summary>
		public bool ReadFromXml(int maxDestination)
		{
			List<ChannelDestinaion> read = new List<ChannelDestinaion>();
			bool result = true;
			// A missing file is not an error: every listed channel then gets an empty entry and
			// the result is true.
			if (File.Exists(this.FilePath))
			{
				try
				{
					XmlDocument doc = new XmlDocument();
					doc.Load(this.FilePath);
					foreach (XmlElement ch in doc.SelectNodes("/NextScreen/channelconfig/channel"))
					{
						ChannelDestinaion dest = new ChannelDestinaion();
						dest.ChannelId = ch.GetAttribute("id");
						// Only the exact text "true" counts as selected; any other value or a
						// missing attribute reads as false.
						dest.Selected = ch.GetAttribute("selected") == "true";
						foreach (XmlElement d in ch.SelectNodes("destination"))
						{
							// Destinations beyond the cap are never loaded, so the next WriteToXml
							// no longer contains them. With a cap of 2 and three saved
							// destinations, only the first two are read.
							if (dest.Destination.Count >= maxDestination)
								break;
							Config.UploadInfo up = new Config.UploadInfo();
							up.DestinationId = d.GetAttribute("id");
							up.DestinationName = d.GetAttribute("name");
							up.Selected = d.GetAttribute("selected") == "true";
							up.Address = GetChildText(d, "address");
							up.Dir = GetChildText(d, "dir");
							up.User = GetChildText(d, "user");
							up.Password = GetChildText(d, "password");
							up.Port = GetChildText(d, "port");
							up.UseOldUpload = GetChildText(d, "useoldupload") == "true";
							dest.Destination.Add(up);
						}
						read.Add(dest);
					}
				}
				catch
				{
					// A load or parse failure returns false, but the list below is still built
					// from whatever entries were read before the failure, so callers get a usable
					// list either way.
					result = false;
				}
			}

			// 表示中のチャネル順に並べ、設定のないチャネルも加える
			this.channelDestinaions = new List<ChannelDestinaion>();
			if (this.channels != null)
			{
				foreach (ChannelInfo ch in this.channels)
				{
					// If the file holds two channel elements with the same id, only the first is
					// matched here; the later one stays in read and is appended as a leftover.
					ChannelDestinaion dest = read.Find(x => x.ChannelId == ch.channelId);
					if (dest == null)
					{
						dest = new ChannelDestinaion();
						dest.ChannelId = ch.channelId;
					}
					else
					{
						read.Remove(dest);
					}
					this.channelDestinaions.Add(dest);
				}
			}
			// 削除されたチャネルの設定も残す（一覧では表示されない）
			this.channelDestinaions.AddRange(read);
			return result;
		}

		/// <summary>
		/// アップロード先の設定を保存します。
		/// </summary>
		public bool WriteToXml()
		{
			try
			{
				if (!Directory.Exists(this.channelDir))
					Directory.CreateDirectory(this.channelDir);
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = true;
				// UTF8Encoding(false) writes the file without a byte order mark.
				settings.Encoding = new UTF8Encoding(false);
				using (XmlWriter w = XmlWriter.Create(this.FilePath, settings))
				{
					w.WriteStartDocument(true);
					w.WriteStartElement("NextScreen");
					w.WriteStartElement("channelconfig");
					// Before ReadFromXml the list is null, so only an empty channelconfig element
					// is written, replacing any saved settings.
					if (this.channelDestinaions != null)
					{
						foreach (ChannelDestinaion dest in this.channelDestinaions)
						{
							w.WriteStartElement("channel");
							w.WriteAttributeString("id", dest.ChannelId);
							w.WriteAttributeString("selected", dest.Selected ? "true" : "false");
							foreach (Config.UploadInfo up in dest.Destination)
							{
								w.WriteStartElement("destination");
								w.WriteAttributeString("id", up.DestinationId);
								w.WriteAttributeString("name", up.DestinationName);
								w.WriteAttributeString("selected", up.Selected ? "true" : "false");
								w.WriteElementString("address", up.Address);
								w.WriteElementString("dir", up.Dir);
								w.WriteElementString("user", up.User);
								w.WriteElementString("password", up.Password);
								w.WriteElementString("port", up.Port.ToString());
								w.WriteElementString("useoldupload", up.UseOldUpload ? "true" : "false");
								w.WriteEndElement();
							}
							w.WriteEndElement();
						}
					}
					w.WriteEndElement();
					w.WriteEndElement();
					w.WriteEndDocument();
				}
			}
			catch
			{
				// Any I/O or XML error is swallowed and reported only as false.
				return false;
			}
			return true;
		}

		private static string GetChildText(XmlElement parent, string name)
		{
			XmlNode node = parent.SelectSingleNode(name);
			// A missing child element reads as an empty string, so the string fields of UploadInfo
			// read from the file are never null.
			return node == null ? string.Empty : node.InnerText;
		}

		/// <summary>
		/// チャネルIDからチャネル名を返します。見つからなければ空文字列です。
		/// </summary>
		public string GetChannelNameById(string id)
		{
			if (this.channels != null)
			{
				foreach (ChannelInfo ch in this.channels)
				{
					if (ch.channelId == id)
						return ch.channelName;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// チャネル名からチャネルIDを返します。見つからなければ空文字列です。
		/// </summary>
		public string GetChannelIdByName(string name)
		{
			if (this.channels != null)
			{
				foreach (ChannelInfo ch in this.channels)
				{
					if (ch.channelName == name)
						return ch.channelId;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// チャネルのアップロード先を返します。なければ null です。
		/// </summary>
		public ChannelDestinaion GetDestinationsByChannelId(string id)
		{
			if (this.channelDestinaions == null)
				return null;
			// Returns null for ids not in the list, which includes every call made before
			// ReadFromXml.
			return this.channelDestinaions.Find(x => x.ChannelId == id);
		}

		/// <summary>
		/// 1つのチャネルとそのアップロード先です。
		/// </summary>
		public class ChannelDestinaion
		{
			private string channelId = string.Empty;
			private bool selected;
			private List<Config.UploadInfo> destination = new List<Config.UploadInfo>();

			public string ChannelId
			{
				get { return this.channelId; }
				set { this.channelId = value; }
			}

			public bool Selected
			{
				get { return this.selected; }
				set { this.selected = value; }
			}

			public List<Config.UploadInfo> Destination
			{
				get { return this.destination; }
				set { this.destination = value; }
			}

			public Config.UploadInfo GetDestinationByName(string name)
			{
				// Returns the first destination with that name, or null; ChannelConfigForm uses
				// this lookup to detect repeated names within a channel.
				return this.destination.Find(x => x.DestinationName == name);
			}

			public Config.UploadInfo GetDestinationById(string id)
			{
				return this.destination.Find(x => x.DestinationId == id);
			}
		}
	}
}
