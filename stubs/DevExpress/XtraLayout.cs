// Stand-in for the commercial DevExpress layout control (not the real library): items with
// sizes, limits and painters, and a control that places the items' controls, scaled to fill it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraLayout.Painting;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraLayout.Utils {
    public enum LayoutType { Horizontal, Vertical }

    public enum Constraints { None }

    public struct Padding {
        public int Left, Right, Top, Bottom;

        public Padding(int left, int right, int top, int bottom) {
            Left = left; Right = right; Top = top; Bottom = bottom;
        }
    }

    /// <summary>
    /// A size seen along a layout type: Width is the extent along it.
    /// </summary>
    public struct LayoutSize {
        public int Width;

        public LayoutSize(Size size, LayoutType layoutType) {
            Width = layoutType == LayoutType.Horizontal ? size.Width : size.Height;
        }
    }
}

namespace DevExpress.XtraLayout.Painting {
    public class BaseLayoutItemPainter { }

    public class FakeSpaceItemPainter : BaseLayoutItemPainter {
        public FakeSpaceItemPainter(BaseLayoutItem item) { }
    }
}

namespace DevExpress.XtraLayout {
    public class LayoutControlInternalException : Exception {
        public LayoutControlInternalException(string message) : base(message) { }
    }

    public class BaseLayoutItem : ISupportInitialize {
        Size _size;
        BaseLayoutItemPainter _painter;

        public string Name { get; set; }
        public string CustomizationFormText { get; set; }
        public virtual string Text { get; set; }
        public bool TextVisible { get; set; }
        public Point Location { get; set; }
        public Utils.Padding Padding { get; set; }
        public Utils.Padding Spacing { get; set; }
        public virtual Size MinSize { get; set; }
        /// <summary>
        /// A zero extent means no limit.
        /// </summary>
        public virtual Size MaxSize { get; set; }

        public Size Size {
            get { return _size; }
            set { SetInternalSize(value); }
        }

        public BaseLayoutItemPainter Painter {
            get { return _painter ?? (_painter = CreatePainter()); }
        }

        protected virtual BaseLayoutItemPainter CreatePainter() {
            return new BaseLayoutItemPainter();
        }

        protected virtual void SetInternalSize(Size size) {
            SetSizeWithoutCorrection(size);
        }

        public void SetSizeWithoutCorrection(Size size) {
            _size = size;
        }

        /// <summary>
        /// Changes the item's extent along layoutType by dif, kept within its MinSize and MaxSize,
        /// and returns the change made.
        /// </summary>
        protected internal virtual int ChangeItemSize(BaseLayoutItem item, int dif, LayoutType layoutType, Constraints constraint) {
            bool horizontal = layoutType == LayoutType.Horizontal;
            int old = horizontal ? item.Size.Width : item.Size.Height;
            int min = new LayoutSize(item.MinSize, layoutType).Width;
            int max = new LayoutSize(item.MaxSize, layoutType).Width;
            int extent = Math.Max(old + dif, min);
            if (max > 0)
                extent = Math.Min(extent, max);
            item.SetSizeWithoutCorrection(horizontal ? new Size(extent, item.Size.Height) : new Size(item.Size.Width, extent));
            return extent - old;
        }

        public int ChangeSize(int dif, LayoutType layoutType) {
            return ChangeItemSize(this, dif, layoutType, Constraints.None);
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class EmptySpaceItem : BaseLayoutItem { }

    public class LayoutControlItem : BaseLayoutItem {
        public Control Control { get; set; }
        public Size TextSize { get; set; }
        public int TextToControlDistance { get; set; }
    }

    public class LayoutControlGroup : BaseLayoutItem {
        public List<BaseLayoutItem> Items { get; } = new List<BaseLayoutItem>();
    }

    /// <summary>
    /// Places each item's control in the item's bounds less its padding, scaled so that the root
    /// group fills the control.
    /// </summary>
    public class LayoutControl : Control, ISupportInitialize {
        public LayoutControlGroup Root { get; set; }

        protected override void OnLayout(LayoutEventArgs levent) {
            base.OnLayout(levent);
            // Every item's location and size are multiplied by the client size over the root's
            // size, so a 400 by 300 root in an 800 by 300 control doubles each width; DevExpress
            // sizes items by their own limits instead. A root with no width or height places
            // nothing.
            if (Root != null && Root.Size.Width > 0 && Root.Size.Height > 0)
                Place(Root, Point.Empty, (float)ClientSize.Width / Root.Size.Width, (float)ClientSize.Height / Root.Size.Height);
        }

        /// <summary>
        /// Only each control's bounds are set: Text, TextVisible, TextSize and
        /// TextToControlDistance are never read, so no caption is shown beside the control as a
        /// DevExpress LayoutControlItem shows it.
        /// </summary>
        void Place(LayoutControlGroup group, Point origin, float sx, float sy) {
            foreach (BaseLayoutItem item in group.Items) {
                Point at = new Point(origin.X + item.Location.X, origin.Y + item.Location.Y);
                LayoutControlItem controlItem = item as LayoutControlItem;
                if (item is LayoutControlGroup)
                    Place((LayoutControlGroup)item, at, sx, sy);
                else if (controlItem != null && controlItem.Control != null)
                    controlItem.Control.Bounds = Rectangle.FromLTRB(
                        (int)(at.X * sx) + item.Padding.Left, (int)(at.Y * sy) + item.Padding.Top,
                        (int)((at.X + item.Size.Width) * sx) - item.Padding.Right, (int)((at.Y + item.Size.Height) * sy) - item.Padding.Bottom);
            }
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { PerformLayout(); }
    }
}

namespace DevExpress.XtraLayout.Resizing {
    public class GroupResizeGroup : BaseLayoutItem {
        protected LayoutType layoutType;

        public GroupResizeGroup(LayoutType layoutType, BaseLayoutItem item, BaseLayoutItem group) {
            this.layoutType = layoutType;
            Item = item;
            Group = group;
        }

        public BaseLayoutItem Item { get; private set; }
        public BaseLayoutItem Group { get; private set; }
    }

    public class HorizontalResizeGroup : BaseLayoutItem {
        public HorizontalResizeGroup(BaseLayoutItem itemA, BaseLayoutItem itemB, LayoutType layoutType) { }
    }
}
