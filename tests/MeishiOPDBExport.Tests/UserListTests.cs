/*
 * Tests loading the user tree from the stub. The tree has three levels, company, organisation and
 * user, with every node ticked and expanded. The tests also check the card counts that
 * SHOW_USER_CARD_COUNT switches on, and that an empty or unreachable server shows its error.
 */
using System.Threading.Tasks;
using System.Windows.Forms;
using FENTEREX.Common;
using Xunit;

namespace MeishiOPDBExport.Tests
{
    // ユーザー一覧更新: SQL Server スタブから 企業 → 組織 → ユーザー のツリーを作る
    public class UserListTests
    {
        public UserListTests()
        {
            TestEnvironment.ResetIni();
        }

        [Fact]
        public void LoadsCompaniesOrganisationsAndUsersTickedAndExpanded()
        {
            FormRun.Run(r =>
            {
                r.LoadUsers();
                Assert.Equal(new[]
                {
                    "[x] 0 - 企業ID無し", "  [x] 1 - 管理", "    [x] sys-admin - 管理者",
                    "[x] 5 - 東京商事", "  [x] 2 - 営業", "    [x] u1 - 田中", "    [x] u2 - 鈴木", "  [x] 3 - 総務", "    [x] u3 - 佐藤",
                }, r.Tree());
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void ShowsCardCountsWhenIniAsksForThem()
        {
            // Setting SHOW_USER_CARD_COUNT makes the loading code run an extra count per user,
            // shown in parentheses after the name.
            comIniCtrl.SetIniString(TestEnvironment.IniFile, "Export", "SHOW_USER_CARD_COUNT", "1");
            FormRun.Run(r =>
            {
                r.LoadUsers();
                // Only user lines are indented by four spaces, so this picks out each user's line
                // with its count.
                Assert.Equal(new[] { "    [x] sys-admin - 管理者 (2)", "    [x] u1 - 田中 (2)", "    [x] u2 - 鈴木 (0)", "    [x] u3 - 佐藤 (0)" },
                    r.Tree().FindAll(line => line.StartsWith("    ")));
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void EmptyOrUnreachableServerShowsItsErrorAndLeavesTreeEmpty()
        {
            var run = FormRun.Run(r =>
            {
                r.Get<TextBox>("txtDBServer").Text = "";
                r.Click("btnGetUser");
                r.Get<TextBox>("txtDBServer").Text = "localhost\\存在しないインスタンス";
                r.Click("btnGetUser");
                // Neither failed load adds any node.
                Assert.Empty(r.Tree());
                return Task.CompletedTask;
            });
            // One message for each click: E00006 for the empty server, then E00002 for the
            // unreachable one.
            Assert.Equal(new[] { clsMessage.E00006, clsMessage.E00002 }, run.Messages);
        }
    }
}
