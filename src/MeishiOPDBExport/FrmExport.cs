using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using FENTEREX.Common;
using System.Data;

namespace MeishiOPDBExport
{
    public class FrmExport : Form
    {
        private int _maxParallelImageTasks = 5;
        private int _imageThreshold = 100;
        List<User> userListAll = new List<User>();
        string OUTPUT_FOLDER_NAME = "";
        string CSV_DELIMITER = "";
        string CSV_QUOTATION = "";
        Encoding CSV_TEXT_ENCODING = new UTF8Encoding(true);
        string SHOW_USER_CARD_COUNT = "";
        string INCLUDE_EXTRAS = "";

#if DEBUG
        bool DEBUG_USER_FLAG = true;
#else
        bool DEBUG_USER_FLAG = false;
#endif

        private int TARGET_MEISHI_COUNT;
        private int TARGET_MEISHI_TOTAL;
        private int TARGET_IMAGE_COUNT;
        private int TARGET_IMAGE_TOTAL;
        private System.Threading.CancellationTokenSource _cts;

        public FrmExport()
        {
            InitializeComponent();
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
        }

        public FrmExport(string pDBServer)
        {
            InitializeComponent();
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            txtDBServer.Text = pDBServer;
        }

        private void FrmExport_Load(object sender, EventArgs e)
        {
            string tmpDBServerName = FENTEREX.Common.comIniCtrl.GetIniString(common.SystemIniFile, "Database", "SERVER");
            if (string.IsNullOrEmpty(tmpDBServerName))
            {
                txtDBServer.Text = common.DB_SERVER_DEFAULT;
            }
            else
            {
                txtDBServer.Text = tmpDBServerName;
            }

            string tmpOutputFolderName = FENTEREX.Common.comIniCtrl.GetIniString(common.SystemIniFile, "EXPORT", "OUTPUT_FOLDER");
            if (string.IsNullOrEmpty(tmpOutputFolderName))
            {
                txtFolder.Text = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
            }
            else
            {
                txtFolder.Text = tmpOutputFolderName;
            }

            // デフォルト値の登録
            cmbDelimiter.Items.Add("カンマ");
            cmbDelimiter.Items.Add("タブ");
            cmbDelimiter.SelectedIndex = 0;
            cmbQuotation.Items.Add("ダブルクォーテーション");
            cmbQuotation.Items.Add("（無し）");
            cmbQuotation.SelectedIndex = 0;
            cmbTextEncoding.Items.Add("UTF-8 (BOM)");
            cmbTextEncoding.Items.Add("Shift-JIS");
            cmbTextEncoding.SelectedIndex = 0;

            // デバッグに便利なロジック
            if (DEBUG_USER_FLAG)
            {
                this.treeUser.Nodes.Clear();
                this.btnGetUser_Click(sender, e);
                this.btnAll_Click(sender, e);
                this.btnUserExpandAll_Click(sender, e);
            }
        }

        private void FrmExport_FormClosing(object sender, FormClosingEventArgs e)
        {
            FENTEREX.Common.comIniCtrl.SetIniString(common.SystemIniFile, "Database", "SERVER", txtDBServer.Text);
            FENTEREX.Common.comIniCtrl.SetIniString(common.SystemIniFile, "Export", "OUTPUT_FOLDER", txtFolder.Text);
        }

        private void btnFolder_Click(object sender, EventArgs e)
        {
            using (var dialog = new CommonOpenFileDialog())
            {
                dialog.IsFolderPicker = true;
                dialog.Title = "出力先フォルダを選択してください。";

                if (Directory.Exists(txtFolder.Text))
                {
                    dialog.DefaultDirectory = txtFolder.Text;
                }
                if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
                {
                    return;
                }
                txtFolder.Text = dialog.FileName;
            }
        }

        private void btnGetUser_Click(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();

            if (txtDBServer.Text == "")
            {

                MessageBox.Show(clsMessage.E00006, clsMessage.E00000);
                txtDBServer.Focus();
                return;
            }

            SHOW_USER_CARD_COUNT = FENTEREX.Common.comIniCtrl.GetIniString(common.SystemIniFile, "Export", "SHOW_USER_CARD_COUNT");

            try
            {
                List<User> userList = new List<User>();
                if (DEBUG_USER_FLAG)
                {
                    userList.Add(new User("0", "（企業ID無し）", "1", "システム管理", "admin",     "システム管理者", 1024));
                    userList.Add(new User("0", "（企業ID無し）", "1", "システム管理", "test1",     "test1", 1));
                    userList.Add(new User("0", "（企業ID無し）", "1", "システム管理", "test2", "test2", 222));
                    userList.Add(new User("0", "（企業ID無し）", "2", "オペレータ", "ope1", "tanaka", 33333));
                    userList.Add(new User("0", "（企業ID無し）", "2", "オペレータ", "ope1", "yamada", 4444444));
                    userList.Add(new User("0", "（企業ID無し）", "2", "オペレータ", "ope1", "suzuki", 555555555));
                }
                else
                {
                    string connectionString = common.GetSessionString(txtDBServer.Text);
                    try
                    {
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            conn.Open();

                            if (SHOW_USER_CARD_COUNT != "1")
                            {
                                string sql = clsSelect001.Run(new[] { "" }).Replace("\r", "").Replace("\n", "");
                                SqlCommand command = new SqlCommand(sql, conn);
                                SqlDataReader reader = command.ExecuteReader();

                                while (reader.Read())
                                {
                                    User u = new User(reader["KIGYOU_ID"].ToString(), reader["KIGYOU_NAME"].ToString(), reader["SOSIKI_ID"].ToString(), reader["SOSIKI_NAME"].ToString(), reader["USER_ID"].ToString(), reader["USER_NAME"].ToString());
                                    userList.Add(u);
                                }
                            }
                            else
                            {
                                string sql = clsSelect004.Run(new[] { "" }).Replace("\r", "").Replace("\n", "");
                                SqlCommand command = new SqlCommand(sql, conn);
                                SqlDataReader reader = command.ExecuteReader();

                                while (reader.Read())
                                {
                                    User u = new User(reader["KIGYOU_ID"].ToString(), reader["KIGYOU_NAME"].ToString(), reader["SOSIKI_ID"].ToString(), reader["SOSIKI_NAME"].ToString(), reader["USER_ID"].ToString(), reader["USER_NAME"].ToString(), Convert.ToInt32(reader["CARD_COUNT"]));
                                    userList.Add(u);
                                }
                            }
                        }
                    }
                    catch (SqlException)
                    {
                        MessageBox.Show(clsMessage.E00002, clsMessage.E00000);
                        txtDBServer.Focus();
                        return;
                    }
                }

                this.treeUser.Nodes.Clear();
                foreach (var kigyou in userList.GroupBy(u => u.kigyou_id).OrderBy(g => g.Key))
                {
                    var kigyouNode = new TreeNode(kigyou.First().getKigyou() ?? "");

                    foreach (var sosiki in kigyou.GroupBy(u => u.sosiki_id).OrderBy(g => g.Key))
                    {
                        var sosikiNode = new TreeNode(sosiki.First().getSosiki() ?? "");
                        foreach (var user in sosiki)
                        {
                            TreeNode userNode;
                            if (SHOW_USER_CARD_COUNT != "1")
                            {
                                userNode = new TreeNode(user.getUser() ?? "");
                            }
                            else
                            {
                                userNode = new TreeNode(user.getUserWithCardCount() ?? "");
                            }
                            userNode.Tag = user;
                            sosikiNode.Nodes.Add(userNode);                           
                        }
                        kigyouNode.Nodes.Add(sosikiNode);
                    }
                    this.treeUser.Nodes.Add(kigyouNode);
                }
                this.btnAll_Click(sender, e);
                this.treeUser.ExpandAll();

                userListAll.Clear();
                userListAll.AddRange(userList);
            }
            catch (Exception err)
            {
                sb.Append(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                sb.Append(" ");
                sb.Append("[" + Program.Program_Name + "][E10001]->");
                sb.Append(clsMessage.E10001).Append("\r\n");
                sb.Append(err.Message).Append("\r\n");
                sb.Append(err.StackTrace);
                comFileCtrl.FileWrite(Program.LogFileName, sb.ToString(), common.logsize);
                sb.Clear();
            }

        }

        // --- TreeView の選択ロジック ---
        private List<User> GetCheckedUserList(TreeView treeView)
        {
            List<User> retUserList = new List<User>();
            foreach (TreeNode node in treeView.Nodes)
            {
                List<User> tmpUserList = GetCheckedUserListLeafNodesRecursive(node);
                if (tmpUserList != null) retUserList.AddRange(tmpUserList);
            }
            return retUserList;
        }

        private List<User> GetCheckedUserListLeafNodesRecursive(TreeNode node)
        {
            List<User> retUserList = new List<User>();
            if ((node.Nodes.Count == 0) && (node.Checked))
            {
                // ノードの表示文字列（ID - 名前）は ID や名前のハイフンで分けられないため、一覧更新で付けた User を使う
                retUserList.Add((User)node.Tag);
            }
            else
            {
                foreach (TreeNode childNode in node.Nodes)
                {
                    List<User> tmpUserList = GetCheckedUserListLeafNodesRecursive(childNode);
                    if (tmpUserList != null) retUserList.AddRange(tmpUserList);
                }
            }
            return retUserList;
        }

        #region TreeView 選択ロジック
        private DateTime _lastToggleTime = DateTime.MinValue;

        // ボタン類で一時的にイベントを外しているか判定するフラグ
        private bool _updating = false;

        // 状態保持用：最後にチェック切替が判定されたノード
        private TreeNode _lastToggleNode = null;

        // BeforeCheck 時に保存した「前状態」
        private TreeNode _pendingNode = null;
        private bool _pendingPrevChecked = false;

        // 判定ヘルパー：直近の切替が同一ノードで連続しているかを判定し時刻を更新
        private bool IsDoubleToggle(TreeNode node)
        {
            DateTime now = DateTime.Now;
            bool sameNode = node == _lastToggleNode;
            bool isDouble = ((now - _lastToggleTime).TotalMilliseconds <= SystemInformation.DoubleClickTime);

            // 更新：常に現在時刻と対象ノードを記録
            _lastToggleTime = now;
            _lastToggleNode = node;

            return sameNode && isDouble;
        }

        // BeforeCheck：チェックボックスクリック直前に現在の状態を保持
        private void treeUser_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            // もしこれらのイベント処理中でチェック切替が発生しても再処理しない
            if (_updating) return;

            _pendingNode = e.Node;
            _pendingPrevChecked = e.Node.Checked;
        }

        // AfterCheck：チェックが切り替わった結果を受けて処理する
        private void treeUser_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // UIイベントで発生したAfterCheckかのチェック
            if (_updating) return;

            // ダブルクリック判定：短時間に同一ノードのチェック切替が2回あればトグル無効にして終了
            if (IsDoubleToggle(e.Node))
            {
                _updating = true;
                try
                {
                    // 戻す（ノードが pending と同じなら以前値へ、それ以外は反転）
                    if (_pendingNode == e.Node)
                    {
                        e.Node.Checked = _pendingPrevChecked;
                    }
                    else
                    {
                        e.Node.Checked = !e.Node.Checked;
                    }
                }
                finally
                {
                    _updating = false;
                }
                // ここで通常の連鎖処理は行わない
                return;
            }

            // 通常の連鎖処理（頂点変更・親更新 前後でイベントを外す）
            try
            {
                _updating = true;

                treeUser.BeforeCheck -= treeUser_BeforeCheck;
                treeUser.AfterCheck -= treeUser_AfterCheck;

                if (e.Action != TreeViewAction.Unknown)
                {
                    this.CheckAllChildNodes(e.Node, e.Node.Checked);
                    UpdateParentNodeCheckState(e.Node);
                }
            }
            finally
            {
                _updating = false;
                treeUser.BeforeCheck += treeUser_BeforeCheck;
                treeUser.AfterCheck += treeUser_AfterCheck;
            }
        }

        // 子ノード群に isChecked を適用
        private void CheckAllChildNodes(TreeNode node, bool isChecked)
        {
            if (node.Nodes.Count == 0) return;

            var stack = new Stack<TreeNode>();
            foreach (TreeNode n in node.Nodes) stack.Push(n);

            while (stack.Count > 0)
            {
                var n = stack.Pop();
                if (n.Checked != isChecked) n.Checked = isChecked;

                foreach (TreeNode child in n.Nodes)
                {
                    stack.Push(child);
                }
            }
        }

        // 親ノードの状態更新
        private void UpdateParentNodeCheckState(TreeNode node)
        {
            var parent = node.Parent;
            while (parent != null)
            {
                bool allChildrenChecked = true;
                foreach (TreeNode child in parent.Nodes)
                {
                    if (!child.Checked)
                    {
                        allChildrenChecked = false;
                        break;
                    }
                }

                if (parent.Checked != allChildrenChecked)
                    parent.Checked = allChildrenChecked;

                parent = parent.Parent;
            }
        }
        #endregion

        #region btnAll/btnNotAll・展開/折り畳み
        private void btnAll_Click(object sender, EventArgs e)
        {
            // 処理中はイベントを外す（btnAll は高速化の目的のためこのままで良い）
            treeUser.BeforeCheck -= treeUser_BeforeCheck;
            treeUser.AfterCheck -= treeUser_AfterCheck;

            foreach (TreeNode rootNode in this.treeUser.Nodes)
            {
                SetNodeCheckedRecursive(rootNode, true);
            }

            treeUser.BeforeCheck += treeUser_BeforeCheck;
            treeUser.AfterCheck += treeUser_AfterCheck;
        }

        private void SetNodeCheckedRecursive(TreeNode node, bool isChecked)
        {
            node.Checked = isChecked;
            foreach (TreeNode childNode in node.Nodes)
            {
                SetNodeCheckedRecursive(childNode, isChecked);
            }
        }

        private void btnNotAll_Click(object sender, EventArgs e)
        {
            treeUser.BeforeCheck -= treeUser_BeforeCheck;
            treeUser.AfterCheck -= treeUser_AfterCheck;

            foreach (TreeNode rootNode in this.treeUser.Nodes)
            {
                SetNodeCheckedRecursive(rootNode, false);
            }

            treeUser.BeforeCheck += treeUser_BeforeCheck;
            treeUser.AfterCheck += treeUser_AfterCheck;
        }

        private void btnUserExpandAll_Click(object sender, EventArgs e)
        {
            this.treeUser.ExpandAll();
        }

        private void btnUserCollapseAll_Click(object sender, EventArgs e)
        {
            this.treeUser.CollapseAll();
        }
        #endregion

        #region ExportMeishi
        private void onProgressMeishiChanged(int count)
        {
            TARGET_MEISHI_COUNT += count;
            int retPercent = 0;
            if (TARGET_MEISHI_TOTAL != 0)
                retPercent = Math.Min(100, Math.Max(0, TARGET_MEISHI_COUNT * 100 / TARGET_MEISHI_TOTAL));
            this.lblProgressMeishi.Text = $"【名刺データ】　{retPercent} ％　：　{TARGET_MEISHI_COUNT} 件/ {TARGET_MEISHI_TOTAL} 件";
            this.progressBarExportMeishi.Value = retPercent;
        }
        private void onProgressImageChanged(int count)
        {
            TARGET_IMAGE_COUNT += count;
            int retPercent = 0;
            if (TARGET_IMAGE_TOTAL != 0)
                retPercent = Math.Min(100, Math.Max(0, TARGET_IMAGE_COUNT * 100 / TARGET_IMAGE_TOTAL));
            this.lblProgressImage.Text = $"【画像ファイル】　{retPercent} ％　：　{TARGET_IMAGE_COUNT} 件/ {TARGET_IMAGE_TOTAL} 件";
            this.progressBarExportImage.Value = retPercent;
        }

        private int GetTargetMeishiNum(List<User> userList)
        {
            StringBuilder sb = new StringBuilder();
            string connectionString = common.GetSessionString(txtDBServer.Text);

            int rowsNum = 0;
            List<string> checkedUserList = new List<string>();
            foreach (var userInfo in userList)
                checkedUserList.Add(userInfo.user_id);

            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    string sql = clsCount001.Run(checkedUserList).Replace("\r", "").Replace("\n", "");
                    SqlCommand command = new SqlCommand(sql, conn);
                    rowsNum = (int)command.ExecuteScalar();
                }
                return rowsNum;
            }
            catch (Exception err)
            {
                sb.Append(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                sb.Append(" ");
                sb.Append("[" + Program.Program_Name + "][E90002]->");
                sb.Append(clsMessage.E90002).Append("\r\n");
                sb.Append(err.Message).Append("\r\n");
                sb.Append(err.StackTrace);
                comFileCtrl.FileWrite(Program.LogFileName, sb.ToString(), common.logsize);
                sb.Clear();

                MessageBox.Show(clsMessage.E00002, clsMessage.E00000);
                txtDBServer.Focus();
                return -1;
            }
        }

        /// <summary>
        /// EXPORT処理対象となる画像の数を出力する
        /// </summary>
        /// <param name="userList"></param>
        /// <returns></returns>
        private int GetTargetImageNum(List<User> userList)
        {
            StringBuilder sb = new StringBuilder();
            string connectionString = common.GetSessionString(txtDBServer.Text);

            int rowsNum = 0;
            List<string> checkedUserList = new List<string>();
            foreach (var userInfo in userList)
                checkedUserList.Add(userInfo.user_id);

            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    string sql = clsCount002.Run(checkedUserList).Replace("\r", "").Replace("\n", "");
                    SqlCommand command = new SqlCommand(sql, conn);
                    rowsNum = (int)command.ExecuteScalar();
                }
                return rowsNum;
            }
            catch (Exception err)
            {
                sb.Append(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                sb.Append(" ");
                sb.Append("[" + Program.Program_Name + "][E90003]->");
                sb.Append(clsMessage.E90003).Append("\r\n");
                sb.Append(err.Message).Append("\r\n");
                sb.Append(err.StackTrace);
                comFileCtrl.FileWrite(Program.LogFileName, sb.ToString(), common.logsize);
                sb.Clear();

                MessageBox.Show(clsMessage.E00002, clsMessage.E00000);
                txtDBServer.Focus();
                return -1;
            }
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            if (txtDBServer.Text == "")
            {
                MessageBox.Show(clsMessage.E00006, clsMessage.E00000);
                txtDBServer.Focus();
                return;
            }
            if (txtFolder.Text == "")
            {
                MessageBox.Show(clsMessage.E00001, clsMessage.E00000);
                btnFolder.Focus();
                return;
            }

            FENTEREX.Common.comIniCtrl.SetIniString(common.SystemIniFile, "Database", "SERVER", txtDBServer.Text);
            FENTEREX.Common.comIniCtrl.SetIniString(common.SystemIniFile, "Export", "OUTPUT_FOLDER", txtFolder.Text);
            OUTPUT_FOLDER_NAME = "meishi_export_" + DateTime.Now.ToString("yyyyMMddHHmmss");

            CSV_DELIMITER = ",";
            switch (cmbDelimiter.SelectedIndex)
            {
                case 0:
                    CSV_DELIMITER = ",";
                    break;
                case 1:
                    CSV_DELIMITER = "\t";
                    break;
                default:
                    break;
            }
            CSV_QUOTATION = "\"";
            switch (cmbQuotation.SelectedIndex)
            {
                case 0:
                    CSV_QUOTATION = "\"";
                    break;
                case 1:
                    CSV_QUOTATION = "";
                    break;
                default:
                    break;
            }
            switch (cmbTextEncoding.SelectedIndex)
            {
                case 0:
                    CSV_TEXT_ENCODING = new UTF8Encoding(true);
                    break;
                case 1:
                    CSV_TEXT_ENCODING = Encoding.GetEncoding(932);
                    break;
                default:
                    break;
            }
            INCLUDE_EXTRAS = FENTEREX.Common.comIniCtrl.GetIniString(common.SystemIniFile, "EXPORT", "INCLUDE_EXTRAS");

            // 進捗件数の初期化
            TARGET_MEISHI_COUNT = 0;
            TARGET_MEISHI_TOTAL = 0;
            TARGET_IMAGE_COUNT = 0;
            TARGET_IMAGE_TOTAL = 0;

            frmWait frm = new frmWait();
            try
            {
                frm.Show();
                frm.Refresh();

                List<User> userList = GetCheckedUserList(treeUser);
                if (userList.Count <= 0)
                {
                    MessageBox.Show(clsMessage.E00003, clsMessage.E00000);
                    return;
                }

                var targetMeishiNum = GetTargetMeishiNum(userList);
                if (targetMeishiNum < 0)
                {
                    MessageBox.Show(clsMessage.E00004, clsMessage.E00000);
                    return;
                }
                var targetImageNum = GetTargetImageNum(userList);
                if (targetImageNum < 0)
                {
                    MessageBox.Show(clsMessage.E00005, clsMessage.E00000);
                    return;
                }

                TARGET_MEISHI_TOTAL = targetMeishiNum;
                TARGET_IMAGE_TOTAL = targetImageNum;

                // プログレスバー表示（進捗率）
                progressBarExportMeishi.Minimum = 0;
                progressBarExportMeishi.Maximum = 100;
                progressBarExportMeishi.Value = 0;
                Progress<int> progressMeishi = new Progress<int>(onProgressMeishiChanged);

                progressBarExportImage.Minimum = 0;
                progressBarExportImage.Maximum = 100;
                progressBarExportImage.Value = 0;
                Progress<int> progressImage = new Progress<int>(onProgressImageChanged);

                // databaseアクセス開始
                this.ProcessExport(progressMeishi, progressImage, txtDBServer.Text, txtFolder.Text, userList);
            }
            finally
            {
                frm.Close();
                frm.Dispose();
            }
        }
        private async void ProcessExport(System.IProgress<int> progressTxt, System.IProgress<int> progressImage, string pDBServer, string Folder, List<User> userList)
        {
            progressTxt.Report(0);
            progressImage.Report(0);

            _cts = new System.Threading.CancellationTokenSource();
            var cancelToken = _cts.Token;

            Task[] tasks = new Task[userList.Count];
            for (int idx = 0; idx < tasks.Length; idx++)
            {
                int local = idx;
                tasks[local] = Task.Run(() =>
                {
                    cancelToken.ThrowIfCancellationRequested();
                    process(progressTxt, progressImage, pDBServer, Folder, userList[local], cancelToken);
                }, cancelToken);
            }
            try
            {
                await Task.WhenAll(tasks);
                MessageBox.Show(clsMessage.N20900, clsMessage.N00000);
            }
            catch (OperationCanceledException)
            {
                MessageBox.Show(clsMessage.N20901,
                                clsMessage.N00001,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
            }
        }
        private void btnExportCancel_Click(object sender, EventArgs e)
        {
            _cts?.Cancel();
        }

        void process(System.IProgress<int> progressTxt, System.IProgress<int> progressImage, string pDBServer, string Folder, User user, System.Threading.CancellationToken cancelToken)
        {
            StringBuilder sb = new StringBuilder();
            string connectionString = common.GetSessionString(txtDBServer.Text);

            string writeFolderForUser = Path.Combine(Folder, OUTPUT_FOLDER_NAME, user.getKigyou(), user.getSosiki(), user.getUser());
            if (!Directory.Exists(writeFolderForUser))
            {
                try
                {
                    Directory.CreateDirectory(writeFolderForUser);
                }
                catch (Exception err)
                {
                    sb.Append(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                    sb.Append(" ");
                    sb.Append("[" + Program.Program_Name + "][E20004]->");
                    sb.Append(clsMessage.E20004).Append("\r\n");
                    sb.Append(err.Message).Append("\r\n");
                    sb.Append(err.StackTrace);
                    comFileCtrl.FileWrite(Program.LogFileName, sb.ToString(), common.logsize);
                    MessageBox.Show(clsMessage.E20004 + "\r\n出力フォルダ：" + writeFolderForUser, clsMessage.E00000);
                    sb.Clear();
                    return;
                }
            }

            string fname = Path.Combine(writeFolderForUser, user.getUser() + ".csv");

            sb.Append(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
            sb.Append(" ");
            sb.Append("[" + Program.Program_Name + "][N00100]->");
            sb.Append(clsMessage.N00100);
            sb.Append("[user_id: " + user.user_id + "]");
            sb.Append("\r\n");
            comFileCtrl.FileWrite(Program.LogFileName, sb.ToString(), common.logsize);
            sb.Clear();

            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    string sql = clsSelect002.Run(new[] { user.getUserId(), user.getKigyouId(), INCLUDE_EXTRAS }).Replace("\r", "").Replace("\n", "");
                    SqlCommand command = new SqlCommand(sql, conn);
                    int cntRows = 0;
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        using (StreamWriter writer = new StreamWriter(fname, false, CSV_TEXT_ENCODING))
                        {
                            // ヘッダー行：INI の EXPORT セクションに、列の別名、次に BaseColumnName の
                            // マッピングがあればそれを使用し、なければ別名をそのまま使用します。
                            StringBuilder headerLine = new StringBuilder();
                            // DataReader のスキーマテーブルを可能なら取得する
                            System.Data.DataTable schemaTable = null;
                            try
                            {
                                schemaTable = reader.GetSchemaTable();
                            }
                            catch
                            {
                                // 一部プロバイダはサポートしないため無視
                            }

                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (i > 0) headerLine.Append(CSV_DELIMITER);

                                string displayName = reader.GetName(i);
                                if (displayName == null) displayName = string.Empty;

                                string baseName = null;
                                if (schemaTable != null && schemaTable.Rows.Count > i)
                                {
                                    baseName = schemaTable.Rows[i]["BaseColumnName"] as string;
                                }

                                string headerText = ResolveExportHeaderFromIni(displayName, baseName);

                                headerLine.Append(CSV_QUOTATION);
                                if (string.IsNullOrEmpty(CSV_QUOTATION))
                                {
                                    headerLine.Append(headerText ?? string.Empty);
                                }
                                else
                                {
                                    headerLine.Append((headerText ?? string.Empty).Replace(CSV_QUOTATION, CSV_QUOTATION + CSV_QUOTATION));
                                }
                                headerLine.Append(CSV_QUOTATION);
                            }
                            writer.WriteLine(headerLine.ToString());

                            while (reader.Read())
                            {
                                cancelToken.ThrowIfCancellationRequested();
                                string writeLine = "";
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    writeLine += CSV_QUOTATION + (string.IsNullOrEmpty(CSV_QUOTATION) ? reader[i].ToString() : reader[i].ToString().Replace(CSV_QUOTATION, CSV_QUOTATION + CSV_QUOTATION)) + CSV_QUOTATION;
                                    if (i < (reader.FieldCount - 1)) writeLine += CSV_DELIMITER;
                                }
                                writer.WriteLine(writeLine);
                                progressTxt.Report(1);
                                cntRows += 1;
                            }
                        }
                    }

                    sb.Append(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                    sb.Append(" ");
                    sb.Append("[" + Program.Program_Name + "][N20100]->");
                    sb.Append(clsMessage.N20100).Append("\r\n");
                    sb.Append("ユーザーID：" + user.user_id).Append("\r\n");
                    sb.Append($"名刺件数：{cntRows}").Append("\r\n");
                    comFileCtrl.FileWrite(Program.LogFileName, sb.ToString(), common.logsize);
                    sb.Clear();

                    // 画像出力
                    sql = clsSelect003.Run(new[] { user.getUserId(), user.getKigyouId() }).Replace("\r", "").Replace("\n", "");
                    command = new SqlCommand(sql, conn);

                    int cntImage = 0;
                    int cntImageNG = 0;
                    List<string> tmpImageNameListNG = new List<string>();
                    string imageBaseFolder = Path.GetFullPath(writeFolderForUser);
                    if (!imageBaseFolder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                    {
                        imageBaseFolder += Path.DirectorySeparatorChar;
                    }
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            cancelToken.ThrowIfCancellationRequested();
                            // 画像を出力
                            var fileName = reader["FILENAME"].ToString();
                            var data = (byte[])reader["PIMAGE"];
                            try
                            {
                                string imagePath = Path.GetFullPath(Path.Combine(writeFolderForUser, fileName));
                                if (!imagePath.StartsWith(imageBaseFolder, StringComparison.OrdinalIgnoreCase))
                                {
                                    throw new IOException("出力先フォルダ外のファイル名です: " + fileName);
                                }
                                File.WriteAllBytes(imagePath, data);
                                progressImage.Report(1);
                                cntImage += 1;
                            }
                            catch
                            {
                                tmpImageNameListNG.Add(fileName);
                                cntImageNG += 1;

                                // ログ出力
                                sb.Append(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                                sb.Append(" ");
                                sb.Append("[" + Program.Program_Name + "][N00100]->");
                                sb.Append(clsMessage.N00100);
                                sb.Append("[user_id: " + user.user_id + "]");
                                sb.Append(" 画像出力失敗: " + fileName).Append("\r\n");
                                comFileCtrl.FileWrite(Program.LogFileName, sb.ToString(), common.logsize);
                                sb.Clear();
                            }
                        }
                    }
                    sb.Append(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                    sb.Append(" ");
                    sb.Append("[" + Program.Program_Name + "][N20200]->");
                    sb.Append(clsMessage.N20200).Append("\r\n");
                    sb.Append("ユーザーID：" + user.user_id).Append("\r\n");
                    sb.Append($"画像ファイル数（保存成功）：{cntImage}").Append("\r\n");
                    sb.Append($"画像ファイル数（保存失敗）：{cntImageNG}").Append("\r\n");
                    sb.Append("保存失敗画像ファイル名　　：" + string.Join(", ", tmpImageNameListNG)).Append("\r\n");
                    comFileCtrl.FileWrite(Program.LogFileName, sb.ToString(), common.logsize);
                    sb.Clear();
                }
            }
            catch (Exception err) when (!(err is OperationCanceledException))
            {
                sb.Append(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                sb.Append(" ");
                sb.Append("[" + Program.Program_Name + "][E20001]->");
                sb.Append(clsMessage.E20001).Append("\r\n");
                sb.Append(err.Message).Append("\r\n");
                sb.Append(err.StackTrace);
                comFileCtrl.FileWrite(Program.LogFileName, sb.ToString(), common.logsize);
                sb.Clear();
            }
        }

        // Looks up the header text in the INI EXPORT section by displayName (alias), then by baseName;
        // without a mapping it returns displayName, or an empty string.
        private static string ResolveExportHeaderFromIni(string displayName, string baseName)
        {
            string TryGetFromIni(string key)
            {
                if (string.IsNullOrWhiteSpace(key)) return null;
                string k1 = key.Replace("[", string.Empty).Replace("]", string.Empty).Trim();
                if (k1.Length == 0) return null;

                // Try original → lowercase → uppercase keys
                string v = FENTEREX.Common.comIniCtrl.GetIniString(common.SystemIniFile, "EXPORT", k1);
                if (!string.IsNullOrEmpty(v)) return v;

                string k2 = k1.ToLowerInvariant();
                if (!string.Equals(k2, k1, StringComparison.Ordinal))
                {
                    v = FENTEREX.Common.comIniCtrl.GetIniString(common.SystemIniFile, "EXPORT", k2);
                    if (!string.IsNullOrEmpty(v)) return v;
                }

                string k3 = k1.ToUpperInvariant();
                if (!string.Equals(k3, k1, StringComparison.Ordinal))
                {
                    v = FENTEREX.Common.comIniCtrl.GetIniString(common.SystemIniFile, "EXPORT", k3);
                    if (!string.IsNullOrEmpty(v)) return v;
                }

                return null;
            }

            // Prefer display name (alias)
            string val = TryGetFromIni(displayName);
            if (!string.IsNullOrEmpty(val)) return val;

            // Fallback to base column name (e.g., KIGYOU_ID) so that INI can still map it
            val = TryGetFromIni(baseName);
            if (!string.IsNullOrEmpty(val)) return val;

            return displayName ?? string.Empty;
        }
        #endregion

        #region Windows フォーム デザイナー
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.Panel pnl;
        private System.Windows.Forms.TextBox txtFolder;
        private System.Windows.Forms.Button btnFolder;
        private System.Windows.Forms.Button btnAll;
        private System.Windows.Forms.Button btnNotAll;
        private System.Windows.Forms.GroupBox grpDBServer;
        private System.Windows.Forms.TextBox txtDBServer;
        private System.Windows.Forms.TreeView treeUser;
        private System.Windows.Forms.Button btnGetUser;
        private System.Windows.Forms.ProgressBar progressBarExportImage;
        private System.Windows.Forms.GroupBox grpProgress;
        private System.Windows.Forms.Label lblProgressMeishi;
        private System.Windows.Forms.Button btnUserCollapseAll;
        private System.Windows.Forms.Button btnUserExpandAll;
        private System.Windows.Forms.Label lblProgressImage;
        private System.Windows.Forms.ProgressBar progressBarExportMeishi;
        private System.Windows.Forms.Button btnExportCancel;
        private System.Windows.Forms.ComboBox cmbDelimiter;
        private System.Windows.Forms.Label lblDelimiter;
        private System.Windows.Forms.ComboBox cmbQuotation;
        private System.Windows.Forms.Label lblQuotation;
        private System.Windows.Forms.ComboBox cmbTextEncoding;
        private System.Windows.Forms.Label lblTextEncoding;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmExport));
            this.btnExport = new System.Windows.Forms.Button();
            this.pnl = new System.Windows.Forms.Panel();
            this.treeUser = new System.Windows.Forms.TreeView();
            this.txtFolder = new System.Windows.Forms.TextBox();
            this.btnFolder = new System.Windows.Forms.Button();
            this.btnAll = new System.Windows.Forms.Button();
            this.btnNotAll = new System.Windows.Forms.Button();
            this.grpDBServer = new System.Windows.Forms.GroupBox();
            this.txtDBServer = new System.Windows.Forms.TextBox();
            this.btnGetUser = new System.Windows.Forms.Button();
            this.progressBarExportImage = new System.Windows.Forms.ProgressBar();
            this.grpProgress = new System.Windows.Forms.GroupBox();
            this.lblProgressMeishi = new System.Windows.Forms.Label();
            this.progressBarExportMeishi = new System.Windows.Forms.ProgressBar();
            this.lblProgressImage = new System.Windows.Forms.Label();
            this.btnUserCollapseAll = new System.Windows.Forms.Button();
            this.btnUserExpandAll = new System.Windows.Forms.Button();
            this.btnExportCancel = new System.Windows.Forms.Button();
            this.cmbDelimiter = new System.Windows.Forms.ComboBox();
            this.lblDelimiter = new System.Windows.Forms.Label();
            this.cmbQuotation = new System.Windows.Forms.ComboBox();
            this.lblQuotation = new System.Windows.Forms.Label();
            this.cmbTextEncoding = new System.Windows.Forms.ComboBox();
            this.lblTextEncoding = new System.Windows.Forms.Label();
            this.pnl.SuspendLayout();
            this.grpDBServer.SuspendLayout();
            this.grpProgress.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnExport
            // 
            this.btnExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnExport.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnExport.Location = new System.Drawing.Point(18, 646);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(172, 40);
            this.btnExport.TabIndex = 1;
            this.btnExport.Text = "実行";
            this.btnExport.UseVisualStyleBackColor = false;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // pnl
            // 
            this.pnl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnl.AutoScroll = true;
            this.pnl.BackColor = System.Drawing.Color.White;
            this.pnl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnl.Controls.Add(this.treeUser);
            this.pnl.Location = new System.Drawing.Point(208, 148);
            this.pnl.Name = "pnl";
            this.pnl.Size = new System.Drawing.Size(462, 590);
            this.pnl.TabIndex = 3;
            // 
            // treeUser
            // 
            this.treeUser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeUser.CheckBoxes = true;
            this.treeUser.Location = new System.Drawing.Point(-3, 0);
            this.treeUser.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.treeUser.Name = "treeUser";
            this.treeUser.Size = new System.Drawing.Size(462, 588);
            this.treeUser.TabIndex = 0;
            this.treeUser.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeUser_BeforeCheck);
            this.treeUser.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeUser_AfterCheck);
            // 
            // txtFolder
            // 
            this.txtFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFolder.Location = new System.Drawing.Point(208, 108);
            this.txtFolder.Name = "txtFolder";
            this.txtFolder.Size = new System.Drawing.Size(462, 25);
            this.txtFolder.TabIndex = 2;
            // 
            // btnFolder
            // 
            this.btnFolder.Location = new System.Drawing.Point(18, 105);
            this.btnFolder.Name = "btnFolder";
            this.btnFolder.Size = new System.Drawing.Size(172, 34);
            this.btnFolder.TabIndex = 1;
            this.btnFolder.Text = "出力フォルダ設定";
            this.btnFolder.UseVisualStyleBackColor = true;
            this.btnFolder.Click += new System.EventHandler(this.btnFolder_Click);
            // 
            // btnAll
            // 
            this.btnAll.Location = new System.Drawing.Point(18, 212);
            this.btnAll.Name = "btnAll";
            this.btnAll.Size = new System.Drawing.Size(172, 40);
            this.btnAll.TabIndex = 4;
            this.btnAll.Text = "すべて選択";
            this.btnAll.UseVisualStyleBackColor = true;
            this.btnAll.Click += new System.EventHandler(this.btnAll_Click);
            // 
            // btnNotAll
            // 
            this.btnNotAll.Location = new System.Drawing.Point(18, 258);
            this.btnNotAll.Name = "btnNotAll";
            this.btnNotAll.Size = new System.Drawing.Size(172, 40);
            this.btnNotAll.TabIndex = 5;
            this.btnNotAll.Text = "すべて選択しない";
            this.btnNotAll.UseVisualStyleBackColor = true;
            this.btnNotAll.Click += new System.EventHandler(this.btnNotAll_Click);
            // 
            // grpDBServer
            // 
            this.grpDBServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpDBServer.Controls.Add(this.txtDBServer);
            this.grpDBServer.Location = new System.Drawing.Point(25, 18);
            this.grpDBServer.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.grpDBServer.Name = "grpDBServer";
            this.grpDBServer.Padding = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.grpDBServer.Size = new System.Drawing.Size(647, 75);
            this.grpDBServer.TabIndex = 0;
            this.grpDBServer.TabStop = false;
            this.grpDBServer.Text = "データベースサーバー";
            // 
            // txtDBServer
            // 
            this.txtDBServer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDBServer.Location = new System.Drawing.Point(10, 24);
            this.txtDBServer.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.txtDBServer.Name = "txtDBServer";
            this.txtDBServer.Size = new System.Drawing.Size(612, 25);
            this.txtDBServer.TabIndex = 0;
            // 
            // btnGetUser
            // 
            this.btnGetUser.Location = new System.Drawing.Point(18, 165);
            this.btnGetUser.Name = "btnGetUser";
            this.btnGetUser.Size = new System.Drawing.Size(172, 40);
            this.btnGetUser.TabIndex = 4;
            this.btnGetUser.Text = "ユーザー一覧更新";
            this.btnGetUser.UseVisualStyleBackColor = true;
            this.btnGetUser.Click += new System.EventHandler(this.btnGetUser_Click);
            // 
            // progressBarExportImage
            // 
            this.progressBarExportImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBarExportImage.Location = new System.Drawing.Point(25, 120);
            this.progressBarExportImage.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.progressBarExportImage.Name = "progressBarExportImage";
            this.progressBarExportImage.Size = new System.Drawing.Size(648, 18);
            this.progressBarExportImage.TabIndex = 6;
            // 
            // grpProgress
            // 
            this.grpProgress.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grpProgress.Controls.Add(this.lblProgressMeishi);
            this.grpProgress.Controls.Add(this.progressBarExportMeishi);
            this.grpProgress.Controls.Add(this.lblProgressImage);
            this.grpProgress.Controls.Add(this.progressBarExportImage);
            this.grpProgress.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.grpProgress.Location = new System.Drawing.Point(0, 750);
            this.grpProgress.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.grpProgress.Name = "grpProgress";
            this.grpProgress.Padding = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.grpProgress.Size = new System.Drawing.Size(692, 165);
            this.grpProgress.TabIndex = 7;
            this.grpProgress.TabStop = false;
            this.grpProgress.Text = "進捗";
            // 
            // lblProgressMeishi
            // 
            this.lblProgressMeishi.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProgressMeishi.Location = new System.Drawing.Point(15, 32);
            this.lblProgressMeishi.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblProgressMeishi.Name = "lblProgressMeishi";
            this.lblProgressMeishi.Size = new System.Drawing.Size(307, 18);
            this.lblProgressMeishi.TabIndex = 7;
            this.lblProgressMeishi.Text = "【名刺データ】　0%　：　0件/0件";
            // 
            // progressBarExportMeishi
            // 
            this.progressBarExportMeishi.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBarExportMeishi.Location = new System.Drawing.Point(25, 57);
            this.progressBarExportMeishi.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.progressBarExportMeishi.Name = "progressBarExportMeishi";
            this.progressBarExportMeishi.Size = new System.Drawing.Size(648, 18);
            this.progressBarExportMeishi.TabIndex = 8;
            // 
            // lblProgressImage
            // 
            this.lblProgressImage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProgressImage.Location = new System.Drawing.Point(15, 88);
            this.lblProgressImage.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblProgressImage.Name = "lblProgressImage";
            this.lblProgressImage.Size = new System.Drawing.Size(317, 18);
            this.lblProgressImage.TabIndex = 9;
            this.lblProgressImage.Text = "【画像ファイル】　0%　：　0件/0件";
            // 
            // btnUserCollapseAll
            // 
            this.btnUserCollapseAll.Location = new System.Drawing.Point(18, 351);
            this.btnUserCollapseAll.Name = "btnUserCollapseAll";
            this.btnUserCollapseAll.Size = new System.Drawing.Size(172, 40);
            this.btnUserCollapseAll.TabIndex = 9;
            this.btnUserCollapseAll.Text = "全格納";
            this.btnUserCollapseAll.UseVisualStyleBackColor = true;
            this.btnUserCollapseAll.Click += new System.EventHandler(this.btnUserCollapseAll_Click);
            // 
            // btnUserExpandAll
            // 
            this.btnUserExpandAll.Location = new System.Drawing.Point(18, 304);
            this.btnUserExpandAll.Name = "btnUserExpandAll";
            this.btnUserExpandAll.Size = new System.Drawing.Size(172, 40);
            this.btnUserExpandAll.TabIndex = 8;
            this.btnUserExpandAll.Text = "全展開";
            this.btnUserExpandAll.UseVisualStyleBackColor = true;
            this.btnUserExpandAll.Click += new System.EventHandler(this.btnUserExpandAll_Click);
            // 
            // btnExportCancel
            // 
            this.btnExportCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnExportCancel.Location = new System.Drawing.Point(18, 694);
            this.btnExportCancel.Name = "btnExportCancel";
            this.btnExportCancel.Size = new System.Drawing.Size(172, 40);
            this.btnExportCancel.TabIndex = 1;
            this.btnExportCancel.Text = "キャンセル";
            this.btnExportCancel.UseVisualStyleBackColor = true;
            this.btnExportCancel.Click += new System.EventHandler(this.btnExportCancel_Click);
            // 
            // cmbDelimiter
            // 
            this.cmbDelimiter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDelimiter.FormattingEnabled = true;
            this.cmbDelimiter.Location = new System.Drawing.Point(35, 472);
            this.cmbDelimiter.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.cmbDelimiter.Name = "cmbDelimiter";
            this.cmbDelimiter.Size = new System.Drawing.Size(139, 26);
            this.cmbDelimiter.TabIndex = 10;
            // 
            // lblDelimiter
            // 
            this.lblDelimiter.AutoSize = true;
            this.lblDelimiter.Location = new System.Drawing.Point(15, 450);
            this.lblDelimiter.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblDelimiter.Name = "lblDelimiter";
            this.lblDelimiter.Size = new System.Drawing.Size(91, 18);
            this.lblDelimiter.TabIndex = 11;
            this.lblDelimiter.Text = "区切り文字";
            // 
            // cmbQuotation
            // 
            this.cmbQuotation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbQuotation.FormattingEnabled = true;
            this.cmbQuotation.Location = new System.Drawing.Point(35, 531);
            this.cmbQuotation.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.cmbQuotation.Name = "cmbQuotation";
            this.cmbQuotation.Size = new System.Drawing.Size(139, 26);
            this.cmbQuotation.TabIndex = 10;
            // 
            // lblQuotation
            // 
            this.lblQuotation.AutoSize = true;
            this.lblQuotation.Location = new System.Drawing.Point(15, 508);
            this.lblQuotation.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblQuotation.Name = "lblQuotation";
            this.lblQuotation.Size = new System.Drawing.Size(78, 18);
            this.lblQuotation.TabIndex = 11;
            this.lblQuotation.Text = "囲み文字";
            // 
            // cmbTextEncoding
            // 
            this.cmbTextEncoding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTextEncoding.FormattingEnabled = true;
            this.cmbTextEncoding.Location = new System.Drawing.Point(35, 592);
            this.cmbTextEncoding.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.cmbTextEncoding.Name = "cmbTextEncoding";
            this.cmbTextEncoding.Size = new System.Drawing.Size(139, 26);
            this.cmbTextEncoding.TabIndex = 10;
            // 
            // lblTextEncoding
            // 
            this.lblTextEncoding.AutoSize = true;
            this.lblTextEncoding.Location = new System.Drawing.Point(15, 570);
            this.lblTextEncoding.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblTextEncoding.Name = "lblTextEncoding";
            this.lblTextEncoding.Size = new System.Drawing.Size(170, 18);
            this.lblTextEncoding.TabIndex = 11;
            this.lblTextEncoding.Text = "テキストエンコーディング";
            // 
            // FrmExport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(692, 915);
            this.Controls.Add(this.lblTextEncoding);
            this.Controls.Add(this.lblQuotation);
            this.Controls.Add(this.lblDelimiter);
            this.Controls.Add(this.cmbTextEncoding);
            this.Controls.Add(this.cmbQuotation);
            this.Controls.Add(this.cmbDelimiter);
            this.Controls.Add(this.grpDBServer);
            this.Controls.Add(this.btnFolder);
            this.Controls.Add(this.txtFolder);
            this.Controls.Add(this.btnGetUser);
            this.Controls.Add(this.btnAll);
            this.Controls.Add(this.btnNotAll);
            this.Controls.Add(this.btnUserExpandAll);
            this.Controls.Add(this.btnUserCollapseAll);
            this.Controls.Add(this.pnl);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.btnExportCancel);
            this.Controls.Add(this.grpProgress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(6652, 8972);
            this.MinimumSize = new System.Drawing.Size(652, 872);
            this.Name = "FrmExport";
            this.Text = "名刺エクスポートツール｜THE名刺管理On-premise";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmExport_FormClosing);
            this.Load += new System.EventHandler(this.FrmExport_Load);
            this.pnl.ResumeLayout(false);
            this.grpDBServer.ResumeLayout(false);
            this.grpDBServer.PerformLayout();
            this.grpProgress.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
