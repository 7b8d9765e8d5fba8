// Stand-in for DevExpress (DevExpress.XtraGrid.Views.Base.BaseView: grid control link, mouse/key events, update locking): the real DevExpress WinForms suite can't be had here.
// The view's mouse and key events are those of the DataGridView its GridControl hosts, with the view as sender.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraGrid.Views.Base
{
    public partial class BaseView : ISupportInitialize
    {
        private GridControl _gridControl;
        private int _updateCount, _initCount;

        public string Name { get; set; }

        public GridControl GridControl
        {
            get { return _gridControl; }
            set
            {
                if (_gridControl == value) return;
                _gridControl = value;
                value?.AttachView(this);
                OnGridControlChanged();
            }
        }

        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseMove;
        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event KeyPressEventHandler KeyPress;

        internal void RaiseMouseDown(MouseEventArgs e) { MouseDown?.Invoke(this, e); }
        internal void RaiseMouseUp(MouseEventArgs e) { MouseUp?.Invoke(this, e); }
        internal void RaiseMouseMove(MouseEventArgs e) { MouseMove?.Invoke(this, e); }
        internal void RaiseClick(EventArgs e) { Click?.Invoke(this, e); }
        internal void RaiseDoubleClick(EventArgs e) { DoubleClick?.Invoke(this, e); }
        internal void RaiseKeyDown(KeyEventArgs e) { KeyDown?.Invoke(this, e); }
        internal void RaiseKeyUp(KeyEventArgs e) { KeyUp?.Invoke(this, e); }
        internal void RaiseKeyPress(KeyPressEventArgs e) { KeyPress?.Invoke(this, e); }

        // Between BeginUpdate and EndUpdate the view does not follow its data; EndUpdate re-reads it.
        public void BeginUpdate() { _updateCount++; }

        public void EndUpdate()
        {
            if (_updateCount == 0) return;
            if (--_updateCount == 0) OnEndUpdate();
        }

        protected bool IsUpdateLocked { get { return _updateCount > 0; } }
        protected bool IsInitializing { get { return _initCount > 0; } }

        public virtual void RefreshData() { }

        internal virtual void OnGridControlChanged() { }
        internal virtual void OnDataSourceChanged() { }
        internal virtual void OnEndUpdate() { }
        internal virtual void OnEndInit() { }

        void ISupportInitialize.BeginInit() { _initCount++; }

        void ISupportInitialize.EndInit()
        {
            if (_initCount > 0 && --_initCount == 0) OnEndInit();
        }
    }
}
