// Stand-in for DevExpress (DevExpress.LookAndFeel.UserLookAndFeel): the real DevExpress WinForms suite can't be had here.
// There are no skins here; an editor that is told to paint Flat uses the WinForms FlatStyle.Flat of its control.
using System;

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin }

    public partial class UserLookAndFeel
    {
        internal event Action Changed;
        private LookAndFeelStyle _style = LookAndFeelStyle.Skin;
        private bool _useDefaultLookAndFeel = true;

        public LookAndFeelStyle Style { get { return _style; } set { _style = value; Changed?.Invoke(); } }
        public bool UseDefaultLookAndFeel { get { return _useDefaultLookAndFeel; } set { _useDefaultLookAndFeel = value; Changed?.Invoke(); } }

        internal bool IsFlat { get { return !_useDefaultLookAndFeel && (_style == LookAndFeelStyle.Flat || _style == LookAndFeelStyle.UltraFlat); } }
    }
}
