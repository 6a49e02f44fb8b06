namespace DevExpress.XtraLayout.Resizing {
    /// <summary>
    /// An internal layout exception indicating a condition which cannot be resolved during
    /// resizing.
    /// </summary>
    public class InconsistentLayoutException : LayoutControlInternalException {
        /// <summary>
        /// Without a reason, the message passed to the base is the literal text "null", not a null
        /// reference.
        /// </summary>
        public InconsistentLayoutException()
            : base("null") {
        }
        public InconsistentLayoutException(string reason)
            : base(reason) {
        }
    }
}
