// Stand-in for DevExpress (DevExpress.XtraEditors.Controls: editor enums, EditorButton, ComboBoxItemCollection): the real DevExpress WinForms suite can't be had here.
using System;
using System.Collections.ObjectModel;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Controls
{
    // NoBorder is a WinForms BorderStyle.None (TextBox) or FlatStyle.Flat (ComboBox, which always has a frame).
    public enum BorderStyles { Default, NoBorder, Style3D }

    // Standard: the text can be typed; HideTextEditor: pick from the list only (ComboBoxStyle.DropDownList).
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }

    // Light: a flat button that takes its parent's background (FlatStyle.Flat).
    public enum PaintStyles { Default, Light }

    public enum ButtonPredefines { Combo, Glyph }

    public partial class EditorButtonImageOptions
    {
    }

    // A button drawn inside a ButtonEdit. WinForms draws a combo's drop-down arrow itself (always shown),
    // so the buttons are accepted and change nothing on screen.
    public partial class EditorButton
    {
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft,
            EditorButtonImageOptions imageOptions, KeyShortcut shortcut,
            AppearanceObject appearance, AppearanceObject appearanceHovered, AppearanceObject appearancePressed, AppearanceObject appearanceDisabled,
            string toolTip, object tag, object superTip, ToolTipAnchor toolTipAnchor)
        {
        }
    }

    public partial class EditorButtonCollection : Collection<EditorButton>
    {
        public void AddRange(EditorButton[] buttons)
        {
            foreach (EditorButton b in buttons) Add(b);
        }
    }

    // The items of a ComboBoxEdit; the editor copies them into its WinForms ComboBox.Items on every change.
    public partial class ComboBoxItemCollection : Collection<object>
    {
        internal event Action Changed;

        public void AddRange(object[] items)
        {
            foreach (object o in items) base.InsertItem(Count, o);
            Changed?.Invoke();
        }

        protected override void InsertItem(int index, object item) { base.InsertItem(index, item); Changed?.Invoke(); }
        protected override void SetItem(int index, object item) { base.SetItem(index, item); Changed?.Invoke(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(); }
    }
}
