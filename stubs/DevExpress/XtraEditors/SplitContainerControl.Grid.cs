// Stand-in for DevExpress (DevExpress.XtraEditors.SplitContainerControl: Horizontal, ISupportInitialize, SplitterPosition before layout): the real DevExpress WinForms suite can't be had here.
// Horizontal (the default) puts Panel1 left of Panel2; false puts Panel1 above Panel2.
// A designer sets SplitterPosition before the inner SplitContainer has its size; Mono's SplitContainer would clamp the
// distance to that small default size (and keep the ratio ever after), so the position is kept and applied once the
// inner SplitContainer has been laid out large enough to hold it.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public partial class SplitContainerControl : ISupportInitialize
    {
        private int _requestedPosition = -1;

        public bool Horizontal
        {
            get { return _split.Orientation == Orientation.Vertical; }
            set { _split.Orientation = value ? Orientation.Vertical : Orientation.Horizontal; ApplySplitterPosition(); }
        }

        private int SplitSize => _split.Orientation == Orientation.Vertical ? _split.Width : _split.Height;

        private void ApplySplitterPosition()
        {
            if (_requestedPosition < 0) return;
            int size = SplitSize;
            if (size <= 0) return;
            bool far = _fixedPanel == SplitFixedPanel.Panel2;    // 위치를 Panel2 쪽에서 잰다
            int room = size - _split.SplitterWidth - (far ? _split.Panel1MinSize : _split.Panel2MinSize);
            int pos = Math.Max(far ? _split.Panel2MinSize : _split.Panel1MinSize, Math.Min(_requestedPosition, room));
            _split.SplitterDistance = far ? size - _split.SplitterWidth - pos : pos;
            if (room >= _requestedPosition) _requestedPosition = -1;
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            ApplySplitterPosition();
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { ApplySplitterPosition(); }
    }
}
