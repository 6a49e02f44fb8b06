using System;
using System.IO;

namespace DRADAVO.Tests
{
	/// <summary>
	/// A fresh folder under the system temp folder, deleted again on Dispose.
	/// </summary>
	public sealed class TempDir : IDisposable
	{
		public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dradavo-" + Guid.NewGuid().ToString("N"));

		public TempDir()
		{
			Directory.CreateDirectory(Path);
		}

		public string File(string name, string text = "x")
		{
			string full = System.IO.Path.Combine(Path, name);
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(full));
			System.IO.File.WriteAllText(full, text);
			return full;
		}

		public void Dispose()
		{
			try { Directory.Delete(Path, true); } catch (IOException) { }
		}
	}
}
