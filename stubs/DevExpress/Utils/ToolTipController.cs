// Stand-in for DevExpress (DevExpress.Utils.ToolTipController): the real DevExpress WinForms suite can't be had here.
// Built on System.Windows.Forms.ToolTip. A control that is given the controller reports its mouse moves here; the
// controller asks GetActiveObjectInfo what lies under the mouse and shows that text until the object under the mouse changes.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public partial class ToolTipControlInfo
    {
        public ToolTipControlInfo(object obj, string text)
        {
            Object = obj;
            Text = text;
        }

        public object Object { get; set; }
        public string Text { get; set; }
    }

    public partial class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        public ToolTipControllerGetActiveObjectInfoEventArgs(Control control, Point controlMousePosition)
        {
            SelectedControl = control;
            ControlMousePosition = controlMousePosition;
        }

        public Control SelectedControl { get; }
        public Point ControlMousePosition { get; }
        public ToolTipControlInfo Info { get; set; }
    }

    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

    public partial class ToolTipController : Component
    {
        private ToolTip _tip;
        private object _shownObject;
        private Control _shownOn;

        public ToolTipController() { }
        public ToolTipController(IContainer container) { container?.Add(this); }

        public int AutoPopDelay { get; set; } = 5000;
        public int InitialDelay { get; set; } = 500;

        public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;

        // control: the control the code knows (e.g. a GridControl); surface: the child that gets the mouse (its DataGridView).
        internal void Register(Control control, Control surface)
        {
            surface.MouseMove += (s, e) => OnMouseMove(control, surface, e.Location);
            surface.MouseLeave += (s, e) => HideTip();
        }

        private void OnMouseMove(Control control, Control surface, Point surfacePoint)
        {
            Point p = control.PointToClient(surface.PointToScreen(surfacePoint));
            var args = new ToolTipControllerGetActiveObjectInfoEventArgs(control, p);
            GetActiveObjectInfo?.Invoke(this, args);
            ToolTipControlInfo info = args.Info;
            if (info == null || string.IsNullOrEmpty(info.Text)) { HideTip(); return; }
            if (Equals(info.Object, _shownObject) && _shownOn == surface) return;
            if (_tip == null) _tip = new ToolTip { ShowAlways = true };
            _shownObject = info.Object;
            _shownOn = surface;
            _tip.Show(info.Text, surface, surfacePoint.X + 12, surfacePoint.Y + 18, AutoPopDelay);
        }

        private void HideTip()
        {
            if (_tip != null && _shownOn != null && !_shownOn.IsDisposed) _tip.Hide(_shownOn);
            _shownObject = null;
            _shownOn = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _tip?.Dispose();
            base.Dispose(disposing);
        }
    }
}
