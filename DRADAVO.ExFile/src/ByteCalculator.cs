using System;

namespace DRADAVO.ExFile
{

//This class converts the number of bytes into more suitable units, such as kb's or mb's.
public class ByteCalculator
{

	public static long KB(long bytes)
	{
		// Rounds up, so 1 byte gives 1 and 1025 bytes give 2.
		return (long)Math.Ceiling(KB((double)bytes));
	}
	public static long MB(long bytes)
	{
		return (long)Math.Ceiling(MB((double)bytes));
	}
	/// <summary>
	/// Exact division without rounding, e.g. 1536 gives 1.5.
	/// </summary>
	public static double KB(double bytes)
	{
		return bytes / 1024d;
	}
	public static double MB(double bytes)
	{
		return bytes / 1048576d;
	}
}

}
