using System;
using System.IO;

namespace MivoTix.Compression
{
	internal class StreamUtilities
	{
		/// <summary>
		/// Copies count bytes, or fewer when the source ends first.
		/// </summary>
		internal static void StreamCopy(Stream source, Stream destination, long count)
		{
			byte[] buffer = new byte[81920];
			while (count > 0)
			{
				int read = source.Read(buffer, 0, (int) Math.Min(buffer.Length, count));
				if (0 == read)
				{
					break;
				}
				destination.Write(buffer, 0, read);
				count -= read;
			}
		}
	}
}
