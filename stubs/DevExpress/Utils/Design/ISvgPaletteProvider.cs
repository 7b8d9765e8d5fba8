// Stand-in for DevExpress (DevExpress.Utils.Design.ISvgPaletteProvider): the real DevExpress WinForms suite can't be had here.
// A skin palette that recolours an SVG image; there are no skins here, so nothing implements it.
namespace DevExpress.Utils.Design
{
    public interface ISvgPaletteProvider
    {
    }
}
