// Stand-in for DevExpress (DevExpress.Utils.TextOptions.WordWrap): the real DevExpress WinForms suite can't be had here.
namespace DevExpress.Utils
{
    public enum WordWrap { Default, Wrap, NoWrap }

    public partial class TextOptions
    {
        private WordWrap _wordWrap;

        public WordWrap WordWrap { get { return _wordWrap; } set { _wordWrap = value; Changed?.Invoke(); } }
    }
}
