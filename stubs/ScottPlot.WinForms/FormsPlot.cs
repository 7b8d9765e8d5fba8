// Stand-in for ScottPlot.WinForms (FormsPlot): the ScottPlot.WinForms package is not served here.
// A WinForms control that holds a real ScottPlot 5 Plot and paints its rendered image; mouse handling is left to the
// control's ordinary mouse events (the program turns ScottPlot's own input processing off). It takes the focus when the
// mouse enters it: Mono sends the wheel to the focused control, Windows to the control under the mouse.
using System.Drawing;
using System.IO;
using System.Windows.Forms;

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

        // 마우스가 들어오면 포커스를 받는다 (Mono 는 휠을 포커스 가진 컨트롤로 보낸다). 컨테이너의 ActiveControl 도 이 차트로 맞춘다:
        // 프로그램의 MouseEnter 처리기는 그 사슬에서 포커스 가진 입력칸을 찾아 두었다가 마우스가 움직이면 포커스를 돌려준다
        protected override void OnMouseEnter(System.EventArgs e)
        {
            if (Parent?.GetContainerControl() is ContainerControl c) c.ActiveControl = this;
            Focus();
            base.OnMouseEnter(e);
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
