using System.Text.RegularExpressions;
using System;
using System.Globalization;

namespace DRADAVO.FTP.Helpers
{
	/// <summary>
	/// Convert between FTP Filenames and regular filenames
	/// </summary>
	public class FTPFilename
	{
		/// <summary>
		/// Converts a "Safe" filename to the original filename
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		public static string ASCIItoUTF(Match m)
		{
			// Group 1 is exactly four hex digits, so the value always fits a UInt16 and maps back
			// to one char.
			return ((char)UInt16.Parse(m.Groups[1].Value, NumberStyles.HexNumber)).ToString();
		}

		/// <summary>
		/// Converts a character to "Safe" ASCII format
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		public static string UTFtoASCII(char c)
		{
			// The width-4 field pads with spaces, which are swapped for zeros, e.g. 'é' (0xE9)
			// becomes "%00E9".
			return string.Format("%{0,4:X}", (UInt16)c).Replace(" ", "0");
		}

		/// <summary>
		/// Translates a filename from "Safe" ASCII.
		/// </summary>
		/// <param name="safename"></param>
		/// <returns></returns>
		public static string FromSafe(string safename)
		{
			// Only uppercase hex matches, which is what UTFtoASCII produces; lowercase sequences
			// are left as they are.
			Regex r = new Regex("%([\\dA-F]{4})");
			return r.Replace(safename, ASCIItoUTF);
		}

		public static string EncodeBackslash(string inputname)
		{
			return inputname.Replace("\\", UTFtoASCII('\\'));
		}

		/// <summary>
		/// Translates a filename to "Safe" ASCII.
		/// </summary>
		/// <param name="origname"></param>
		/// <returns></returns>
		public static string ToSafe(string origname)
		{
			// Backslashes are encoded first so they pass through as "%005C" even though they are
			// below 128.
			origname = EncodeBackslash(origname);
			string result = "";
			foreach (char c in origname)
			{
				// Characters up to and including 128 are copied unchanged.
				if (c > 128)
				{
					result += UTFtoASCII(c);
				}
				else result += c;
			}
			return result;
		}

	}
}
