/*
 * Code-behind for a shared resource dictionary; its constructor does nothing and adds no resources
 * or behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using CalleTec.ViewModels.Windows;
using System.Windows.Media.Animation;
using CalleTec.Model;
using CalleTec.ViewModels.Utils;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for CommonResources.xaml
    /// </summary>
    public partial class CommonResources : ResourceDictionary
    {
        public CommonResources()
        {
        }
    }
}
