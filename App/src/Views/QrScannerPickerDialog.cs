using System.IO;
using Microsoft.Win32;

namespace App.Views
{
    /// <summary>
    /// Lets the user pick the installed QR scanner program. After ShowDialog, GetPickedScanner() is
    /// the picked program (null when cancelled) and GetPickedScannerPath() its full path.
    /// </summary>
    public sealed class QrScannerPickerDialog
    {
        private FileInfo pickedScanner;

        public bool? ShowDialog()
        {
            var dialog = new OpenFileDialog() { Filter = "*.exe|*.exe", CheckFileExists = true };
            bool? picked = dialog.ShowDialog();
            pickedScanner = picked == true ? new FileInfo(dialog.FileName) : null;
            return picked;
        }

        public FileInfo GetPickedScanner()
        {
            return pickedScanner;
        }

        public string GetPickedScannerPath()
        {
            return pickedScanner?.FullName;
        }
    }
}
