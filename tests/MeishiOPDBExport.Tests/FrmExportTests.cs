/*
 * Tests the export form's opening defaults, how server and folder are saved on close and read on
 * the next open, and the user tree's select all, select none, tick spreading, expand and collapse.
 * Each test opens a new form through FormRun, starting from the base INI.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using FENTEREX.Common;
using Xunit;

namespace MeishiOPDBExport.Tests
{
    // 画面の起動・終了とツリー操作（すべて選択・チェック連動・展開）
    public class FrmExportTests
    {
        public FrmExportTests()
        {
            // Only the connection string is left in the INI, so values come from the form's
            // defaults and not from earlier tests.
            TestEnvironment.ResetIni();
        }

        [Fact]
        public void OpensWithDefaultsWhenIniHasNoneAndFillsOptionLists()
        {
            var run = FormRun.Run(r => Task.CompletedTask);
            // With no server in the INI, the form falls back to localhost\Webmeishi, and the
            // folder falls back to the executable's directory.
            Assert.Equal("localhost\\Webmeishi", run.Get<TextBox>("txtDBServer").Text);
            Assert.Equal(Path.GetDirectoryName(Application.ExecutablePath), run.Get<TextBox>("txtFolder").Text);
            Assert.Equal(new[] { "カンマ", "タブ" }, run.Get<ComboBox>("cmbDelimiter").Items.Cast<string>());
            Assert.Equal(new[] { "ダブルクォーテーション", "（無し）" }, run.Get<ComboBox>("cmbQuotation").Items.Cast<string>());
            Assert.Equal(new[] { "UTF-8 (BOM)", "Shift-JIS" }, run.Get<ComboBox>("cmbTextEncoding").Items.Cast<string>());
        }

        [Fact]
        public void ClosingWritesServerAndFolderThatTheNextOpeningReads()
        {
            // Closing the first form writes the edited server and folder to the INI; the second
            // run opens a new form that reads them back.
            FormRun.Run(r =>
            {
                r.Get<TextBox>("txtDBServer").Text = "dbhost\\Other";
                r.Get<TextBox>("txtFolder").Text = "/tmp/出力";
                return Task.CompletedTask;
            });
            Assert.Equal("/tmp/出力", comIniCtrl.GetIniString(TestEnvironment.IniFile, "EXPORT", "OUTPUT_FOLDER"));
            var run = FormRun.Run(r => Task.CompletedTask);
            Assert.Equal("dbhost\\Other", run.Get<TextBox>("txtDBServer").Text);
            Assert.Equal("/tmp/出力", run.Get<TextBox>("txtFolder").Text);
        }

        [Fact]
        public void SelectAllAndSelectNoneTickEveryNode()
        {
            FormRun.Run(r =>
            {
                r.LoadUsers();
                r.Click("btnNotAll");
                // Tree lists only expanded nodes; loading leaves every node expanded, so every
                // node is checked here.
                Assert.All(r.Tree(), line => Assert.Contains("[ ]", line));
                r.Click("btnAll");
                Assert.All(r.Tree(), line => Assert.Contains("[x]", line));
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void UserTickOnNodeTicksChildrenAndParentOnceAllSiblingsAre()
        {
            FormRun.Run(r =>
            {
                r.LoadUsers();
                r.Click("btnNotAll");
                // Nodes[1] is company 5, with organisation 2 holding u1 and u2, and organisation 3
                // holding u3.
                var company = r.Get<TreeView>("treeUser").Nodes[1];
                // Ticking organisation 2 ticks both its users, but company 5 stays unticked
                // because organisation 3 is not ticked.
                r.UserToggles(company.Nodes[0]);
                Assert.Equal(new[] { "[ ] 5 - 東京商事", "  [x] 2 - 営業", "    [x] u1 - 田中", "    [x] u2 - 鈴木", "  [ ] 3 - 総務", "    [ ] u3 - 佐藤" }, r.Tree().Skip(3));
                // u3 is the last unticked user, so ticking it ticks organisation 3 and then
                // company 5, since all their children are now ticked.
                r.UserToggles(company.Nodes[1].Nodes[0]);
                Assert.Equal(new[] { "[x] 5 - 東京商事", "  [x] 2 - 営業", "    [x] u1 - 田中", "    [x] u2 - 鈴木", "  [x] 3 - 総務", "    [x] u3 - 佐藤" }, r.Tree().Skip(3));
                // Unticking u2 unticks organisation 2 and company 5 above it, while u1 stays
                // ticked.
                r.UserToggles(company.Nodes[0].Nodes[1]);
                Assert.Equal(new[] { "[ ] 5 - 東京商事", "  [ ] 2 - 営業", "    [x] u1 - 田中", "    [ ] u2 - 鈴木" }, r.Tree().Skip(3).Take(4));
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void ExpandAllAndCollapseAll()
        {
            FormRun.Run(r =>
            {
                r.LoadUsers();
                r.Click("btnUserCollapseAll");
                Assert.Equal(new[] { "[x] 0 - 企業ID無し", "[x] 5 - 東京商事" }, r.Tree());
                r.Click("btnUserExpandAll");
                // 9 lines: 2 companies, 3 organisations and 4 users.
                Assert.Equal(9, r.Tree().Count);
                return Task.CompletedTask;
            });
        }
    }
}
