/*
 * Resize group that mirrors one item: its minimum and maximum sizes come from Item, size changes
 * go to Item first, and Group and this group are then set to match without correction. Text always
 * returns a fixed string.
 */
using DevExpress.XtraLayout.Utils;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel;
namespace DevExpress.XtraLayout.Resizing {
    [ComVisible(false), ToolboxItem(false)]
    public class FakeGroup : GroupResizeGroup {
        public FakeGroup(LayoutType layoutType, BaseLayoutItem item, BaseLayoutItem group)
            : base(layoutType, item, group) {
        }
        public override string Text {
            get {
                return "Fake group for tab";
            }
        }
        protected internal override int ChangeItemSize(BaseLayoutItem item, int dif, LayoutType layoutType, Constraints constraint) {
            // Item applies the change and its return value is passed through unchanged; Group and
            // this then copy Item's new size.
            int d = Item.ChangeItemSize(item, dif, layoutType, constraint);
            Group.SetSizeWithoutCorrection(Item.Size);
            this.SetSizeWithoutCorrection(Item.Size);
            return d;
        }
        public override Size MinSize {
            get {
                return Item.MinSize;
            }
        }
        public override Size MaxSize {
            get {
                return Item.MaxSize;
            }
        }
        protected override void SetInternalSize(Size size) {
            LayoutSize oldSize = new LayoutSize(Item.Size, layoutType);
            LayoutSize newSize = new LayoutSize(size, layoutType);
            // Example: an old LayoutSize width of 100 and a requested 130 give dif 30 for
            // Item.ChangeSize; Group and this then take the requested size.
            int dif = newSize.Width - oldSize.Width;
            Item.ChangeSize(dif, layoutType);
            Group.SetSizeWithoutCorrection(size);
            this.SetSizeWithoutCorrection(size);
        }
    }
}
