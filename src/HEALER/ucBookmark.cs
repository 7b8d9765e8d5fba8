/*
 * Shows bookmark groups in the upper grid and, below it, the codes bookmarked in the focused
 * group, keeping the shared lists MySocket.ServerBookmarkParents and
 * MySocket.ServerBookmarkChildren in step with server requests. Focusing a group rebuilds the
 * child view from children whose bookmarkPid equals the group ID, adding name and rate from jmDic,
 * and a 300 ms timer then copies fresh rates into those rows. Group add, rename and delete and
 * child add, move and remove each send a request and update the local lists, and a failed rename
 * is rolled back. LoadBookmarkData must run to subscribe to GlobalCurrent events and start the
 * timer, and Dispose undoes both.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.Utils.Menu;
using DevExpress.Utils.Svg;

namespace HEALER
{
    public partial class ucBookmark : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Expression-bodied, so MySocket.GetUseridInt is called again on every access and each
        /// request carries its value at that moment.
        /// </summary>
        private int useridint => MySocket.GetUseridInt();

        /// <summary>
        /// Encodes the SVG text as UTF-8 and renders it as a square bitmap of size by size pixels.
        /// Any parse or render exception yields null, so callers must check for null before using
        /// the image.
        /// </summary>
        private static Image RenderSvgToImage(string svgXml, int size)
        {
            try
            {
                using var ms = new MemoryStream(Encoding.UTF8.GetBytes(svgXml));
                var svgImage = SvgImage.FromStream(ms);
                return svgImage.Render(new Size(size, size), null);
            }
            catch { return null; }
        }

        // 메뉴 아이콘: 빨간 X / 녹색 원 SVG
        private const string SVG_DELETE =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<svg version=\"1.1\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 32 32\">\r\n<style type=\"text/css\">.Red{fill:#D11C1C;}</style>\r\n<polygon class=\"Red\" points=\"28,6 26,4 16,14 6,4 4,6 14,16 4,26 6,28 16,18 26,28 28,26 18,16 \"/>\r\n</svg>";
        /// <summary>
        /// Built once for the type during static initialization; when it is null, the menu item is
        /// shown without an image.
        /// </summary>
        private static readonly Image _imgMenuDelete = RenderSvgToImage(SVG_DELETE, 16);

        private const string SVG_ADD =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<svg version=\"1.1\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 32 32\">\r\n<style type=\"text/css\">.White{fill:#FFFFFF;}.Green{fill:#039C23;}</style>\r\n<circle class=\"Green\" cx=\"16\" cy=\"16\" r=\"14\"/>\r\n<polygon class=\"White\" points=\"24,14 18,14 18,8 14,8 14,14 8,14 8,18 14,18 14,24 18,24 18,18 24,18 \"/>\r\n</svg>";
        private static readonly Image _imgMenuAdd = RenderSvgToImage(SVG_ADD, 16);

        /// <summary>
        /// Takes the dictionary instance from GlobalValue.jmDic at construction; RefreshChildView
        /// and Ti_Tick look up name and rate in it by shcode.
        /// </summary>
        private ConcurrentDictionary<string, JM> jmDic = GlobalValue.jmDic;

        /// <summary>
        /// BindingList wraps the list it is given rather than copying it, so Add and Remove through
        /// parentList also change MySocket.ServerBookmarkParents. LoadBookmarkData replaces this
        /// wrapper.
        /// </summary>
        BindingList<SBookmarkParent> parentList;
        /// <summary>
        /// Rebuilt by RefreshChildView in the same order as the filtered children, an order that
        /// focus restoration depends on.
        /// </summary>
        BindingList<BookmarkChildView> childViewList = new BindingList<BookmarkChildView>();

        /// <summary>
        /// Last code reported by CurrentJmcodeChanged; clicks on this code are not re-sent, and it
        /// is the fallback focus target on refresh.
        /// </summary>
        string currentCode;

        /// <summary>
        /// Created only on the first LoadBookmarkData call, which is also how that method detects a
        /// repeat call.
        /// </summary>
        private System.Windows.Forms.Timer tiRefresh;

        /// <summary>
        /// Binds both grids and fills the child grid for the initially focused group by calling
        /// RefreshChildView directly, since FocusedRowChanged is attached only afterwards. Global
        /// event subscriptions are left to LoadBookmarkData.
        /// </summary>
        public ucBookmark()
        {
            InitializeComponent();
            parentList = new BindingList<SBookmarkParent>(MySocket.ServerBookmarkParents);
            gridControlParent.DataSource = parentList;
            gridControlChild.DataSource = childViewList;
            if (parentList.Count > 0) RefreshChildView();
            gridViewParent.FocusedRowChanged += gridViewParent_FocusedRowChanged;
            gridViewParent.CellValueChanging += gridViewParent_CellValueChanging;
            gridViewParent.CellValueChanged += gridViewParent_CellValueChanged;
        }

        /// <summary>
        /// Name captured in CellValueChanging before an edit commits; Restore그룹명 writes it back
        /// when the new name is rejected.
        /// </summary>
        private string _이전그룹명;
        /// <summary>
        /// Re-entrancy guard: true while Restore그룹명 writes the old name back, so any change events
        /// that write raises return early and neither overwrite _이전그룹명 nor validate again.
        /// </summary>
        private bool _복원중;

        private void gridViewParent_CellValueChanging(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            if (_복원중) return;
            if (e.Column == null || e.Column.FieldName != "groupName") return;
            // A null cell is stored as an empty string, so a rollback never writes null.
            _이전그룹명 = (gridViewParent.GetRowCellValue(e.RowHandle, e.Column) ?? "").ToString();
        }

        /// <summary>
        /// Restores the name both on the object and through the grid. The finally block clears the
        /// guard even when the grid throws, or every later edit would be ignored.
        /// </summary>
        private void Restore그룹명(int rowHandle, SBookmarkParent row)
        {
            _복원중 = true;
            try
            {
                row.groupName = _이전그룹명;
                gridViewParent.SetRowCellValue(rowHandle, "groupName", _이전그룹명);
                gridViewParent.RefreshRow(rowHandle);
            }
            finally
            {
                _복원중 = false;
            }
        }

        private void gridViewParent_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            if (_복원중) return;
            if (e.Column == null || e.Column.FieldName != "groupName") return;

            SBookmarkParent row = gridViewParent.GetRow(e.RowHandle) as SBookmarkParent;
            // Only rows with a positive ID are handled, so an unsaved row is never sent to the
            // server for a rename.
            if (row == null || row.ID <= 0) return;

            // Strings are used as they are and other values through ToString, then trimmed; for
            // example "  Tech " becomes "Tech", and all-blank input is rolled back.
            string 새이름 = ((e.Value ?? "") as string ?? e.Value.ToString()).Trim();
            if (string.IsNullOrEmpty(새이름))
            {
                Restore그룹명(e.RowHandle, row);
                return;
            }

            // Duplicate check against every other group with an ordinal, case-sensitive comparison
            // of trimmed names: " Tech" clashes with "Tech" but "tech" does not.
            for (int i = 0; i < parentList.Count; i++)
            {
                if (ReferenceEquals(parentList[i], row)) continue;
                SBookmarkParent other = parentList[i];
                if (other == null) continue;

                if (string.Equals(other.groupName?.Trim(), 새이름, StringComparison.Ordinal))
                {
                    XtraMessageBox.Show("'" + 새이름 + "' 이름은 이미 존재합니다.", "북마크 그룹 변경", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Restore그룹명(e.RowHandle, row);
                    return;
                }
            }

            Dictionary<string, object> p = new Dictionary<string, object>();
            p["ID"] = row.ID;
            p["groupName"] = 새이름;
            p["soonsu"] = row.soonsu;

            // A null response or any result other than "OK" rolls the name back; on success the
            // edited object keeps the value the grid committed.
            HealerResponse res = MySocket.Server.SendRequest("UPDATE_BOOKMARK_PARENT", p);
            if (res == null || res.result != "OK")
            {
                XtraMessageBox.Show("그룹명 변경에 실패했습니다. 이전 이름으로 되돌립니다.", "북마크 그룹 변경", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Restore그룹명(e.RowHandle, row);
            }
        }

        /// <summary>
        /// Re-wraps the current shared parent list and rebinds it, so the grid follows a replaced
        /// list. Each handler is removed before it is added, so repeated calls leave a single
        /// subscription per handler.
        /// </summary>
        public void LoadBookmarkData()
        {
            parentList = new BindingList<SBookmarkParent>(MySocket.ServerBookmarkParents);
            gridControlParent.DataSource = parentList;
            if (parentList.Count > 0) RefreshChildView();

            gridViewParent.RefreshData();

            GlobalCurrent.eventBookmark -= new GlobalCurrent.EventHandlerBookmark(AddBookmarkJm);
            GlobalCurrent.eventBookmark += new GlobalCurrent.EventHandlerBookmark(AddBookmarkJm);
            GlobalCurrent.eventBookmarkRemove -= new GlobalCurrent.EventHandlerBookmarkRemove(RemoveBookmarkJm);
            GlobalCurrent.eventBookmarkRemove += new GlobalCurrent.EventHandlerBookmarkRemove(RemoveBookmarkJm);

            GlobalCurrent.CurrentJmcodeChanged -= ClassCurrent_CurrentJmcodeChanged;
            GlobalCurrent.CurrentJmcodeChanged += ClassCurrent_CurrentJmcodeChanged;

            // The timer and the RowCellStyle handler are set up on the first call only; the null
            // check keeps later calls from adding a second timer or a duplicate style handler.
            if (tiRefresh == null)
            {
                tiRefresh = new System.Windows.Forms.Timer();
                tiRefresh.Interval = 300;
                tiRefresh.Tick += Ti_Tick;
                tiRefresh.Start();
                gridViewChild.RowCellStyle += GridViewChild_RowCellStyle;
            }
        }

        /// <summary>
        /// Rebuilds childViewList for the focused group and refocuses the code that was focused
        /// before, or currentCode when no row was focused.
        /// </summary>
        private void RefreshChildView()
        {
            // 새로고침 전 포커스 상태 보존
            string prevShcode = null;
            if (gridViewChild != null && gridViewChild.FocusedRowHandle >= 0)
            {
                if (gridViewChild.GetFocusedRow() is BookmarkChildView focused)
                    prevShcode = focused.shcode;
            }
            // 포커스가 없으면 현재 선택 종목(currentCode)을 대상으로 복원
            if (string.IsNullOrEmpty(prevShcode)) prevShcode = currentCode;

            // Clearing happens before the group check, so when no group is focused the child grid
            // is left empty.
            childViewList.Clear();
            int selectedPid = GetSelectedParentId();
            if (selectedPid < 0) return;

            // Codes missing from jmDic still get a row, with an empty name and a rate of 0.
            List<SBookmarkChild> cList = MySocket.ServerBookmarkChildren
                .Where(c => c.bookmarkPid == selectedPid).ToList();

            int attachIdx = -1;
            for (int i = 0; i < cList.Count; i++)
            {
                SBookmarkChild c = cList[i];
                string shName = "";
                double rate = 0;
                if (jmDic.TryGetValue(c.shcode, out JM jm))
                {
                    shName = jm.종목명;
                    rate = jm.등락률;
                }
                BookmarkChildView v = new BookmarkChildView(c, shName);
                v.rate = rate;
                childViewList.Add(v);

                // 포커스 대상 행 인덱스 기록 (childViewList와 grid 행은 동일 순서)
                if (!string.IsNullOrEmpty(prevShcode) && c.shcode == prevShcode)
                    attachIdx = i;
            }
            ClassEbest.Get8407(cList.Select(c => c.shcode));   // 보이는 종목의 현재가·등락률 (LS), Ti_Tick 이 옮긴다

            // 새로고침 후 포커스 복원
            if (attachIdx >= 0 && gridViewChild != null)
            {
                try
                {
                    int newHandle = gridViewChild.GetRowHandle(attachIdx);
                    if (newHandle != DevExpress.XtraGrid.GridControl.InvalidRowHandle)
                    {
                        gridViewChild.FocusedRowHandle = newHandle;
                        gridViewChild.OptionsSelection.EnableAppearanceFocusedRow = true;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns -1 when no row is focused, when the handle lies beyond parentList, or when the
        /// focused row is not an SBookmarkParent.
        /// </summary>
        private int GetSelectedParentId()
        {
            if (gridViewParent.FocusedRowHandle < 0 ||
                gridViewParent.FocusedRowHandle >= parentList.Count) return -1;
            return (gridViewParent.GetFocusedRow() as SBookmarkParent)?.ID ?? -1;
        }

        /// <summary>
        /// Rate colouring: 0.51 turns red, -0.6 light blue, and exactly 0.5 or -0.5 stays white. A
        /// null cell converts to 0 and is shown white.
        /// </summary>
        private void GridViewChild_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            if (e.Column.FieldName == "rate")
            {
                double rate = Convert.ToDouble(e.CellValue);
                if (rate > 0.5) e.Appearance.ForeColor = Color.Red;
                else if (rate < -0.5) e.Appearance.ForeColor = Color.LightBlue;
                else e.Appearance.ForeColor = Color.White;
            }
        }

        /// <summary>
        /// Runs every 300 ms and copies the current rate for each visible code; codes not in jmDic
        /// keep their previous rate.
        /// </summary>
        private void Ti_Tick(object sender, EventArgs e)
        {
            for (int i = 0; i < childViewList.Count; i++)
            {
                string sh = childViewList[i].shcode;
                if (!string.IsNullOrEmpty(sh) && jmDic.TryGetValue(sh, out JM jm))
                    childViewList[i].rate = jm.등락률;
            }
        }



        /// <summary>
        /// Any change of the focused group, including the focus changes made in AddBookMarkGroup
        /// and when a group is deleted, rebuilds the child view.
        /// </summary>
        private void gridViewParent_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e) => RefreshChildView();

        private void txtGroupName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter) AddBookMarkGroup();
        }

        private void btnAddGroup_Click(object sender, EventArgs e) => AddBookMarkGroup();

        /// <summary>
        /// Returns true only when a new group was created. A blank name just focuses the text box,
        /// and a name that already exists focuses that group and returns false.
        /// </summary>
        public bool AddBookMarkGroup()
        {
            string name = txtGroupName.Text.Trim();
            if (string.IsNullOrEmpty(name)) { txtGroupName.Focus(); return false; }

            // Focus is cleared first, so when no match is found no group stays focused.
            gridViewParent.FocusedRowHandle = -1;
            bool exists = false;
            // Exact, case-sensitive comparison against each row's trimmed name: "Tech" matches "
            // Tech " but not "tech".
            for (int i = 0; i < gridViewParent.DataRowCount; i++)
            {
                object val = gridViewParent.GetRowCellValue(i, "groupName");
                if (val != null && name.Equals(val.ToString().Trim()))
                { exists = true; gridViewParent.FocusedRowHandle = i; break; }
            }
            if (!exists)
            {
                Dictionary<string, object> p = new Dictionary<string, object>();
                p["useridint"] = useridint;
                p["groupName"] = name;
                p["soonsu"] = -1;
                HealerResponse res = MySocket.Server.SendRequest("SAVE_BOOKMARK_PARENT", p);
                if (res == null || res.data == null)
                {
                    MyLog.WriteNetLog("[북마크부모추가] 실패: 응답 data 없음");
                    return false;
                }
                // The loosely typed res.data is serialized to JSON and read back as
                // SBookmarkParent to get a typed object. A null result or an ID of 0 or less
                // counts as failure and is only logged.
                JavaScriptSerializer ser = new JavaScriptSerializer();
                string jsonStr = ser.Serialize(res.data);
                SBookmarkParent newParent = ser.Deserialize<SBookmarkParent>(jsonStr);
                if (newParent == null || newParent.ID <= 0)
                {
                    MyLog.WriteNetLog("[북마크부모추가] 실패: info=" + (newParent == null ? "null" : $"ID={newParent.ID}"));
                    return false;
                }

                // Adding through parentList updates the grid and the shared list at once, and the
                // text box is cleared only after success.
                parentList.Add(newParent);
                txtGroupName.Text = "";
                txtGroupName.Focus();
                return true;
            }
            return false;
        }

        private void btnDeleteGroup_Click(object sender, EventArgs e) => DeleteFocusedParentGroup();

        /// <summary>
        /// Asks for confirmation and reports how many children will go with the group. The
        /// request's response is not inspected; the local lists are changed right after it is sent.
        /// </summary>
        private void DeleteFocusedParentGroup()
        {
            if (gridViewParent.FocusedRowHandle < 0) return;
            SBookmarkParent parent = gridViewParent.GetFocusedRow() as SBookmarkParent;
            if (parent == null) return;

            int childCount = MySocket.ServerBookmarkChildren.FindAll(c => c.bookmarkPid == parent.ID).Count;
            string msg = $"'{parent.groupName}' 그룹을 삭제하시겠습니까?";
            if (childCount > 0) msg += $"\n\n포함된 종목 {childCount}개도 함께 삭제됩니다.";

            DialogResult result = XtraMessageBox.Show(msg, "북마크 그룹 삭제",
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (result != DialogResult.Yes) return;

            Dictionary<string, object> p = new Dictionary<string, object>();
            p["ID"] = parent.ID;
            MySocket.Server.SendRequest("DELETE_BOOKMARK_PARENT", p);

            // The children are removed first, then the group. Removing the focused row moves
            // focus, and RefreshChildView then rebuilds the child view for whichever group is
            // focused.
            MySocket.ServerBookmarkChildren.RemoveAll(c => c.bookmarkPid == parent.ID);
            parentList.Remove(parent);
            RefreshChildView();
        }

        /// <summary>
        /// Needs at least one group, a positive group ID and a non-empty code and name, although
        /// the name is not sent. A code already present in that group is ignored, so it is never
        /// added twice.
        /// </summary>
        public void AddBookmarkJm(int bookmarkGroupid, string _shcode, string _shname)
        {
            if (parentList.Count <= 0 || string.IsNullOrEmpty(_shcode) || string.IsNullOrEmpty(_shname))
                return;
            if (bookmarkGroupid <= 0) return;
            if (MySocket.ServerBookmarkChildren.Any(c => c.bookmarkPid == bookmarkGroupid && c.shcode == _shcode))
                return;

            Dictionary<string, object> p = new Dictionary<string, object>();
            p["useridint"] = useridint;
            p["bookmarkPid"] = bookmarkGroupid;
            p["shcode"] = _shcode;
            p["soonsu"] = -1;
            HealerResponse res = MySocket.Server.SendRequest("SAVE_BOOKMARK_CHILD", p);
            if (res == null || res.data == null)
            {
                MyLog.WriteNetLog("[북마크자식추가] 실패: " + (res != null && !string.IsNullOrEmpty(res.msg) ? res.msg : "응답 data 없음"));
                return;
            }
            JavaScriptSerializer ser = new JavaScriptSerializer();
            string jsonStr = ser.Serialize(res.data);
            SBookmarkChild newChild = ser.Deserialize<SBookmarkChild>(jsonStr);
            // Same JSON round-trip as for groups; only a child with a positive ID is added to the
            // shared list.
            if (newChild == null || newChild.ID <= 0)
            {
                MyLog.WriteNetLog("[북마크자식추가] 실패: info=" + (newChild == null ? "null" : $"ID={newChild.ID}"));
                return;
            }

            MySocket.ServerBookmarkChildren.Add(newChild);
            // The refresh runs even when the target group is not focused, and the filter in
            // RefreshChildView shows the new child only if it is.
            RefreshChildView();
        }

        /// <summary>
        /// Sends one delete request per matching child, then removes them all locally with the same
        /// predicate.
        /// </summary>
        public void RemoveBookmarkJm(int bookmarkGroupid, string _shcode)
        {
            if (string.IsNullOrEmpty(_shcode)) return;

            List<SBookmarkChild> toRemove = MySocket.ServerBookmarkChildren
                .Where(c => c.bookmarkPid == bookmarkGroupid && c.shcode == _shcode).ToList();
            if (toRemove.Count == 0) return;

            foreach (SBookmarkChild child in toRemove)
            {
                Dictionary<string, object> p = new Dictionary<string, object>();
                p["id"] = child.ID;
                MySocket.Server.SendRequest("DELETE_BOOKMARK_CHILD", p);
            }

            MySocket.ServerBookmarkChildren.RemoveAll(c => c.bookmarkPid == bookmarkGroupid && c.shcode == _shcode);
            RefreshChildView();
        }

        /// <summary>
        /// A right-click on a data row focuses that row first, so the menu's delete action acts on
        /// the clicked group; DeleteFocusedParentGroup still asks for confirmation.
        /// </summary>
        private void gridViewParent_MouseDown(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Right) != 0)
            {
                GridView view = sender as GridView;
                DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo = view.CalcHitInfo(new Point(e.X, e.Y));
                if (hitInfo.InRow && !view.IsGroupRow(hitInfo.RowHandle))
                {
                    view.FocusedRowHandle = hitInfo.RowHandle;
                    ViewMenu viewMenu = new ViewMenu(view);

                    DevExpress.Utils.Menu.DXMenuItem del = new DevExpress.Utils.Menu.DXMenuItem("삭제",
                        new EventHandler(DeleteParentRow)); del.Tag = view;
                    viewMenu.Items.Add(del);
                    viewMenu.Show(hitInfo.HitPoint);
                }
            }
        }

        /// <summary>
        /// The menu has a remove entry plus one entry per group that does not already hold the
        /// clicked code, each tagged with that group's ID. For example, a code held in group 3 gets
        /// no entry for group 3, and a code held in every group gets only the remove entry.
        /// </summary>
        private void gridViewChild_MouseDown(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Right) != 0)
            {
                GridView view = sender as GridView;
                DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo = view.CalcHitInfo(new Point(e.X, e.Y));
                if (hitInfo.InRow && !view.IsGroupRow(hitInfo.RowHandle))
                {
                    view.FocusedRowHandle = hitInfo.RowHandle;
                    BookmarkChildView focusedChildView = view.GetFocusedRow() as BookmarkChildView;
                    string focusedShcode = focusedChildView?.shcode;
                    ViewMenu viewMenu = new ViewMenu(view);

                    DevExpress.Utils.Menu.DXMenuItem del = new DevExpress.Utils.Menu.DXMenuItem("제거",
                        new EventHandler(DeleteChildRow)); del.Tag = view;
                    if (_imgMenuDelete != null) del.Image = _imgMenuDelete;
                    viewMenu.Items.Add(del);

                    foreach (SBookmarkParent pItem in parentList)
                    {
                        bool dupInParent = !string.IsNullOrEmpty(focusedShcode) &&
                            MySocket.ServerBookmarkChildren.Any(c => c.bookmarkPid == pItem.ID && c.shcode == focusedShcode);
                        if (dupInParent) continue;

                        DevExpress.Utils.Menu.DXMenuItem reg = new DevExpress.Utils.Menu.DXMenuItem(
                            "관심 " + pItem.groupName, new EventHandler(관심에등록));
                        reg.Tag = pItem.ID;
                        if (_imgMenuAdd != null) reg.Image = _imgMenuAdd;
                        viewMenu.Items.Add(reg);
                    }
                    viewMenu.Show(hitInfo.HitPoint);
                }
            }
        }

        /// <summary>
        /// Moves the focused code: it is deleted from every group, then the target group ID, code
        /// and name go to GlobalCurrent.북마크추가. A tag that does not parse as an integer does
        /// nothing.
        /// </summary>
        private void 관심에등록(object sender, EventArgs e)
        {
            DevExpress.Utils.Menu.DXMenuItem menu = sender as DevExpress.Utils.Menu.DXMenuItem;
            if (menu == null) return;

            if (gridViewChild.FocusedRowHandle >= 0)
            {
                BookmarkChildView row = gridViewChild.GetFocusedRow() as BookmarkChildView;
                if (row != null && Int32.TryParse(menu.Tag.ToString(), out int targetPid))
                {
                    string shCode = row.shcode;
                    string shName = row.shname;

                    관심전체에서종목삭제(row.shcode);

                    GlobalCurrent.북마크추가(targetPid, shCode, shName);
                }
            }
        }

        /// <summary>
        /// Deletes the code from all groups, not only the focused one, with one request per child,
        /// then rebuilds the child view.
        /// </summary>
        private void 관심전체에서종목삭제(string _shcode)
        {
            foreach (SBookmarkChild child in MySocket.ServerBookmarkChildren.Where(c => c.shcode == _shcode).ToList())
            {
                Dictionary<string, object> p = new Dictionary<string, object>();
                p["id"] = child.ID;
                MySocket.Server.SendRequest("DELETE_BOOKMARK_CHILD", p);
            }
            MySocket.ServerBookmarkChildren.RemoveAll(c => c.shcode == _shcode);
            RefreshChildView();
        }



        private void DeleteParentRow(object sender, EventArgs e) => DeleteFocusedParentGroup();

        /// <summary>
        /// Removes a single child by its ID and drops its row from childViewList directly instead
        /// of rebuilding the whole view.
        /// </summary>
        private void DeleteChildRow(object sender, EventArgs e)
        {
            if (sender is not DevExpress.Utils.Menu.DXMenuItem) return;
            if (gridViewChild.FocusedRowHandle >= 0)
            {
                BookmarkChildView row = gridViewChild.GetFocusedRow() as BookmarkChildView;
                if (row != null)
                {
                    int childId = row.ChildData.ID;
                    Dictionary<string, object> p = new Dictionary<string, object>();
                    p["id"] = childId;
                    MySocket.Server.SendRequest("DELETE_BOOKMARK_CHILD", p);
                    MySocket.ServerBookmarkChildren.RemoveAll(c => c.ID == childId);
                    childViewList.Remove(row);
                }
            }
        }

        /// <summary>
        /// Sends both lists in one request, each serialized to a JSON string.
        /// </summary>
        private void SaveBookmarkToServer()
        {
            JavaScriptSerializer ser = new JavaScriptSerializer();
            Dictionary<string, object> p = new Dictionary<string, object>();
            p["parents"] = ser.Serialize(new List<SBookmarkParent>(parentList));
            p["children"] = ser.Serialize(MySocket.ServerBookmarkChildren);
            MySocket.Server.SendRequest("SAVE_BOOKMARK", p);
        }

        /// <summary>
        /// Group names can be edited in the grid only while the switch is on, and it is those edits
        /// that reach the rename handlers above.
        /// </summary>
        private void toggleSwitchEdit_Properties_Toggled(object sender, EventArgs e)
        {
            gridViewParent.OptionsBehavior.Editable = toggleSwitchEdit.IsOn;
        }

        /// <summary>
        /// Reads the shcode display text and skips the code already current, so clicking the
        /// current stock sends nothing again.
        /// </summary>
        private void gridViewChild_RowCellClick(object sender, DevExpress.XtraGrid.Views.Grid.RowCellClickEventArgs e)
        {
            if (e.RowHandle > -1)
            {
                string 종목코드 = gridViewChild.GetRowCellDisplayText(e.RowHandle, "shcode");
                if (!string.IsNullOrEmpty(종목코드) && currentCode != 종목코드)
                    GlobalCurrent.종목선정(종목코드);
            }
        }

        /// <summary>
        /// Enter on the focused row selects its code the same way a click does.
        /// </summary>
        private void gridViewChild_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && gridViewChild.FocusedRowHandle > -1)
            {
                string 종목코드 = gridViewChild.GetRowCellDisplayText(gridViewChild.FocusedRowHandle, "shcode");
                if (!string.IsNullOrEmpty(종목코드) && currentCode != 종목코드)
                    GlobalCurrent.종목선정(종목코드);
            }
        }

        private void gridViewChild_FocusedRowObjectChanged(object sender, FocusedRowObjectChangedEventArgs e)
        {
        }

        /// <summary>
        /// Keeps currentCode in line with the globally current code for the click checks and for
        /// restoring focus.
        /// </summary>
        private void ClassCurrent_CurrentJmcodeChanged(JM _jm)
        {
            if (_jm.종목코드 != currentCode) currentCode = _jm.종목코드;
        }

        /// <summary>
        /// The GlobalCurrent events are static, so they are detached here; otherwise they would
        /// keep this control reachable and call its handlers after disposal. The timer is stopped
        /// and released as well.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                GlobalCurrent.eventBookmark -= new GlobalCurrent.EventHandlerBookmark(AddBookmarkJm);
                GlobalCurrent.eventBookmarkRemove -= new GlobalCurrent.EventHandlerBookmarkRemove(RemoveBookmarkJm);
                GlobalCurrent.CurrentJmcodeChanged -= ClassCurrent_CurrentJmcodeChanged;
                tiRefresh?.Stop();
                tiRefresh?.Dispose();
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
