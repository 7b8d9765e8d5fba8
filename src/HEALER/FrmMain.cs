using DevExpress.XtraEditors;

namespace HEALER
{
    // 메인 창: 왼쪽 패널(splitContainerControl1.Panel1)과 차트 자리(Panel2)
    public partial class FrmMain : XtraForm
    {
        public FrmMain()
        {
            InitializeComponent();
            if (Broker.Current != null)
                Text = "HEALER - " + Broker.Current.BrokerName + " " + Broker.Current.ServerModeText + " · " + GlobalValue.LoginId + (Broker.Current.IsConnected ? " 로그인" : " 접속 끊김");
        }
    }
}
