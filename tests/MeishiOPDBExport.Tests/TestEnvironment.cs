/*
 * Provides the shared test setup. A temp folder becomes the current directory and holds the INI
 * and the log. A SQL Server stub process is started on first use and filled from testdata.sql.
 * FormRun opens a FrmExport on one shared UI thread, runs a test script inside its message loop,
 * and records the text of each message box. Tests call ResetIni, then FormRun.Run with a script
 * that drives the form through Get, Click, LoadUsers, UserToggles, WaitForMessage and Tree.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using MeishiOPDBExport;
using Xunit;

namespace MeishiOPDBExport.Tests
{
    // テストの作業フォルダ（INI とログの置き場）と、テスト用データを入れた SQL Server スタブ
    public static class TestEnvironment
    {
        /// <summary>
        /// The GUID suffix keeps separate test processes from sharing a folder.
        /// </summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "meishi-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string IniFile = Path.Combine(Folder, "名刺データ一括エクスポートツール.ini");
        public static readonly string LogFile = Path.Combine(Folder, "名刺データ一括エクスポートツール.log");
        /// <summary>
        /// Only a connection-string template with placeholders; there is no EXPORT section, so the
        /// form uses its defaults.
        /// </summary>
        public const string BaseIni = "[DataBase]\nstring=Data Source=[&DBSERVER];Initial Catalog=[&DATABASE];User ID=[&USER_ID];Password=[&PASSWORD]\n";
        static Process stub;
        static string server;

        static TestEnvironment()
        {
            Directory.CreateDirectory(Folder);
            Environment.CurrentDirectory = Folder;
            ResetIni();
        }

        public static void ResetIni()
        {
            File.WriteAllText(IniFile, BaseIni);
        }

        // スタブを空きポートで起動し、テストデータを SQL で入れて「localhost,ポート」を返す
        public static string Server
        {
            get
            {
                // The address is cached in a static field, so the stub starts and the test data
                // loads once per test process.
                if (server != null) return server;
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                // From an output folder laid out as tests/<project>/bin/<config>/<framework>, five
                // levels up is the repository root.
                string root = Path.GetFullPath(Path.Combine(dir, "..", "..", "..", "..", ".."));
                // The parent folder's name is the build configuration, so the stub is looked up
                // under the same configuration.
                string config = new DirectoryInfo(dir).Parent.Name;
                string dll = Path.Combine(root, "stubs", "SqlServerStub", "bin", config, "net10.0", "SqlServerStub.dll");
                if (!File.Exists(dll)) throw new FileNotFoundException("SQL Server の代替がビルドされていません", dll);
                // テストのプロセスが終わって標準入力が閉じたら、bash がスタブを止める
                stub = Process.Start(new ProcessStartInfo("bash", "-c 'dotnet \"" + dll + "\" --port 0 --instance MeishiTest & read _; kill $!'")
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                });
                string line;
                // With --port 0 the stub picks a free port and reports it on a line starting with
                // "listening"; earlier output lines are skipped.
                while ((line = stub.StandardOutput.ReadLine()) != null && !line.StartsWith("listening")) { }
                // The second space-separated word is read as key=value, and the value is the port,
                // giving for example localhost,51234 in SqlClient's host,port form.
                server = "localhost," + line.Split(' ')[1].Split('=')[1];
                using (var conn = new SqlConnection("Data Source=" + server + ";User ID=sa;Password=x"))
                {
                    conn.Open();
                    // The whole of testdata.sql runs as one batch.
                    new SqlCommand(File.ReadAllText(Path.Combine(dir, "testdata.sql")), conn).ExecuteNonQuery();
                }
                return server;
            }
        }
    }

    // FrmExport を Program と同じく new して開き、メッセージループの中で手順を実行する。
    // Mono の WinForms は UI スレッドを 1 つにまとめるため、全テストで同じ UI スレッドを使う。
    // 表示されたメッセージボックスは閉じて、その本文を Messages に残す。
    public class FormRun
    {
        /// <summary>
        /// Reads the private text field of the internal MessageBoxForm class by reflection, so the
        /// text of each open box can be recorded.
        /// </summary>
        static readonly FieldInfo MessageText = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
            .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
        /// <summary>
        /// A control created on the UI thread; BeginInvoke on it queues work onto that thread.
        /// </summary>
        static readonly Control ui;
        /// <summary>
        /// The run whose Messages receive the box texts; Run sets it, so runs must not overlap.
        /// </summary>
        static FormRun current;
        public readonly List<string> Messages = new List<string>();
        public FrmExport Form;

        static FormRun()
        {
            var ready = new ManualResetEvent(false);
            Control control = null;
            // Background thread that runs the shared message loop; ready is set once the control
            // and timer exist, so ui is usable before the static constructor finishes.
            var thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                var timer = new System.Windows.Forms.Timer { Interval = 20 };
                // Every 20 ms, any open message box is closed after its text is added to the
                // current run, so the form's modal box returns and the script can go on.
                timer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        current.Messages.Add((string)MessageText.GetValue(box));
                        box.Close();
                    }
                };
                timer.Start();
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            // The WinForms UI thread needs a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            ui = control;
        }

        public static FormRun Run(Func<FormRun, Task> script)
        {
            var run = current = new FormRun();
            var done = new ManualResetEvent(false);
            Exception error = null;
            // The form is created and shown on the UI thread, and the script starts from Shown, so
            // it runs after the form has loaded.
            ui.BeginInvoke((Action)(() =>
            {
                run.Form = new FrmExport();
                run.Form.Shown += async (s, e) =>
                {
                    // Exceptions are stored and rethrown on the test thread; the finally closes
                    // the form, which runs its closing code, and then releases the waiting test.
                    try { await script(run); }
                    catch (Exception ex) { error = ex; }
                    finally { run.Form.Close(); done.Set(); }
                };
                run.Form.Show();
            }));
            // Waits up to 60 seconds for the script and the form to finish.
            if (!done.WaitOne(TimeSpan.FromSeconds(60))) throw new TimeoutException("FrmExport が閉じませんでした");
            if (error != null) throw new Exception("手順が失敗しました", error);
            return run;
        }

        public T Get<T>(string name) where T : Control
        {
            // Reads FrmExport's private field with this name, so the names must match the form's
            // control fields.
            return (T)typeof(FrmExport).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public void Click(string button)
        {
            Get<Button>(button).PerformClick();
        }

        // ユーザーがツリーのノードを選んでスペースキーでチェックを切り替える
        public void UserToggles(TreeNode node)
        {
            var tree = Get<TreeView>("treeUser");
            tree.SelectedNode = node;
            // OnKeyDown is protected, so it is invoked by reflection with the Space key, as if the
            // user had pressed it.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { new KeyEventArgs(Keys.Space) });
        }

        // ユーザー一覧更新でツリーをスタブから読み込む
        public void LoadUsers()
        {
            Get<TextBox>("txtDBServer").Text = TestEnvironment.Server;
            Click("btnGetUser");
        }

        // メッセージが出るまで待つ（実行・キャンセルの完了）
        public async Task WaitForMessage(string message)
        {
            // Polls every 50 ms up to 600 times, about 30 seconds, and then asserts, so a missing
            // message fails the test.
            for (int i = 0; i < 600 && !Messages.Contains(message); i++) await Task.Delay(50);
            Assert.Contains(message, Messages);
        }

        // ツリーを「字下げ + [x] / [ ] + テキスト」の行にする（展開されていないノードの子は出さない）
        public List<string> Tree()
        {
            var lines = new List<string>();
            void Add(TreeNodeCollection nodes, string indent)
            {
                foreach (TreeNode node in nodes)
                {
                    lines.Add(indent + (node.Checked ? "[x] " : "[ ] ") + node.Text);
                    // The children of a collapsed node are left out, as they are hidden on screen.
                    if (node.IsExpanded) Add(node.Nodes, indent + "  ");
                }
            }
            Add(Get<TreeView>("treeUser").Nodes, "");
            return lines;
        }
    }
}
