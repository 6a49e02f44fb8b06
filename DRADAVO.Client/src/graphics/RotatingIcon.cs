/*
 * Cycles through eight arrow icon frames loaded from resources; each read of Next returns the next
 * frame and goes back to the first after the eighth.
 */
using DRADAVO.Client.Properties;
using System.Drawing;

namespace DRADAVO.Client.graphics
{
	public class RotatingIcon
	{
		Icon[] rotating = new Icon[8];
		int _rotIndex = 0;
		public RotatingIcon()
		{
			rotating[0] = Resources.rotating_arrow_01;
			rotating[1] = Resources.rotating_arrow_02;
			rotating[2] = Resources.rotating_arrow_03;
			rotating[3] = Resources.rotating_arrow_04;
			rotating[4] = Resources.rotating_arrow_05;
			rotating[5] = Resources.rotating_arrow_06;
			rotating[6] = Resources.rotating_arrow_07;
			rotating[7] = Resources.rotating_arrow_08;
		}
		public Icon Next
		{
			get {
				// The wrap check comes before the read, so the index used is always 0 to 7.
				if (_rotIndex == rotating.Length)
				{
					_rotIndex = 0;
				}
				return rotating[_rotIndex++];
			}
		}
	}
}
