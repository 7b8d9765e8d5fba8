// Stand-in for DevExpress (DevExpress.XtraEditors.Repository.RepositoryItem: ReadOnly, BeginInit/EndInit): the real DevExpress WinForms suite can't be had here.
namespace DevExpress.XtraEditors.Repository
{
    public partial class RepositoryItem
    {
        private bool _readOnly;

        public bool ReadOnly { get { return _readOnly; } set { _readOnly = value; OnPropertiesChanged(); } }

        public void BeginInit() { }
        public void EndInit() { OnPropertiesChanged(); }
    }
}
