// Stand-in for DevExpress (DevExpress.Utils.AppearanceObject and its option classes): the real DevExpress WinForms suite can't be had here.
// An appearance only stores colours and a font; the control that owns it copies them onto the WinForms properties
// of the same name (ForeColor, BackColor, Font) whenever it changes. Setting a colour or font turns its Use* option on, as in DevExpress.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }

    public enum HorzAlignment { Default, Near, Center, Far }

    public enum ToolTipAnchor { Default }

    public partial class KeyShortcut
    {
        public KeyShortcut(Keys key) { }
    }

    public partial class AppearanceOptions
    {
        internal event Action Changed;
        private bool _useFont, _useForeColor, _useBackColor, _useTextOptions;

        public bool UseFont { get { return _useFont; } set { _useFont = value; Changed?.Invoke(); } }
        public bool UseForeColor { get { return _useForeColor; } set { _useForeColor = value; Changed?.Invoke(); } }
        public bool UseBackColor { get { return _useBackColor; } set { _useBackColor = value; Changed?.Invoke(); } }
        public bool UseTextOptions { get { return _useTextOptions; } set { _useTextOptions = value; Changed?.Invoke(); } }
    }

    public partial class TextOptions
    {
        internal event Action Changed;
        private HorzAlignment _hAlignment;

        public HorzAlignment HAlignment { get { return _hAlignment; } set { _hAlignment = value; Changed?.Invoke(); } }
    }

    public partial class AppearanceObject
    {
        private Color _foreColor, _backColor;
        private Font _font;

        public AppearanceObject()
        {
            Options.Changed += OnChanged;
            TextOptions.Changed += OnChanged;
        }

        public event EventHandler Changed;

        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();

        public Color ForeColor
        {
            get { return _foreColor; }
            set { _foreColor = value; Options.UseForeColor = !value.IsEmpty; }
        }

        public Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; Options.UseBackColor = !value.IsEmpty; }
        }

        public Font Font
        {
            get { return _font; }
            set { _font = value; Options.UseFont = value != null; }
        }

        private void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }

        // Copies what is set and switched on onto the control. BackColor.Transparent goes only to controls
        // that can show it; the others take their parent's colour, which is what a transparent editor looks like.
        internal void ApplyTo(Control control)
        {
            if (Options.UseFont && _font != null) control.Font = _font;
            if (Options.UseForeColor && !_foreColor.IsEmpty) control.ForeColor = _foreColor;
            if (Options.UseBackColor && !_backColor.IsEmpty)
            {
                if (_backColor.A < 255 && !(control is ButtonBase || control is Label))
                {
                    if (control.Parent != null) control.BackColor = control.Parent.BackColor;
                }
                else control.BackColor = _backColor;
            }
        }
    }

    public partial class SerializableAppearanceObject : AppearanceObject
    {
    }
}
