// 代替実装（スタブ）: Windows API Code Pack の CommonOpenFileDialog（Windows シェルのフォルダ選択ダイアログ）の代わり。
// このパッケージは NuGet から入手できないため、FrmExport が使うメンバーだけを
// Windows Forms の FolderBrowserDialog に委ねて実装する。
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2
    }

    public class CommonOpenFileDialog : IDisposable
    {
        /// <summary>
        /// IsFolderPicker is stored but never read, so the dialog always picks a folder, whereas
        /// the real class picks files when the property is false.
        /// </summary>
        private readonly FolderBrowserDialog dialog = new FolderBrowserDialog();

        // FolderBrowserDialog はフォルダのみを選択する
        public bool IsFolderPicker { get; set; }

        public string Title
        {
            get { return dialog.Description; }
            set { dialog.Description = value; }
        }

        public string DefaultDirectory
        {
            get { return dialog.SelectedPath; }
            set { dialog.SelectedPath = value; }
        }

        public string FileName
        {
            get { return dialog.SelectedPath; }
        }

        public CommonFileDialogResult ShowDialog()
        {
            return dialog.ShowDialog() == DialogResult.OK ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }

        public void Dispose()
        {
            dialog.Dispose();
        }
    }
}
