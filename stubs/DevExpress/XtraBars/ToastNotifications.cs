// Stand-in for DevExpress (DevExpress.XtraBars.ToastNotifications.ToastNotificationsManager): the real DevExpress WinForms suite can't be had here.
// The Windows toast is a small borderless window at the bottom right of the screen, shown without taking the focus and closed after 3 s.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars.ToastNotifications
{
    public interface IToastNotificationProperties
    {
        object ID { get; set; }
        string Caption { get; set; }
        string Body { get; set; }
    }

    public partial class ToastNotification : IToastNotificationProperties
    {
        public object ID { get; set; }
        public string Caption { get; set; }
        public string Body { get; set; }
    }

    public partial class ToastNotificationCollection : Collection<IToastNotificationProperties>
    {
        public void AddRange(IToastNotificationProperties[] items) { foreach (var n in items) Add(n); }
    }

    public partial class ToastNotificationsManager : Component
    {
        public ToastNotificationsManager() { }
        public ToastNotificationsManager(IContainer container) { container?.Add(this); }

        public string ApplicationId { get; set; }
        public ToastNotificationCollection Notifications { get; } = new ToastNotificationCollection();

        // The last toast shown (for tests and logs).
        public IToastNotificationProperties LastShown { get; private set; }

        public void ShowNotification(IToastNotificationProperties notification)
        {
            if (notification == null) return;
            LastShown = notification;
            var toast = new ToastWindow(notification.Caption, notification.Body);
            toast.Show();
        }

        private sealed class ToastWindow : Form
        {
            private readonly Timer _timer = new Timer { Interval = 3000 };

            public ToastWindow(string caption, string body)
            {
                FormBorderStyle = FormBorderStyle.None;
                ShowInTaskbar = false;
                TopMost = true;
                StartPosition = FormStartPosition.Manual;
                BackColor = Color.FromArgb(40, 40, 40);
                ForeColor = Color.White;
                Size = new Size(300, 64);
                Rectangle wa = Screen.PrimaryScreen.WorkingArea;
                Location = new Point(wa.Right - Width - 12, wa.Bottom - Height - 12);
                Controls.Add(new Label { Text = body ?? "", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(8, 0, 8, 0) });
                Controls.Add(new Label { Text = caption ?? "", Dock = DockStyle.Top, Height = 20, Font = new Font(Font, FontStyle.Bold), Padding = new Padding(8, 4, 8, 0) });
                _timer.Tick += (s, e) => { _timer.Stop(); Close(); };
                _timer.Start();
            }

            protected override bool ShowWithoutActivation { get { return true; } }

            protected override void Dispose(bool disposing)
            {
                if (disposing) _timer.Dispose();
                base.Dispose(disposing);
            }
        }
    }
}
