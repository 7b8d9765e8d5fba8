// Part of the stand-ins for DevExpress (the GridControl's surface) and ScottPlot.WinForms (FormsPlot), compiled into both:
// the real controls can't be had here. Windows sends the mouse wheel to the control under the pointer and leaves the
// keyboard focus where it is; Mono sends it to the focused control. A message filter (Mono's message loop runs the filters
// before it dispatches) hands the wheel to the control the mouse is in, as that control's own wheel; the focus stays.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    internal sealed class WheelUnderPointer : IMessageFilter
    {
        private const int WM_MOUSEWHEEL = 0x020A;
        private static WheelUnderPointer _filter;
        private Control _in;
        private Action<MouseEventArgs> _wheel;

        // The control's OnMouseEnter / OnMouseLeave tell where the mouse is.
        internal static void Enter(Control c, Action<MouseEventArgs> wheel)
        {
            if (_filter == null) Application.AddMessageFilter(_filter = new WheelUnderPointer());
            _filter._in = c;
            _filter._wheel = wheel;
        }

        internal static void Leave(Control c)
        {
            if (_filter != null && _filter._in == c) _filter._in = null;
        }

        public bool PreFilterMessage(ref Message m)
        {
            Control c = _in;
            if (m.Msg != WM_MOUSEWHEEL || c == null || c.IsDisposed || !c.Visible) return false;
            Control target = Control.FromHandle(m.HWnd);
            if (target != null && (target == c || c.Contains(target))) return false;   // already there (an open cell editor has its own)
            Point p = c.PointToClient(Control.MousePosition);
            _wheel(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, (short)((long)m.WParam >> 16)));
            return true;
        }
    }
}
