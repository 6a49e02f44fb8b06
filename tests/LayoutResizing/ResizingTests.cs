/*
 * Checks that a FakeGroup wrapping one item in a vertical layout passes size changes to that item,
 * keeps the group and itself the same size, and reports the item's size limits as its own.
 */
using System.Drawing;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Resizing;
using DevExpress.XtraLayout.Utils;
using Xunit;

namespace DRADAVO.Tests.LayoutResizing
{
	public class ResizingTests
	{
		/// <summary>
		/// Reaches FakeGroup's protected ChangeItemSize as the layout code does.
		/// </summary>
		class Probe : FakeGroup
		{
			public Probe(LayoutType layoutType, BaseLayoutItem item, BaseLayoutItem group) : base(layoutType, item, group) { }
			/// <summary>
			/// Fixes the direction to vertical with no constraints, so dif changes only the item's
			/// height.
			/// </summary>
			public int Change(BaseLayoutItem item, int dif) { return ChangeItemSize(item, dif, LayoutType.Vertical, Constraints.None); }
		}

		/// <summary>
		/// Height may range from 20 to 150 and starts at 100, which the clamping asserts below rely
		/// on.
		/// </summary>
		static EmptySpaceItem Item()
		{
			var item = new EmptySpaceItem { MinSize = new Size(10, 20), MaxSize = new Size(0, 150) };
			item.SetSizeWithoutCorrection(new Size(50, 100));
			return item;
		}

		[Fact]
		public void ResizingAFakeGroupPassesTheDifferenceToTheItem()
		{
			EmptySpaceItem item = Item();
			var group = new LayoutControlGroup();
			var fake = new FakeGroup(LayoutType.Vertical, item, group);
			fake.Size = new Size(70, 130);
			Assert.Equal(new Size(50, 130), item.Size);
			Assert.Equal(new Size(70, 130), group.Size);
			Assert.Equal(new Size(70, 130), fake.Size);
			Assert.Equal("Fake group for tab", fake.Text);
			Assert.Equal(item.MinSize, fake.MinSize);
			Assert.Equal(item.MaxSize, fake.MaxSize);
		}

		[Fact]
		public void ChangeItemSizeReturnsWhatTheItemAppliedWithinItsLimits()
		{
			EmptySpaceItem item = Item();
			var group = new LayoutControlGroup();
			var fake = new Probe(LayoutType.Vertical, item, group);
			// 100 + 80 would be 180, capped at 150, so only 50 is applied.
			Assert.Equal(50, fake.Change(item, 80));
			Assert.Equal(new Size(50, 150), item.Size);
			Assert.Equal(item.Size, group.Size);
			Assert.Equal(item.Size, fake.Size);
			// 150 - 500 would fall below the minimum of 20, so only -130 applies.
			Assert.Equal(-130, fake.Change(item, -500));
			Assert.Equal(new Size(50, 20), fake.Size);
		}
	}
}
