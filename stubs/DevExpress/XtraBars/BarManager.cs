// Stand-in for DevExpress (DevExpress.XtraBars.BarManager, TabFormDefaultManager, BarDockControl): the real DevExpress WinForms suite can't be had here.
// A bar manager owns the four dock controls along the form's edges where its toolbars would dock. No bars are
// built here, so the dock controls stay empty (0 px) docked panels, as they are in a form without bars.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public partial class BarDockControl : Control
    {
        public BarManager Manager { get; set; }
    }

    public partial class BarDockControls : Collection<BarDockControl>
    {
    }

    public partial class BarManager : Component, ISupportInitialize
    {
        public BarDockControls DockControls { get; } = new BarDockControls();
        public bool DockingEnabled { get; set; } = true;
        public Control Form { get; set; }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public partial class TabFormDefaultManager : BarManager
    {
    }
}
