// Stand-in for DevExpress (DevExpress.XtraEditors.SplitContainerControl): the real DevExpress WinForms suite can't be had here.
// Built on System.Windows.Forms.SplitContainer; each side is a SplitGroupPanel docked into the inner splitter panel.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public partial class SplitGroupPanel : Panel
    {
    }

    public partial class SplitContainerControl : Control
    {
        private readonly SplitContainer _split = new SplitContainer { Dock = DockStyle.Fill };

        public SplitGroupPanel Panel1 { get; } = new SplitGroupPanel { Dock = DockStyle.Fill };
        public SplitGroupPanel Panel2 { get; } = new SplitGroupPanel { Dock = DockStyle.Fill };

        public SplitContainerControl()
        {
            _split.Panel1.Controls.Add(Panel1);
            _split.Panel2.Controls.Add(Panel2);
            Controls.Add(_split);
        }

        /// <summary>분할선 위치: 고정 패널 쪽 가장자리부터 (FixedPanel 이 Panel2 면 Panel2 의 크기), 아니면 왼쪽/위부터</summary>
        public int SplitterPosition
        {
            get { return _fixedPanel == SplitFixedPanel.Panel2 ? SplitSize - _split.SplitterWidth - _split.SplitterDistance : _split.SplitterDistance; }
            set { _requestedPosition = value; ApplySplitterPosition(); }
        }
    }
}
