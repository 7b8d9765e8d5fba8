// Stand-in for DevExpress (DevExpress.XtraGrid.GridControl and its views): the real DevExpress WinForms suite can't be had here.
// GridControl is the control; its views (GridView) describe how the bound data is shown.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
    public partial class GridControl : Control
    {
        private BaseView _mainView;

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        public BaseView MainView
        {
            get { return _mainView; }
            set
            {
                _mainView = value;
                if (value != null && !ViewCollection.Contains(value)) ViewCollection.Add(value);
            }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public partial class BaseView : Component
    {
    }
}
