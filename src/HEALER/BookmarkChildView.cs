/*
 * Wraps a bookmark child record for binding. The ID and code fields read straight through to the
 * wrapped SBookmarkChild. The display name and rate live only on this wrapper, and only rate
 * notifies bound views.
 */
using System.ComponentModel;

namespace HEALER
{
    public class BookmarkChildView : INotifyPropertyChanged
    {
        private double _rate;

        public SBookmarkChild ChildData { get; }

        // child 바인딩 프로퍼티
        public int ID => ChildData.ID;
        public int useridint => ChildData.useridint;
        public int bookmarkPid => ChildData.bookmarkPid;
        public string shcode => ChildData.shcode;
        public int soonsu => ChildData.soonsu;

        // ★ 종목명 (드래그/화면용)
        public string shname { get; set; }

        public double rate
        {
            get => _rate;
            set
            {
                // Notifies only on an actual change, so assigning the same rate again triggers no
                // refresh.
                if (_rate != value)
                {
                    _rate = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(rate)));
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public BookmarkChildView(SBookmarkChild child, string name)
        {
            ChildData = child;
            shname = name;
            _rate = 0.0;
        }
    }
}
