// Stand-in for ScottPlot.WinForms (FormsPlot): the ScottPlot.WinForms package is not served here.
// A WinForms control that holds a real ScottPlot 5 Plot and paints its rendered image; mouse handling is left to the
// control's ordinary mouse events (the program turns ScottPlot's own input processing off).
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
