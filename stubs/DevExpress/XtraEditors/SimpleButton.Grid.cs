// Stand-in for DevExpress (DevExpress.XtraEditors.SimpleButton: ImageOptions, ToolTip): the real DevExpress WinForms suite can't be had here.
// The image is the WinForms Button.Image, placed by ImageOptions.Location.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public enum ImageLocation { Default, TopCenter, TopLeft, TopRight, MiddleCenter, MiddleLeft, MiddleRight, BottomCenter, BottomLeft, BottomRight }

    public partial class SimpleButtonImageOptions
    {
        private readonly ButtonBase _button;
        private ImageLocation _location;

        internal SimpleButtonImageOptions(ButtonBase button) { _button = button; }

        public Image Image
        {
            get { return _button.Image; }
            set { _button.Image = value; }
        }

        public ImageLocation Location
        {
            get { return _location; }
            set
            {
                _location = value;
                // TopLeft, TopRight, BottomLeft, BottomRight and Default all fall back to
                // MiddleCenter here, whereas DevExpress puts the image in the corner named.
                _button.ImageAlign = value == ImageLocation.MiddleLeft ? ContentAlignment.MiddleLeft
                                   : value == ImageLocation.MiddleRight ? ContentAlignment.MiddleRight
                                   : value == ImageLocation.TopCenter ? ContentAlignment.TopCenter
                                   : value == ImageLocation.BottomCenter ? ContentAlignment.BottomCenter
                                   : ContentAlignment.MiddleCenter;
            }
        }
    }

    public partial class SimpleButton
    {
        private SimpleButtonImageOptions _imageOptions;
        private string _toolTip;

        public SimpleButtonImageOptions ImageOptions { get { return _imageOptions ?? (_imageOptions = new SimpleButtonImageOptions(this)); } }

        public string ToolTip
        {
            get { return _toolTip; }
            set { _toolTip = value; ControlToolTip.Set(this, value); }
        }
    }
}
