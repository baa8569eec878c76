/*
 * Starts the export tool by turning on visual styles and running FrmExport on an STA thread. The
 * class also holds the tool's name and the log file path built from that name.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace MeishiOPDBExport
{
    static class Program
    {
        public static string Program_Name = "名刺データ一括エクスポートツール";
        /// <summary>
        /// This path is built once, when the class is first used, from common.LogFolder, so a later
        /// change to LogFolder does not move the log.
        /// </summary>
        public static string LogFileName = Path.Combine(common.LogFolder, Program_Name + ".log");

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmExport());
        }
    }
}
