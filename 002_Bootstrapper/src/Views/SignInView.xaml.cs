using Bootstrapper.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Bootstrapper.Views
{
    public partial class SignInView : UserControl
    {
        public SignInView()
        {
            // Loads the paired XAML.
            InitializeComponent();
        }

        /// <summary>
        /// A PasswordBox cannot be bound, so each change is handed to the view-model here.
        /// </summary>
        private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is SignInViewModel viewModel)
            {
                viewModel.Password = txtPassword.Password;
            }
        }
    }
}
