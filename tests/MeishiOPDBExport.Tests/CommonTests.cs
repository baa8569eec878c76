/*
 * Tests the INI reader and writer comIniCtrl and the size-capped log writer comFileCtrl, using
 * files in a fresh random subfolder of the shared test folder.
 */
using System.IO;
using FENTEREX.Common;
using Xunit;

namespace MeishiOPDBExport.Tests
{
    // INI ファイル（kernel32 の代替を通る comIniCtrl）とログ出力（comFileCtrl）
    public class CommonTests
    {
        /// <summary>
        /// Each test gets its own random subfolder because xUnit creates a new instance for each
        /// test, so the INI and log files of different tests never meet.
        /// </summary>
        readonly string folder = Path.Combine(TestEnvironment.Folder, Path.GetRandomFileName());

        public CommonTests()
        {
            Directory.CreateDirectory(folder);
        }

        [Fact]
        public void IniReadsWithoutCaseGivesDefaultsAndRewrites()
        {
            string ini = Path.Combine(folder, "設定.ini");
            // The section and key case differs from the lookups below, and there are spaces around
            // "=", so the reads check that matching ignores case and that values are trimmed.
            File.WriteAllText(ini, "[DataBase]\nSERVER = db1\\Webmeishi\n[Export]\nSHOW_USER_CARD_COUNT=1\n");
            Assert.Equal("db1\\Webmeishi", comIniCtrl.GetIniString(ini, "Database", "server"));
            Assert.Equal("既定", comIniCtrl.GetIniString(ini, "EXPORT", "INCLUDE_EXTRAS", "既定"));
            Assert.Equal("", comIniCtrl.GetIniString(ini, "EXPORT", "INCLUDE_EXTRAS"));
            Assert.Equal(new[] { "SHOW_USER_CARD_COUNT" }, comIniCtrl.GetIniEntries(ini, "export"));

            Assert.True(comIniCtrl.SetIniString(ini, "DATABASE", "Server", "db2"));
            Assert.True(comIniCtrl.SetIniString(ini, "Export", "OUTPUT_FOLDER", "/tmp/出力"));
            Assert.True(comIniCtrl.SetIniString(ini, "新規", "KEY", "値"));
            // The existing section keeps its spelling DataBase, but the key takes the new spelling
            // Server; a new key goes at the end of its section and a new section goes at the end
            // of the file.
            Assert.Equal("[DataBase]\nServer=db2\n[Export]\nSHOW_USER_CARD_COUNT=1\nOUTPUT_FOLDER=/tmp/出力\n[新規]\nKEY=値\n", File.ReadAllText(ini));
        }

        [Fact]
        public void LogRollsOverToBackupPastItsSize()
        {
            string log = Path.Combine(folder, "ツール.log");
            // The file is one byte over 1024 * 1000, so the write below has to roll the log over
            // first.
            File.WriteAllText(log, new string('x', 1024 * 1000 + 1));
            File.WriteAllText(Path.Combine(folder, "ツール-BK.log"), "古いバックアップ");

            Assert.True(comFileCtrl.FileWrite(log, "新しい行", 1));
            // The backup now holds the whole old log, and it has replaced the earlier backup text.
            Assert.Equal(1024 * 1000 + 1, new FileInfo(Path.Combine(folder, "ツール-BK.log")).Length);
            Assert.Equal("新しい行" + System.Environment.NewLine, File.ReadAllText(log));

            // The new log is far below the limit, so this write is appended.
            Assert.True(comFileCtrl.FileWrite(log, "次の行", 1));
            Assert.Equal("新しい行" + System.Environment.NewLine + "次の行" + System.Environment.NewLine, File.ReadAllText(log));
        }
    }
}
