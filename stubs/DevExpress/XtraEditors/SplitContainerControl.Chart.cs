// Stand-in for DevExpress (DevExpress.XtraEditors.SplitContainerControl: FixedPanel, PanelVisibility): the real DevExpress WinForms suite can't be had here.
// FixedPanel keeps that panel's size when
// the control is resized. PanelVisibility collapses a panel.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public partial class SplitContainerControl
    {
        private SplitFixedPanel _fixedPanel;
        private SplitPanelVisibility _panelVisibility;

        public SplitFixedPanel FixedPanel
        {
            get { return _fixedPanel; }
            set
            {
                _fixedPanel = value;
                _split.FixedPanel = value == SplitFixedPanel.Panel1 ? System.Windows.Forms.FixedPanel.Panel1 : value == SplitFixedPanel.Panel2 ? System.Windows.Forms.FixedPanel.Panel2 : System.Windows.Forms.FixedPanel.None;
            }
        }

        public SplitPanelVisibility PanelVisibility
        {
            get { return _panelVisibility; }
            set
            {
                _panelVisibility = value;
                _split.Panel1Collapsed = value == SplitPanelVisibility.Panel2;
                _split.Panel2Collapsed = value == SplitPanelVisibility.Panel1;
            }
        }
    }
}
