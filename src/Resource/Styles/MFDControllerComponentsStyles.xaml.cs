using System.Windows;
using SelviRa.MFDControllerComponents.ViewModels;

namespace SelviRa.MFDControllerComponents.Resource.Styles
{
    /// <summary>
    /// Hands the settings view's events to the MfdController that the view shows.
    /// </summary>
    public partial class MFDControllerComponentsStyles
    {
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ((MfdController)((FrameworkElement)sender).DataContext).TreeView_SelectedItemChanged(sender, e);
        }

        private void OpenGenFile_Click(object sender, RoutedEventArgs e)
        {
            ((MfdController)((FrameworkElement)sender).DataContext).OpenGenFile();
        }
    }
}
