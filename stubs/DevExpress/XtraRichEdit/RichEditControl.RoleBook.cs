// Stand-in for DevExpress (DevExpress.XtraRichEdit.RichEditControl and the part of its Document API the code calls): the real DevExpress WinForms suite can't be had here.
// The control is a RichTextBox; its Document appends text and moves the caret on that box. One section whose margins are kept.
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraRichEdit.API.Native;

namespace DevExpress.XtraRichEdit
{
    public enum RichEditViewType { PrintLayout, Draft, Simple }
    public enum RichEditRulerVisibility { Auto, Visible, Hidden }

    public partial class RulerOptions { public RichEditRulerVisibility Visibility { get; set; } }

    public partial class RichEditControlOptions
    {
        public RulerOptions HorizontalRuler { get; } = new RulerOptions();
        public RulerOptions VerticalRuler { get; } = new RulerOptions();
    }

    public partial class RichEditControl : RichTextBox
    {
        public RichEditControl() { Document = new Document(this); }

        /// <summary>
        /// Only stored: the box looks the same in every view type, whereas DevExpress switches the
        /// displayed view.
        /// </summary>
        public RichEditViewType ActiveViewType { get; set; }
        public RichEditControlOptions Options { get; } = new RichEditControlOptions();
        public Document Document { get; }
    }
}

namespace DevExpress.XtraRichEdit.API.Native
{
    public partial class SectionMargins { public float Left { get; set; } public float Top { get; set; } public float Right { get; set; } public float Bottom { get; set; } }
    public partial class Section { public SectionMargins Margins { get; } = new SectionMargins(); }

    public partial class DocumentPosition
    {
        internal DocumentPosition(int offset) { ToInt = offset; }
        public int ToInt { get; }
    }

    public partial class DocumentRange
    {
        internal DocumentRange(int end) { End = new DocumentPosition(end); }
        public DocumentPosition End { get; }
    }

    public partial class Document
    {
        private readonly RichTextBox _box;
        internal Document(RichTextBox box) { _box = box; }

        /// <summary>
        /// Always one section whose margins are only stored and change nothing on screen, unlike
        /// DevExpress, where they set the page layout.
        /// </summary>
        public IList<Section> Sections { get; } = new List<Section> { new Section() };
        public string Text { get { return _box.Text; } }
        public DocumentRange Range { get { return new DocumentRange(_box.TextLength); } }

        public void AppendText(string text) { _box.AppendText(text); }

        public DocumentPosition CaretPosition
        {
            get { return new DocumentPosition(_box.SelectionStart); }
            set { _box.SelectionStart = value.ToInt; _box.SelectionLength = 0; _box.ScrollToCaret(); }
        }
    }
}
