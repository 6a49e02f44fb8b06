using System.Resources;

namespace MivoTix.Compression
{
	/// <summary>
	/// The part's messages, read from RS.resx.
	/// </summary>
	internal class RS
	{
		private static ResourceManager _resources = new ResourceManager(typeof(RS));

		internal static string GetResourceString(string key)
		{
			return _resources.GetString(key);
		}
	}
}
