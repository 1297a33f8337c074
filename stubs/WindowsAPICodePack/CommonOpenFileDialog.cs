// Stand-in for the Windows API Code Pack's CommonOpenFileDialog (Microsoft.WindowsAPICodePack.Dialogs),
// which is not served here. Only the members the program calls, handed on to the Windows Forms folder dialog.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>
    /// The result of showing a <see cref="CommonOpenFileDialog"/>.
    /// </summary>
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    /// <summary>
    /// Lets the user pick a folder: the program opens it only as a folder picker.
    /// </summary>
    public class CommonOpenFileDialog : IDisposable
    {
        private CommonDialog dialog;

        /// <summary>
        /// Set by the program, which picks folders only.
        /// </summary>
        public bool IsFolderPicker { get; set; }

        /// <summary>
        /// The folder the dialog opens in.
        /// </summary>
        public string InitialDirectory { get; set; }

        /// <summary>
        /// The folder the user picked; set once ShowDialog returns Ok.
        /// </summary>
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            var folderDialog = new FolderBrowserDialog() { SelectedPath = InitialDirectory ?? string.Empty };
            dialog = folderDialog;
            if (folderDialog.ShowDialog() != DialogResult.OK)
            {
                return CommonFileDialogResult.Cancel;
            }
            FileName = folderDialog.SelectedPath;
            return CommonFileDialogResult.Ok;
        }

        public void Dispose()
        {
            dialog?.Dispose();
            dialog = null;
        }
    }
}
