/*
 * Runs the export end to end through the form against the SQL Server stub. The tests check the
 * per-user folders, the exact CSV bytes, the copied images, header names taken from the INI, the
 * checks that stop a run, and cancelling. Export drives the form: it loads the users, ticks only
 * the named ones, sets the folder and the three option indexes, clicks export and waits for the
 * expected message. UserFolder then finds the single meishi_export_ folder that the run created
 * under the output folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using FENTEREX.Common;
using Xunit;

namespace MeishiOPDBExport.Tests
{
    // 実行（エクスポート）とキャンセル: SQL Server スタブの名刺と画像をユーザーごとのフォルダへ書き出す
    public class ExportTests
    {
        /// <summary>
        /// A fresh random output folder for each test, so that UserFolder sees only the folder from
        /// this run.
        /// </summary>
        readonly string output = Path.Combine(TestEnvironment.Folder, Path.GetRandomFileName());

        public ExportTests()
        {
            // Resetting the INI removes keys set by earlier tests, such as header names or
            // INCLUDE_EXTRAS.
            TestEnvironment.ResetIni();
            Directory.CreateDirectory(output);
        }

        // ユーザー一覧を読み、指定したユーザーだけにチェックを入れて実行する
        FormRun Export(string[] users, int delimiter, int quotation, int encoding, string expectedMessage)
        {
            return FormRun.Run(async r =>
            {
                r.LoadUsers();
                r.Click("btnNotAll");
                // A user node's text starts with the id and then a space, as in "u1 - 田中", so the
                // first word is compared with the requested ids.
                foreach (TreeNode company in r.Get<TreeView>("treeUser").Nodes)
                    foreach (TreeNode sosiki in company.Nodes)
                        foreach (TreeNode user in sosiki.Nodes)
                            user.Checked = users.Contains(user.Text.Split(' ')[0]);
                r.Get<TextBox>("txtFolder").Text = output;
                r.Get<ComboBox>("cmbDelimiter").SelectedIndex = delimiter;
                r.Get<ComboBox>("cmbQuotation").SelectedIndex = quotation;
                r.Get<ComboBox>("cmbTextEncoding").SelectedIndex = encoding;
                r.Click("btnExport");
                // For the cancel case, cancel is clicked straight after export, and N20901 is the
                // message to wait for.
                if (expectedMessage == clsMessage.N20901) r.Click("btnExportCancel");
                await r.WaitForMessage(expectedMessage);
            });
        }

        string UserFolder(string path)
        {
            // Single throws unless exactly one export folder exists, so this also checks that one
            // run made one folder.
            return Path.Combine(Directory.GetDirectories(output, "meishi_export_*").Single(), path);
        }

        [Fact]
        public void WritesEachUsersCsvAndImagesAndRefusesPathsOutsideTheFolder()
        {
            // Indexes 1, 1, 1 select tab, no quotation and Shift-JIS, in the option order checked
            // in FrmExportTests.
            Export(new[] { "sys-admin", "u1" }, 1, 1, 1, clsMessage.N20900);

            // Code page 932 is Shift-JIS, the encoding the file was written in.
            var sjis = Encoding.GetEncoding(932);
            byte[] csv = File.ReadAllBytes(UserFolder("5 - 東京商事/2 - 営業/u1 - 田中/u1 - 田中.csv"));
            string[] header = sjis.GetString(csv).Split(new[] { Environment.NewLine }, StringSplitOptions.None)[0].Split('\t');
            Assert.Equal(108, header.Length);
            Assert.Equal(new[] { "MEISHI_ID", "KIGYOU_ID", "NAME_U", "FURIGANA_U" }, header.Take(4));
            Assert.Equal("REGTIME_T", header.Last());
            // Builds an expected row that has values only in MEISHI_ID, KIGYOU_ID, NAME_U and
            // USER_ID, with every other column empty.
            string Row(params string[] values)
            {
                var map = new Dictionary<string, string> { { "MEISHI_ID", values[0] }, { "KIGYOU_ID", values[1] }, { "NAME_U", values[2] }, { "USER_ID", values[3] } };
                return string.Join("\t", header.Select(h => map.ContainsKey(h) ? map[h] : "")) + Environment.NewLine;
            }
            // The whole file is compared byte for byte: the header, then u1's cards 1 and 2,
            // tab-separated, unquoted, and each ending in Environment.NewLine.
            Assert.Equal(sjis.GetBytes(string.Join("\t", header) + Environment.NewLine + Row("1", "5", "伊藤", "u1") + Row("2", "5", "山田", "u1")), csv);
            // The image bytes are copied unchanged; they begin with the PNG signature.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x01 }, File.ReadAllBytes(UserFolder("5 - 東京商事/2 - 営業/u1 - 田中/a.png")));

            // 企業ID 0 のユーザー（ID にハイフンを含む）は KIGYOU_ID 0 の名刺だけ。画像のファイル名がユーザーのフォルダの外を指すものは書かずにログに残す
            string admin = UserFolder("0 - 企業ID無し/1 - 管理/sys-admin - 管理者");
            string[] adminLines = File.ReadAllLines(Path.Combine(admin, "sys-admin - 管理者.csv"), sjis);
            Assert.Equal(2, adminLines.Length);
            Assert.StartsWith("3\t0\t高橋\t", adminLines[1]);
            Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0x00 }, File.ReadAllBytes(Path.Combine(admin, "b.jpg")));
            // evil.png would land one level above the user's folder, in the organisation folder,
            // and it must not exist there.
            Assert.False(File.Exists(UserFolder("0 - 企業ID無し/1 - 管理/evil.png")));
            Assert.Contains("画像出力失敗: ../evil.png", File.ReadAllText(TestEnvironment.LogFile));
            // Only the CSV and a.png are in u1's folder, so no image belonging to another user was
            // written into it.
            Assert.Equal(new[] { "a.png", "u1 - 田中.csv" }, Directory.GetFiles(UserFolder("5 - 東京商事/2 - 営業/u1 - 田中")).Select(Path.GetFileName).OrderBy(f => f));
        }

        [Fact]
        public void HeaderNamesComeFromIniAndIncludeExtrasAddsOtherColumns()
        {
            comIniCtrl.SetIniString(TestEnvironment.IniFile, "EXPORT", "MEISHI_ID", "名刺ID");
            // The lower-case key name_u checks that header names are looked up without regard to
            // case.
            comIniCtrl.SetIniString(TestEnvironment.IniFile, "EXPORT", "name_u", "氏名");
            comIniCtrl.SetIniString(TestEnvironment.IniFile, "EXPORT", "INCLUDE_EXTRAS", "1");
            // Indexes 0, 0, 0 select comma, double quotation and UTF-8 with BOM.
            Export(new[] { "u1" }, 0, 0, 0, clsMessage.N20900);

            byte[] csv = File.ReadAllBytes(UserFolder("5 - 東京商事/2 - 営業/u1 - 田中/u1 - 田中.csv"));
            // EF BB BF is the UTF-8 byte order mark.
            Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, csv.Take(3));
            string[] lines = File.ReadAllLines(UserFolder("5 - 東京商事/2 - 営業/u1 - 田中/u1 - 田中.csv"));
            Assert.StartsWith("\"名刺ID\",\"KIGYOU_ID\",\"氏名\",\"FURIGANA_U\",", lines[0]);
            Assert.EndsWith(",\"REGTIME_T\",\"EXTRA_NOTE\"", lines[0]);
            Assert.StartsWith("\"1\",\"5\",\"伊藤\",\"\",", lines[1]);
            // Quotes inside a value are doubled and the value stays quoted, so y "1",2 is written
            // as "y ""1"",2" and its comma is kept in the field.
            Assert.EndsWith(",\"y \"\"1\"\",2\"", lines[1]);
        }

        [Fact]
        public void ChecksBeforeTheRunStopIt()
        {
            var run = FormRun.Run(r =>
            {
                r.LoadUsers();
                r.Get<TextBox>("txtFolder").Text = "";
                r.Click("btnExport");
                r.Get<TextBox>("txtFolder").Text = output;
                r.Click("btnNotAll");
                r.Click("btnExport");
                r.Click("btnAll");
                r.Get<TextBox>("txtDBServer").Text = "";
                r.Click("btnExport");
                r.Get<TextBox>("txtDBServer").Text = "localhost\\存在しないインスタンス";
                r.Click("btnExport");
                return Task.CompletedTask;
            });
            // Four export clicks give these five messages in this order, starting with the empty
            // folder, then no user ticked, then the empty server.
            Assert.Equal(new[] { clsMessage.E00001, clsMessage.E00003, clsMessage.E00006, clsMessage.E00002, clsMessage.E00004 }, run.Messages);
            // None of the stopped runs created an export folder.
            Assert.Empty(Directory.GetDirectories(output));
        }

        [Fact]
        public void CancelStopsTheRun()
        {
            var run = Export(new[] { "sys-admin", "u1" }, 0, 0, 0, clsMessage.N20901);
            // The finished message N20900 must not appear once the run has been cancelled.
            Assert.DoesNotContain(clsMessage.N20900, run.Messages);
        }
    }
}
