// Stand-in for the commercial DevExpress editor controls (not the real library): plain Windows
// Forms controls with only the members the client's screens use.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils {
    public enum Locations { Default, Left }
}

namespace DevExpress.XtraEditors {
    public class XtraUserControl : UserControl { }

    public class XtraForm : Form { }

    public enum LabelAutoSizeMode { Default, Vertical }

    public class LabelControl : Label {
        /// <summary>
        /// Stored but never read here, so Vertical neither wraps the text nor grows the label's
        /// height, as it does in DevExpress.
        /// </summary>
        public LabelAutoSizeMode AutoSizeMode { get; set; }
    }

    public class AppearanceOptions {
        public bool UseBackColor { get; set; }
    }

    public class AppearanceObject {
        public Color BackColor { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }

    /// <summary>
    /// A panel with a caption above its contents, or at its left side.
    /// </summary>
    public class GroupControl : Panel, ISupportInitialize {
        const int CaptionSize = 18;

        public GroupControl() {
            BorderStyle = BorderStyle.FixedSingle;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();

        public DevExpress.Utils.Locations CaptionLocation { get; set; }

        public override Rectangle DisplayRectangle {
            get {
                Rectangle r = base.DisplayRectangle;
                return CaptionLocation == DevExpress.Utils.Locations.Left
                    ? new Rectangle(r.X + CaptionSize, r.Y, r.Width - CaptionSize, r.Height)
                    : new Rectangle(r.X, r.Y + CaptionSize, r.Width, r.Height - CaptionSize);
            }
        }

        public override string Text {
            get { return base.Text; }
            set { base.Text = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            if (CaptionLocation == DevExpress.Utils.Locations.Left) {
                // read from bottom to top
                e.Graphics.TranslateTransform(2, ClientSize.Height - 2);
                e.Graphics.RotateTransform(-90);
            }
            e.Graphics.DrawString(Text, Font, SystemBrushes.ControlText, 2, 2);
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RepositoryItemProgressBar : ISupportInitialize {
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    /// <summary>
    /// A bar filled to Position percent.
    /// </summary>
    public class ProgressBarControl : Control {
        int _position;

        public ProgressBarControl() {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public RepositoryItemProgressBar Properties { get; } = new RepositoryItemProgressBar();

        public int Position {
            get { return _position; }
            // Any value is kept and painted as a percentage of the width; DevExpress keeps
            // Position within the Properties' Minimum and Maximum.
            set { _position = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e) {
            Rectangle r = ClientRectangle;
            e.Graphics.FillRectangle(SystemBrushes.Highlight, 0, 0, r.Width * _position / 100, r.Height);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, r.Width - 1, r.Height - 1);
        }
    }
}
