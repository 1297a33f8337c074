/*
 * Edits the stored reader name. On Save it also writes a ResetConfig flag under the current user's
 * registry hive.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;


namespace App.Views
{
    /// <summary>
    /// Interaction logic for ReaderNameWindow.xaml
    /// </summary>
    public partial class ReaderNameWindow : Window
    {
       
        public ReaderNameWindow()
        {
            InitializeComponent();

            
            readerNameBox.Text = CalleTec.Model.ConfigSettings.ReaderName;
        }

        #region Private Methods

        
        private void SaveConfigurations()
        {
            // Blank or whitespace input leaves the stored name unchanged, but the ResetConfig flag
            // below is still written.
            if (!string.IsNullOrWhiteSpace(readerNameBox.Text))
            {
                CalleTec.Model.ConfigSettings.ReaderName = readerNameBox.Text;
            }
            
            Registry.SetValue(@"HKEY_CURRENT_USER\ZENVOBEX_GoSmart", "ResetConfig", true);
        }

        #endregion

 

        #region Public Methods and Properties

        /// <summary>
        /// Cancel closes without saving anything.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            SaveConfigurations();
            this.Close();
        }
        #endregion
    
    }
}
