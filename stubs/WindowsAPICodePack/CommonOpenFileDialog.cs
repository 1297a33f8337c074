// Stand-in for the Windows API Code Pack's CommonOpenFileDialog (Microsoft.WindowsAPICodePack.Dialogs),
// which is not served here. Only the members the program calls, handed on to the Windows Forms dialogs.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>
    /// The result of showing a <see cref="CommonOpenFileDialog"/>.
    /// </summary>
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    /// <summary>
    /// Lets the user pick a folder (or a file when <see cref="IsFolderPicker"/> is false).
    /// </summary>
    public class CommonOpenFileDialog : IDisposable
    {
        private CommonDialog dialog;

        /// <summary>
        /// True to pick a folder rather than a file.
        /// </summary>
        public bool IsFolderPicker { get; set; }

        /// <summary>
        /// The folder the dialog opens in.
        /// </summary>
        public string InitialDirectory { get; set; }

        /// <summary>
        /// The folder or file the user picked; set once ShowDialog returns Ok.
        /// </summary>
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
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

            var fileDialog = new OpenFileDialog() { InitialDirectory = InitialDirectory ?? string.Empty };
            dialog = fileDialog;
            if (fileDialog.ShowDialog() != DialogResult.OK)
            {
                return CommonFileDialogResult.Cancel;
            }
            FileName = fileDialog.FileName;
            return CommonFileDialogResult.Ok;
        }

        public void Dispose()
        {
            dialog?.Dispose();
            dialog = null;
        }
    }
}
