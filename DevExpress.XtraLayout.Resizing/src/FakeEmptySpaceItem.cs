/*
 * Empty space item whose CreatePainter override returns a FakeSpaceItemPainter bound to this item
 * instead of the base painter.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using DevExpress.XtraLayout.Painting;

namespace DevExpress.XtraLayout.Resizing {
    [ComVisible(false), ToolboxItem(false)]
    public class FakeEmptySpaceItem : EmptySpaceItem {
        protected override BaseLayoutItemPainter CreatePainter() {
            return new FakeSpaceItemPainter(this);
        }
    }
}
