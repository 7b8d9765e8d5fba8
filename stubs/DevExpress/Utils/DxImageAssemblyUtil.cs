// Stand-in for DevExpress (DevExpress.Utils.DxImageAssemblyUtil.ImageProvider, DevExpress.Utils.Design.IDXImagesProviderEx): the real DevExpress WinForms suite can't be had here.
// DevExpress's icon gallery is not here. The few icons the program asks for by path are drawn as small flat SVGs;
// any other path gives null (no image).
using System.Collections.Generic;
using System.IO;
using System.Text;
using DevExpress.Utils.Svg;

namespace DevExpress.Utils
{
    public static partial class DxImageAssemblyUtil
    {
        public static Design.IDXImagesProviderEx ImageProvider { get; } = new Design.DXImagesProvider();
    }
}

namespace DevExpress.Utils.Design
{
    public interface IDXImagesProviderEx
    {
        SvgImage GetSvgImageByPath(string path);
    }

    internal sealed class DXImagesProvider : IDXImagesProviderEx
    {
        private const string Head = "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 32 32\">";

        private static readonly Dictionary<string, string> Icons = new Dictionary<string, string>
        {
            // 더하기 (초록), 빼기 (빨강), 새로고침 (파랑 원 + 흰 점)
            { "devav/actions/add.svg", Head + "<rect x=\"13\" y=\"4\" width=\"6\" height=\"24\" fill=\"#039C23\"/><rect x=\"4\" y=\"13\" width=\"24\" height=\"6\" fill=\"#039C23\"/></svg>" },
            { "devav/actions/delete.svg", Head + "<rect x=\"4\" y=\"13\" width=\"24\" height=\"6\" fill=\"#D11C1C\"/></svg>" },
            { "devav/actions/refresh.svg", Head + "<circle cx=\"16\" cy=\"16\" r=\"12\" fill=\"#1177D7\"/><circle cx=\"16\" cy=\"16\" r=\"7\" fill=\"#FFFFFF\"/><polygon points=\"22,2 30,10 20,12\" fill=\"#1177D7\"/></svg>" },
        };

        public SvgImage GetSvgImageByPath(string path)
        {
            if (path == null || !Icons.TryGetValue(path, out string svg)) return null;
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(svg))) return SvgImage.FromStream(ms);
        }
    }
}
