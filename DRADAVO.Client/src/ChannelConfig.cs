/*
 * Settings for one transfer channel: name, local send and receive folders, and newline-separated
 * file patterns.
 */
namespace DRADAVO.Client
{
	public class ChannelConfig
	{
		public ChannelConfig()
		{ }
		public string Name = "New Channel";
		public string LocalSend = "";
		public string LocalReceive = "";
		public string Patterns = "*.jpg";

		public string[] PatternArray
		{
			get
			{
				// Splits on '\n' only, so an empty Patterns yields one empty entry.
				return Patterns.Split('\n');
			}
		}
	}
}
