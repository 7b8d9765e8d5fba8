// Stand-in for DevExpress (DevExpress.Utils.Menu.DXMenuItem: click, tag, image): the real DevExpress WinForms suite can't be had here.
// A DXPopupMenu is shown as a System.Windows.Forms.ContextMenuStrip made from its items; clicking an entry raises the
// DXMenuItem's Click with the DXMenuItem as sender, as DevExpress does.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils.Menu
{
    public partial class DXMenuItem
    {
        public DXMenuItem() { }

        public DXMenuItem(string caption) { Caption = caption; }

        public DXMenuItem(string caption, EventHandler click) : this(caption)
        {
            if (click != null) Click += click;
        }

        public event EventHandler Click;

        public object Tag { get; set; }
        public Image Image { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool BeginGroup { get; set; }

        internal void RaiseClick() { Click?.Invoke(this, EventArgs.Empty); }
    }

    internal static class DXMenuPresenter
    {
        // Shows the menu at pt (client coordinates of control); the strip is disposed once it has closed.
        internal static void Show(DXPopupMenu menu, Control control, Point pt)
        {
            var strip = new ContextMenuStrip();
            foreach (DXMenuItem item in menu.Items)
            {
                if (!item.Visible) continue;
                if (item.BeginGroup && strip.Items.Count > 0) strip.Items.Add(new ToolStripSeparator());
                DXMenuItem captured = item;
                var mi = new ToolStripMenuItem(item.Caption ?? "", item.Image) { Enabled = item.Enabled };
                mi.Click += (s, e) => captured.RaiseClick();
                strip.Items.Add(mi);
            }
            if (strip.Items.Count == 0) { strip.Dispose(); return; }
            strip.Closed += (s, e) =>
            {
                if (control.IsHandleCreated && !control.IsDisposed) control.BeginInvoke(new Action(strip.Dispose));
            };
            strip.Show(control, pt);
        }
    }
}
