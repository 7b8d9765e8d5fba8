// Stand-in for DevExpress (DevExpress.XtraBars.Navigation.TabPane, TabNavigationPage): the real DevExpress WinForms suite can't be had here.
// A TabControl whose pages are TabPages; Caption is the tab text.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars.Navigation
{
    public partial class NavigationPageBase : TabPage
    {
        public string Caption { get { return Text; } set { Text = value; } }
    }

    public partial class TabNavigationPage : NavigationPageBase
    {
    }

    public partial class SelectedPageChangedEventArgs : EventArgs
    {
        public SelectedPageChangedEventArgs(NavigationPageBase oldPage, NavigationPageBase page) { OldPage = oldPage; Page = page; }
        public NavigationPageBase OldPage { get; }
        public NavigationPageBase Page { get; }
    }

    public delegate void SelectedPageChangedEventHandler(object sender, SelectedPageChangedEventArgs e);

    public partial class TabPaneAppearance
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
        public AppearanceObject Hovered { get; } = new AppearanceObject();
        public AppearanceObject Pressed { get; } = new AppearanceObject();
    }

    public partial class NavigationPageCollection
    {
        private readonly TabPane _owner;
        internal NavigationPageCollection(TabPane owner) { _owner = owner; }
        public int Count { get { return _owner.TabPages.Count; } }
        public NavigationPageBase this[int index] { get { return (NavigationPageBase)_owner.TabPages[index]; } }
        public void Add(NavigationPageBase page) { _owner.TabPages.Add(page); }
        public void AddRange(NavigationPageBase[] pages) { foreach (NavigationPageBase p in pages) Add(p); }
    }

    public partial class TabPane : TabControl, ISupportInitialize
    {
        private NavigationPageBase _lastPage;

        public TabPane()
        {
            Pages = new NavigationPageCollection(this);
            AppearanceButton.Normal.Changed += (s, e) => { if (AppearanceButton.Normal.Font != null) Font = AppearanceButton.Normal.Font; };
        }

        public NavigationPageCollection Pages { get; }
        public TabPaneAppearance AppearanceButton { get; } = new TabPaneAppearance();
        public Size RegularSize { get; set; }

        public NavigationPageBase SelectedPage
        {
            get { return SelectedTab as NavigationPageBase; }
            set { SelectedTab = value; }
        }

        public event SelectedPageChangedEventHandler SelectedPageChanged;

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            NavigationPageBase old = _lastPage;
            _lastPage = SelectedPage;
            SelectedPageChanged?.Invoke(this, new SelectedPageChangedEventArgs(old, _lastPage));
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}
