using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace HEALER
{
    // 메인 창: 왼쪽 패널(splitContainerControl1.Panel1)에 북마크(위)·테마(아래), 차트 자리(Panel2)
    public partial class FrmMain : XtraForm
    {
        public FrmMain()
        {
            InitializeComponent();
            자동매매표시();
            차트붙이기();
            if (Broker.Current != null)
                Text = "HEALER - " + Broker.Current.BrokerName + " " + Broker.Current.ServerModeText + " · " + GlobalValue.LoginId + (Broker.Current.IsConnected ? " 로그인" : " 접속 끊김");

            // 북마크는 HEALER 서버 데이터가 들어온 뒤 채운다 (서버 재부팅 후 다시 로드될 때도)
            MySocket.ServerDataLoaded += OnServerDataLoaded;
            MySocket.OnServerDisconnected += OnServerDisconnected;
            if (MySocket.GetUseridInt() > 0) ucBookmark1.LoadBookmarkData();   // 이미 로그인·로드됨
        }

        private void OnServerDataLoaded()
        {
            if (IsDisposed) return;
            서버끊김표시(false);
            if (InvokeRequired) BeginInvoke(new Action(ucBookmark1.LoadBookmarkData));
            else ucBookmark1.LoadBookmarkData();
        }

        // HEALER 서버 연결이 끊기면 (수신 스레드에서 온다) 알리고 제목에 남긴다 — 다시 로드되면 OnServerDataLoaded 가 지운다
        private const string 서버끊김제목 = " · HEALER 서버 연결 끊김";
        private void OnServerDisconnected(string msg)
        {
            if (IsDisposed) return;
            서버끊김표시(true);
            UiNotify.ShowAsync(msg, "HEALER 서버");
        }

        private void 서버끊김표시(bool 끊김)
        {
            if (IsHandleCreated) BeginInvoke(new Action(() => Text = Text.Replace(서버끊김제목, "") + (끊김 ? 서버끊김제목 : "")));
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            MySocket.ServerDataLoaded -= OnServerDataLoaded;
            MySocket.OnServerDisconnected -= OnServerDisconnected;
            base.OnFormClosed(e);
        }
    }
}
