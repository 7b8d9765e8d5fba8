/*
 * Builds a fixed dialog of labelled color pickers, one per chart color kept in GlobalSetting, and
 * edits those colors as one batch. The constructor stacks rows top to bottom by passing a running
 * y offset through AddRow and AddGroupResetButton, then fills every picker from GlobalSetting. The
 * full and group reset buttons change only the pickers. Nothing reaches GlobalSetting until Apply
 * copies all pickers back, saves them and raises the change notification. Cancel only sets the
 * dialog result and writes nothing.
 */
using DevExpress.XtraEditors;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HEALER
{
    public class FrmChartSetting : XtraForm
    {
        private ColorEdit ceMA5, ceMA20, ceMA60, ceMA120, ceMA240, ceMA330;
        private ColorEdit ceMACustom, ceMACustom2, ceMACustom3;
        private ColorEdit ceBolBorder, ceBolFill, ceLine, ceDiagonal, ceUpperLine, ceJisu, ceChoochoolLine;
        private ColorEdit ceChartFigureBg, ceChartDataBg, ceCandleRising, ceCandleFalling, ceChartText, ceChartGrid, ceChartFrame;
        private SimpleButton btnApply, btnCancel, btnReset;

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ClientSize = new System.Drawing.Size(298, 268);
            this.DoubleBuffered = true;
            this.Name = "FrmChartSetting";
            this.ResumeLayout(false);
        }

        public FrmChartSetting()
        {
            // Layout is suspended while all rows are added and resumed once at the end, rather
            // than after each control.
            SuspendLayout();

            Text = "차트 색상 설정";
            Size = new Size(340, 1020);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            DoubleBuffered = true;

            // y is the top of the next row and each helper advances it. lx is the label column, ex
            // and ew are the editor column's left edge and width, and rowH is the step per picker
            // row.
            int y = 15, lx = 15, ex = 150, ew = 160, rowH = 35;

            // ── 이동평균선 그룹 ──
            ceMA5 = AddRow("MA 5", lx, ex, ew, ref y, rowH);
            ceMA20 = AddRow("MA 20", lx, ex, ew, ref y, rowH);
            ceMA60 = AddRow("MA 60", lx, ex, ew, ref y, rowH);
            ceMA120 = AddRow("MA 120", lx, ex, ew, ref y, rowH);
            ceMA240 = AddRow("MA 240", lx, ex, ew, ref y, rowH);
            ceMA330 = AddRow("MA 330", lx, ex, ew, ref y, rowH);
            ceMACustom = AddRow("MA Custom 1", lx, ex, ew, ref y, rowH);
            ceMACustom2 = AddRow("MA Custom 2", lx, ex, ew, ref y, rowH);
            ceMACustom3 = AddRow("MA Custom 3", lx, ex, ew, ref y, rowH);
            y += 10; // 그룹 간격

            // ── 볼린저 밴드 그룹 ──
            ceBolBorder = AddRow("볼린저 테두리", lx, ex, ew, ref y, rowH);
            ceBolFill = AddRow("볼린저 배경", lx, ex, ew, ref y, rowH);
            y += 10;

            // ── 라인 그룹 (라인 + 그룹 초기화 버튼) ──
            AddGroupResetButton("라인 색상 초기화", lx, ex, ew, ref y, BtnLineGroupReset_Click);
            ceLine = AddRow("라인 색상", lx, ex, ew, ref y, rowH);
            ceDiagonal = AddRow("사선 색상", lx, ex, ew, ref y, rowH);
            ceUpperLine = AddRow("상라인 색상", lx, ex, ew, ref y, rowH);
            ceJisu = AddRow("지수선 색상", lx, ex, ew, ref y, rowH);
            ceChoochoolLine = AddRow("추출라인 색상", lx, ex, ew, ref y, rowH);
            y += 10;

            // ── 차트 그룹 (그룹 초기화 버튼) ──
            AddGroupResetButton("차트 초기화", lx, ex, ew, ref y, BtnChartGroupReset_Click);
            ceChartFigureBg = AddRow("차트 외곽 배경", lx, ex, ew, ref y, rowH);
            ceChartDataBg = AddRow("차트 데이터 배경", lx, ex, ew, ref y, rowH);
            ceCandleRising = AddRow("캔들 상승색", lx, ex, ew, ref y, rowH);
            ceCandleFalling = AddRow("캔들 하락색", lx, ex, ew, ref y, rowH);
            ceChartText = AddRow("차트 글자색", lx, ex, ew, ref y, rowH);
            ceChartGrid = AddRow("차트내부선", lx, ex, ew, ref y, rowH);
            ceChartFrame = AddRow("차트 테두리", lx, ex, ew, ref y, rowH);
            // Traced from y = 15, the nine MA rows end at 330, and the gap makes it 340. The
            // Bollinger rows reach 410, and the gap makes it 420. The button and five line rows
            // reach 625, and the gap makes it 635. The button and seven chart rows reach 910, so
            // the bottom buttons sit at 930. They end at 960 inside the 1020-high form, so adding
            // rows needs a taller Size.
            y += 20;

            btnReset = new SimpleButton { Text = "초기화", Location = new Point(20, y), Size = new Size(90, 30) };
            btnApply = new SimpleButton { Text = "적용", Location = new Point(120, y), Size = new Size(90, 30) };
            btnCancel = new SimpleButton { Text = "취소", Location = new Point(220, y), Size = new Size(90, 30) };

            btnReset.Click += BtnReset_Click;
            btnApply.Click += BtnApply_Click;
            btnCancel.Click += BtnCancel_Click;
            Controls.Add(btnReset);
            Controls.Add(btnApply);
            Controls.Add(btnCancel);
            // Passing false does not force an immediate layout pass; every control already has an
            // absolute location.
            ResumeLayout(false);

            // Runs only after every picker exists; called any earlier, the Color assignments would
            // hit null fields.
            LoadCurrentColors();
        }

        /// <summary>
        /// Places a label and a picker on one row at y, with the label shifted down 4 pixels to
        /// line up with the 24-high editor. It then moves y down by rowH for the caller's next row.
        /// </summary>
        private ColorEdit AddRow(string labelText, int lx, int ex, int ew, ref int y, int rowH)
        {
            var lbl = new LabelControl
            {
                Text = labelText,
                Location = new Point(lx, y + 4),
                AutoSizeMode = LabelAutoSizeMode.None,
                Size = new Size(130, 20)
            };
            lbl.Appearance.ForeColor = Color.White;

            var edit = new ColorEdit
            {
                Location = new Point(ex, y),
                Size = new Size(ew, 24),
            };

            Controls.Add(lbl);
            Controls.Add(edit);
            y += rowH;
            return edit;
        }

        /// <summary>
        /// Advances y by 30 instead of rowH, because the button row is shorter than a picker row.
        /// </summary>
        private void AddGroupResetButton(string text, int lx, int ex, int ew, ref int y, EventHandler onClick)
        {
            var btn = new SimpleButton { Text = text, Location = new Point(ex, y), Size = new Size(ew, 24) };
            btn.Click += onClick;
            Controls.Add(btn);
            y += 30;
        }

        /// <summary>
        /// Each picker must map to the same GlobalSetting property here and in BtnApply_Click. A
        /// new color needs a field, an AddRow call and a line in both places.
        /// </summary>
        private void LoadCurrentColors()
        {
            ceMA5.Color = GlobalSetting.ColorMA5;
            ceMA20.Color = GlobalSetting.ColorMA20;
            ceMA60.Color = GlobalSetting.ColorMA60;
            ceMA120.Color = GlobalSetting.ColorMA120;
            ceMA240.Color = GlobalSetting.ColorMA240;
            ceMA330.Color = GlobalSetting.ColorMA330;
            ceMACustom.Color = GlobalSetting.ColorMACustom;
            ceMACustom2.Color = GlobalSetting.ColorMACustom2;
            ceMACustom3.Color = GlobalSetting.ColorMACustom3;

            ceBolBorder.Color = GlobalSetting.ColorBollingerBorder;
            ceBolFill.Color = GlobalSetting.ColorBollingerFill;

            ceLine.Color = GlobalSetting.ColorLine;
            ceDiagonal.Color = GlobalSetting.ColorDiagonal;
            ceUpperLine.Color = GlobalSetting.ColorUpperLine;
            ceJisu.Color = GlobalSetting.ColorJisu;
            ceChoochoolLine.Color = GlobalSetting.ColorChoochoolLine;

            ceChartFigureBg.Color = GlobalSetting.ColorChartFigureBg;
            ceChartDataBg.Color = GlobalSetting.ColorChartDataBg;
            ceCandleRising.Color = GlobalSetting.ColorCandleRising;
            ceCandleFalling.Color = GlobalSetting.ColorCandleFalling;
            ceChartText.Color = GlobalSetting.ColorChartText;
            ceChartGrid.Color = GlobalSetting.ColorChartGrid;
            ceChartFrame.Color = GlobalSetting.ColorChartFrame;
        }

        /// <summary>
        /// All values are assigned before SaveChartColors and RaiseColorsChanged, so the save and
        /// any handler of the change event see the complete new set.
        /// </summary>
        private void BtnApply_Click(object sender, EventArgs e)
        {
            GlobalSetting.ColorMA5 = ceMA5.Color;
            GlobalSetting.ColorMA20 = ceMA20.Color;
            GlobalSetting.ColorMA60 = ceMA60.Color;
            GlobalSetting.ColorMA120 = ceMA120.Color;
            GlobalSetting.ColorMA240 = ceMA240.Color;
            GlobalSetting.ColorMA330 = ceMA330.Color;
            GlobalSetting.ColorMACustom = ceMACustom.Color;
            GlobalSetting.ColorMACustom2 = ceMACustom2.Color;
            GlobalSetting.ColorMACustom3 = ceMACustom3.Color;

            GlobalSetting.ColorBollingerBorder = ceBolBorder.Color;
            GlobalSetting.ColorBollingerFill = ceBolFill.Color;

            GlobalSetting.ColorLine = ceLine.Color;
            GlobalSetting.ColorDiagonal = ceDiagonal.Color;
            GlobalSetting.ColorUpperLine = ceUpperLine.Color;
            GlobalSetting.ColorJisu = ceJisu.Color;
            GlobalSetting.ColorChoochoolLine = ceChoochoolLine.Color;

            GlobalSetting.ColorChartFigureBg = ceChartFigureBg.Color;
            GlobalSetting.ColorChartDataBg = ceChartDataBg.Color;
            GlobalSetting.ColorCandleRising = ceCandleRising.Color;
            GlobalSetting.ColorCandleFalling = ceCandleFalling.Color;
            GlobalSetting.ColorChartText = ceChartText.Color;
            GlobalSetting.ColorChartGrid = ceChartGrid.Color;
            GlobalSetting.ColorChartFrame = ceChartFrame.Color;

            GlobalSetting.SaveChartColors();
            GlobalSetting.RaiseColorsChanged();
            // On a form shown with ShowDialog, setting DialogResult closes it and returns OK to
            // the caller.
            DialogResult = DialogResult.OK;
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        // ── 전체 초기화 ──
        private void BtnReset_Click(object sender, EventArgs e)
        {
            // MA 흑색 / 커스텀2 주황 / 커스텀3 보라
            ceMA5.Color = Color.Black; ceMA20.Color = Color.Black;
            ceMA60.Color = Color.Black; ceMA120.Color = Color.Black;
            ceMA240.Color = Color.Black; ceMA330.Color = Color.Black;
            ceMACustom.Color = Color.Black; ceMACustom2.Color = Color.DarkOrange;
            ceMACustom3.Color = Color.Purple;

            // Resetting fills only the pickers; the defaults are stored only if Apply is pressed
            // afterwards, and Cancel drops them.
            ceBolBorder.Color = Color.Black;
            ceBolFill.Color = Color.Black;

            ceLine.Color = Color.Blue; ceDiagonal.Color = Color.Black;
            ceUpperLine.Color = Color.Red; ceJisu.Color = Color.Gray;
            ceChoochoolLine.Color = Color.DarkOrange;

            // These line and chart defaults repeat the ones in the two group reset handlers below,
            // so a changed default must be changed in both places.
            ceChartFigureBg.Color = Color.FromArgb(240, 240, 240);
            ceChartDataBg.Color = Color.White;
            ceCandleRising.Color = Color.FromArgb(206, 41, 8);
            ceCandleFalling.Color = Color.FromArgb(16, 99, 189);
            ceChartText.Color = Color.Black;
            ceChartGrid.Color = Color.FromArgb(220, 220, 220);
            ceChartFrame.Color = Color.FromArgb(180, 180, 180);
        }

        // ── 라인 그룹 초기화 ──
        private void BtnLineGroupReset_Click(object sender, EventArgs e)
        {
            // Touches only the five line pickers; MA, Bollinger and chart colors keep whatever the
            // user set.
            ceLine.Color = Color.Blue;
            ceDiagonal.Color = Color.Black;
            ceUpperLine.Color = Color.Red;
            ceJisu.Color = Color.Gray;
            ceChoochoolLine.Color = Color.DarkOrange;
        }

        // ── 차트 그룹 초기화 ──
        private void BtnChartGroupReset_Click(object sender, EventArgs e)
        {
            // Restores the same chart defaults as the full reset, again only in the pickers until
            // Apply.
            ceChartFigureBg.Color = Color.FromArgb(240, 240, 240);
            ceChartDataBg.Color = Color.White;
            ceCandleRising.Color = Color.FromArgb(206, 41, 8);
            ceCandleFalling.Color = Color.FromArgb(16, 99, 189);
            ceChartText.Color = Color.Black;
            ceChartGrid.Color = Color.FromArgb(220, 220, 220);
            ceChartFrame.Color = Color.FromArgb(180, 180, 180);
        }
    }
}
