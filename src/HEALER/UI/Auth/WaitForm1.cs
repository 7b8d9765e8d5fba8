/*
 * A wait form whose caption and description overrides pass the text to the base form and also copy
 * it into its own two labels.
 */
using System;
using DevExpress.XtraWaitForm;

namespace HEALER
{
    /// <summary>로그인 중 SplashScreenManager가 띄우는 대기창: 제목·설명 두 줄과 진행 막대.</summary>
    public partial class WaitForm1 : WaitForm
    {
        public WaitForm1()
        {
            InitializeComponent();
        }

        public override void SetCaption(string caption)
        {
            base.SetCaption(caption);
            lblCaption.Text = caption;
        }

        public override void SetDescription(string description)
        {
            base.SetDescription(description);
            lblDescription.Text = description;
        }
    }
}
