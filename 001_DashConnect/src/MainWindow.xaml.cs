/*
 * Switches the main window between its panels from menu button clicks. Each handler sets the
 * visibility of ExactReportsPanel and APIKeyPanel so that at most one of them shows. The
 * constructor starts with the API key panel visible.
 */
using System.Windows;

namespace DashConnect
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            // Must run before the visibility lines, because the panel fields are created from the
            // XAML here.
            InitializeComponent();
            // Show the DashConnect Settings by default
            ExactReportsPanel.Visibility = Visibility.Collapsed;
            APIKeyPanel.Visibility = Visibility.Visible;
        }

        private void btnMenuDashConnect_Click(object sender, RoutedEventArgs e)
        {
            ExactReportsPanel.Visibility = Visibility.Collapsed;
            APIKeyPanel.Visibility = Visibility.Collapsed;
        }

        private void btnMenuExactReports_Click(object sender, RoutedEventArgs e)
        {
            ExactReportsPanel.Visibility = Visibility.Visible;
            APIKeyPanel.Visibility = Visibility.Collapsed;
        }

        private void btnMenuAPIKey_Click(object sender, RoutedEventArgs e)
        {
            ExactReportsPanel.Visibility = Visibility.Collapsed;
            APIKeyPanel.Visibility = Visibility.Visible;
        }
    }
}
