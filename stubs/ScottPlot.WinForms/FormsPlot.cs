// Stand-in for ScottPlot.WinForms (FormsPlot): the ScottPlot.WinForms package is not served here.
// A WinForms control that holds a real ScottPlot 5 Plot and paints its rendered image; mouse handling is left to the
// control's ordinary mouse events (the program turns ScottPlot's own input processing off). The wheel goes to the chart
// under the mouse, as on Windows (../DevExpress/Utils/WheelUnderPointer.cs).
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.Utils;

namespace ScottPlot.WinForms
{
    public class FormsPlot : UserControl
    {
        public Plot Plot { get; } = new Plot();

        public InputSwitch UserInputProcessor { get; } = new InputSwitch();

        public FormsPlot()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Width < 2 || Height < 2) return;
            byte[] png = Plot.GetImage(Width, Height).GetImageBytes();
            using (var ms = new MemoryStream(png))
            using (var bmp = new Bitmap(ms))
            {
                e.Graphics.DrawImageUnscaled(bmp, 0, 0);
            }
        }

        // Mono 는 휠을 포커스 가진 컨트롤로 보낸다: 마우스가 들어와 있는 동안 휠은 이 차트로 넘기고, 포커스는 그대로 둔다
        protected override void OnMouseEnter(System.EventArgs e)
        {
            WheelUnderPointer.Enter(this, OnMouseWheel);
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            WheelUnderPointer.Leave(this);
            base.OnMouseLeave(e);
        }

        public override void Refresh()
        {
            Invalidate();
            base.Refresh();
        }
    }

    /// <summary>ScottPlot 의 마우스 조작(끌기·휠 확대) 켜짐 여부</summary>
    public class InputSwitch
    {
        public bool IsEnabled { get; set; } = true;
    }
}
