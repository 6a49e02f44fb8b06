/*
 * Holds client settings and stores them as XML in a registry multi-string value. Save serializes
 * the whole object and writes the XML split into lines. Load joins those lines with newlines and
 * deserializes them, and it falls back to defaults when the value is missing or empty. Channels
 * live in a SortedList keyed by name, and ChannelConfigs is the array view that gets serialized.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.IO;
using System.Collections;

namespace DRADAVO.Client
{
	public class ClientConfig
	{
		const string configKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\norlaza.net\\client";

		public ClientConfig()
		{}

		public string DRADAVOServer = "server.norlaza.net";
		public int TCPTimeOut = 45;
		public string LocalPath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
		public string AccountName = "";
		public string AccountPassword = "";
		public bool EnableMailReporting = false;
		public int TransferIntervalIdleMin = 15;
		public int TransferIntervalBusy = 15;
		public bool KeepAlive = true;

		public string SMTPServer = "";
		public string MailRecipients = "";
		public string MailBCCRecipients = "";

		/// <summary>
		/// Not serialized itself; channels are saved and restored through ChannelConfigs.
		/// </summary>
		[XmlIgnore]
		public SortedList Channels = new SortedList();
		
		public ChannelConfig[] ChannelConfigs
		{
			get
			{
				ChannelConfig[] list = new ChannelConfig[Channels.Count];
				// Values come out in key order, so the array is sorted by channel name.
				Channels.GetValueList().CopyTo(list, 0);
				return list;
			}
			set
			{
				Channels.Clear();
				// SortedList.Add throws on a duplicate or null Name, so such a channel list cannot
				// be assigned.
				foreach (var channel in value)
					Channels.Add(channel.Name, channel);
			}
		}

		public string ClientName()
		{
			return AccountName + "@norlaza.net";
		}

		public static string ReadMultiStringKey()
		{
			// A missing key or value comes back as null and is treated as no configuration.
			string[] lines = (string[])Registry.GetValue(configKey, "config", null);
			if (lines == null) return "";
			return String.Join("\n", lines);
		}

		public static void WriteMultiStringKey(string value)
		{
			Registry.SetValue(configKey, "config", value.Split('\n'), RegistryValueKind.MultiString);
		}

		public static ClientConfig Load()
		{
			var local = new ClientConfig();
			string cfg = ReadMultiStringKey();
			if (cfg == "") return local;

			TextReader tr = new StringReader(cfg);
			try
			{
				XmlSerializer xr = new XmlSerializer(typeof(ClientConfig));
				local = xr.Deserialize(tr) as ClientConfig;
			}
			finally
			{
				tr.Close();
			}
			return local;
		}

		public static void Save(ClientConfig cfg)
		{
			StringWriter sw = new StringWriter();
			try
			{
				XmlSerializer xw = new XmlSerializer(typeof(ClientConfig));
				xw.Serialize(sw, cfg);
			}
			finally
			{
				sw.Close();
			}

			// StringWriter keeps its buffer after Close, so ToString still returns the serialized
			// XML.
			WriteMultiStringKey(sw.ToString());
		}
	}
}
