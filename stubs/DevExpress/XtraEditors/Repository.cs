// Stand-in for DevExpress (DevExpress.XtraEditors.Repository: the Properties object of each editor): the real DevExpress WinForms suite can't be had here.
// A repository item only holds settings; the editor that owns it listens to PropertiesChanged and copies them onto its WinForms control.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public partial class RepositoryItem : Component, ISupportInitialize
    {
        private bool _autoHeight = true;

        public RepositoryItem()
        {
            Appearance.Changed += (s, e) => OnPropertiesChanged();
            LookAndFeel.Changed += OnPropertiesChanged;
        }

        internal event Action PropertiesChanged;

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();

        // Kept: a WinForms control's height comes from its Size (or from its font where WinForms fixes it).
        public bool AutoHeight { get { return _autoHeight; } set { _autoHeight = value; OnPropertiesChanged(); } }

        protected void OnPropertiesChanged() { PropertiesChanged?.Invoke(); }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { OnPropertiesChanged(); }
    }

    public partial class RepositoryItemTextEdit : RepositoryItem
    {
        private BorderStyles _borderStyle;
        private int _maxLength;
        private char _passwordChar;
        private Padding _padding;

        // Kept for the code that sets them: a disabled/focused/read-only WinForms TextBox paints with system colours.
        public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
        public AppearanceObject AppearanceFocused { get; } = new AppearanceObject();
        public AppearanceObject AppearanceReadOnly { get; } = new AppearanceObject();

        public BorderStyles BorderStyle { get { return _borderStyle; } set { _borderStyle = value; OnPropertiesChanged(); } }
        public int MaxLength { get { return _maxLength; } set { _maxLength = value; OnPropertiesChanged(); } }
        public char PasswordChar { get { return _passwordChar; } set { _passwordChar = value; OnPropertiesChanged(); } }
        public Padding Padding { get { return _padding; } set { _padding = value; OnPropertiesChanged(); } }
    }

    public partial class RepositoryItemComboBox : RepositoryItemTextEdit
    {
        private TextEditStyles _textEditStyle;

        public RepositoryItemComboBox()
        {
            Items.Changed += OnPropertiesChanged;
        }

        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
        public TextEditStyles TextEditStyle { get { return _textEditStyle; } set { _textEditStyle = value; OnPropertiesChanged(); } }

        // Raised for each item of the drop-down list.
        public event ListBoxDrawItemEventHandler DrawItem;

        internal void RaiseDrawItem(object sender, ListBoxDrawItemEventArgs e) { DrawItem?.Invoke(sender, e); }
    }

    public partial class RepositoryItemCheckEdit : RepositoryItem
    {
        private string _caption = "Check";

        public string Caption { get { return _caption; } set { _caption = value; OnPropertiesChanged(); } }
    }
}
