// Stand-in for DevExpress (DevExpress.XtraEditors.SimpleButtonImageOptions: SvgImage, SvgImageSize, ImageUri): the real DevExpress WinForms suite can't be had here.
// An SVG image is drawn at SvgImageSize (16×16 unless set) and becomes the button's Image. ImageUri names an icon of
// DevExpress's own image gallery, which is not here: it is kept and nothing is drawn.
using System.Drawing;

namespace DevExpress.XtraEditors
{
    public partial class SimpleButtonImageOptions
    {
        private DevExpress.Utils.Svg.SvgImage _svgImage;
        private Size _svgImageSize;

        public DevExpress.Utils.Svg.SvgImage SvgImage
        {
            get { return _svgImage; }
            set { _svgImage = value; RenderSvg(); }
        }

        public Size SvgImageSize
        {
            get { return _svgImageSize; }
            set { _svgImageSize = value; RenderSvg(); }
        }

        public DevExpress.Utils.DxImageUri ImageUri { get; } = new DevExpress.Utils.DxImageUri();

        private void RenderSvg()
        {
            if (_svgImage == null) return;
            Size size = _svgImageSize.IsEmpty ? new Size(16, 16) : _svgImageSize;
            Image = _svgImage.Render(size, null);
        }
    }
}

namespace DevExpress.Utils
{
    public partial class DxImageUri
    {
        public string Uri { get; set; }
    }
}
