// Stand-in for DevExpress (GroupControl caption buttons: DevExpress.XtraEditors.ButtonPanel.IBaseButton,
// DevExpress.XtraEditors.ButtonsPanelControl.GroupBoxButton/ButtonImageOptions, DevExpress.XtraBars.Docking2010 button
// events, DevExpress.Utils.GroupElementLocation): the real DevExpress WinForms suite can't be had here.
// The buttons sit in the caption bar after the text (image, or caption when there is none); a click raises CustomButtonClick.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraEditors.ButtonPanel;
using DevExpress.XtraEditors.ButtonsPanelControl;

namespace DevExpress.Utils
{
    public enum GroupElementLocation { Default, BeforeText, AfterText }
}

namespace DevExpress.XtraBars.Docking2010
{
    public enum ButtonStyle { PushButton, CheckButton }

    public partial class BaseButtonEventArgs : EventArgs
    {
        public BaseButtonEventArgs(IBaseButton button) { Button = button; }
        public IBaseButton Button { get; }
    }

    public delegate void BaseButtonEventHandler(object sender, BaseButtonEventArgs e);
}

namespace DevExpress.XtraEditors.ButtonPanel
{
    public partial class BaseButtonProperties
    {
        public string Caption { get; set; }
        public string ToolTip { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public object Tag { get; set; }
        public ButtonImageOptions ImageOptions { get; set; } = new ButtonImageOptions();
    }

    public interface IBaseButton
    {
        BaseButtonProperties Properties { get; }
    }

    // The buttons of a caption bar; the owner lays them out again when the list changes (or an image is given later).
    public partial class BaseButtonCollection : Collection<IBaseButton>
    {
        private readonly Action _changed;

        internal BaseButtonCollection(Action changed) { _changed = changed; }

        public void AddRange(IBaseButton[] buttons) { foreach (IBaseButton b in buttons) Add(b); }

        protected override void InsertItem(int index, IBaseButton item) { base.InsertItem(index, item); Hook(item); _changed?.Invoke(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); _changed?.Invoke(); }

        private void Hook(IBaseButton item) { if (item?.Properties.ImageOptions != null) item.Properties.ImageOptions.Changed += () => _changed?.Invoke(); }
    }
}

namespace DevExpress.XtraEditors.ButtonsPanelControl
{
    public partial class ButtonImageOptions
    {
        private Image _image;

        internal event Action Changed;

        public Image Image { get { return _image; } set { _image = value; Changed?.Invoke(); } }
    }

    public partial class GroupBoxButton : IBaseButton
    {
        /// <summary>
        /// Only caption, imageOptions, toolTip, enabled, tag and visible are kept. In DevExpress,
        /// CheckButton style makes a toggle button and width sets its size; here style, width and
        /// isChecked have no effect, and every button acts as a push button.
        /// </summary>
        public GroupBoxButton(string caption, bool useCaption, ButtonImageOptions imageOptions, ButtonStyle style, string toolTip,
            int width, bool enabled, object tag, bool visible, bool isChecked, bool useImage, object superTip, int groupIndex)
        {
            Properties.Caption = caption;
            Properties.ImageOptions = imageOptions ?? new ButtonImageOptions();
            Properties.ToolTip = toolTip;
            Properties.Enabled = enabled;
            Properties.Visible = visible;
            Properties.Tag = tag;
        }

        public BaseButtonProperties Properties { get; } = new BaseButtonProperties();
    }
}

namespace DevExpress.XtraEditors
{
    public partial class GroupControl
    {
        private BaseButtonCollection _headerButtons;

        // Each header button is a small flat button placed in the caption bar after the text.
        public BaseButtonCollection CustomHeaderButtons { get { return _headerButtons ?? (_headerButtons = new BaseButtonCollection(LayoutHeaderButtons)); } }
        /// <summary>
        /// The value is stored but never read, so header buttons always follow the caption text.
        /// DevExpress puts them before the text for BeforeText.
        /// </summary>
        public DevExpress.Utils.GroupElementLocation CustomHeaderButtonsLocation { get; set; }

        public event BaseButtonEventHandler CustomButtonClick;

        private void LayoutHeaderButtons()
        {
            foreach (Control c in Controls.Find("__headerButton", false)) { Controls.Remove(c); c.Dispose(); }
            int x = 8 + TextRenderer.MeasureText(Text ?? "", AppearanceCaption.Font ?? Font).Width + 4;
            foreach (IBaseButton b in CustomHeaderButtons)
            {
                IBaseButton button = b;
                BaseButtonProperties p = button.Properties;
                if (!p.Visible) continue;
                bool blank = Blank(p.ImageOptions?.Image);
                string text = blank ? (p.Caption == "add" ? "+" : p.Caption == "delete" ? "-" : p.Caption) : "";
                // The button shows no tooltip from Properties.ToolTip in this stub, unlike
                // DevExpress, which shows it when the pointer rests on the button.
                var btn = new Button
                {
                    Name = "__headerButton",
                    FlatStyle = FlatStyle.Flat,
                    Size = new Size(Math.Max(20, TextRenderer.MeasureText(text, Font).Width + 6), 18),
                    Location = new Point(x, 2),
                    Enabled = p.Enabled,
                    TabStop = false,
                    Image = blank ? null : p.ImageOptions.Image,
                    Text = text,
                    ForeColor = CaptionFore,
                    BackColor = CaptionBack,
                };
                btn.FlatAppearance.BorderSize = 0;
                btn.Click += (s, e) => CustomButtonClick?.Invoke(this, new BaseButtonEventArgs(button));
                Controls.Add(btn);
                btn.BringToFront();
                x += btn.Width + 2;
            }
        }

        // No image, or a fully transparent placeholder: the caption is shown instead.
        private static bool Blank(Image img)
        {
            if (img == null) return true;
            if (!(img is Bitmap bmp) || bmp.Width > 64 || bmp.Height > 64) return false;
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++)
                    if (bmp.GetPixel(x, y).A != 0) return false;
            return true;
        }

        protected override void OnTextChanged(System.EventArgs e) { base.OnTextChanged(e); if (_headerButtons != null && _headerButtons.Count > 0) LayoutHeaderButtons(); }
    }
}
