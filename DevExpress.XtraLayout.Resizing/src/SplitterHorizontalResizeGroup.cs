/*
 * Horizontal resize group for two items and a layout type; it adds no behaviour and passes all
 * three arguments straight to HorizontalResizeGroup.
 */
using DevExpress.XtraLayout.Utils;
using System.ComponentModel;      
using System.Runtime.InteropServices;
namespace DevExpress.XtraLayout.Resizing {
    [ComVisible(false), ToolboxItem(false)]
    public class SplitterHorizontalResizeGroup : HorizontalResizeGroup
    {
        public SplitterHorizontalResizeGroup(BaseLayoutItem item_a, BaseLayoutItem item_b, LayoutType layoutType) : base(item_a, item_b, layoutType)
        {
        }
    }

}
