// Stand-in for HandyControl's Growl notifications, which no registry here serves: a message box
// tells the user instead of a toast.
using System.Windows;

namespace HandyControl.Controls
{
    public static class Growl
    {
        public static void Success(string message)
        {
            MessageBox.Show(message, "成功", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void Error(string message)
        {
            MessageBox.Show(message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
