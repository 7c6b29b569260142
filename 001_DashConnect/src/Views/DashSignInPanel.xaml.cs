/*
 * Collects an email and a password and signs in through DashRestApi.AuthLogin. The password lives
 * in two controls, a masked PasswordBox and a plain TextBox, which mirror each other;
 * _isPasswordVisible decides which one is live. Every field change and mode switch runs
 * ValidateFields, so the sign-in button is enabled only for a pattern-matching email and a
 * non-blank password. A login runs on a background thread and raises OnSignInComplete only when
 * the response lists at least one practice. Back and re-showing the panel both return it to the
 * masked box.
 */
using DashConnectShared;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DashConnect.Views
{
    public partial class DashSignInPanel : UserControl
    {
        /// <summary>
        /// Every read of the password checks this to pick the TextBox (true) or the PasswordBox
        /// (false).
        /// </summary>
        private bool _isPasswordVisible = false;

        /// <summary>
        /// Raised only for a non-null login response whose data holds at least one practice; that
        /// response is passed along.
        /// </summary>
        public event EventHandler<SignInCompleteEventArgs> OnSignInComplete;
        public event EventHandler OnBackButtonClicked;

        public DashSignInPanel()
        {
            InitializeComponent();
            // Each time the panel is shown again, it starts with the password masked.
            this.IsVisibleChanged += DashSignInPanel_IsVisibleChanged;
        }

        private void DashSignInPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is the new IsVisible as a boxed bool; only the change to shown is handled.
            if ((bool)e.NewValue)
            {
                // Control is visible: reset password field state
                TogglePasswordVisibility(false);
            }
        }

        private void txtSignInUsername_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateFields();
        }

        private void txtSignInPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // While the plain box is live, validation runs in its TextChanged handler instead,
            // which the Text assignment below reaches when the value differs.
            if (!_isPasswordVisible)
            {
                ValidateFields();
            }
            else
            {
                // keep the textbox in sync if visible
                txtVisiblePassword.Text = txtSignInPassword.Password;
            }
        }

        private void txtVisiblePassword_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The guard confines mirroring to visible mode; in masked mode the PasswordBox is the
            // source and this box is only written by TogglePasswordVisibility.
            if (_isPasswordVisible)
            {
                // keep the password box in sync if visible
                txtSignInPassword.Password = txtVisiblePassword.Text;
                ValidateFields();
            }
        }

        private void ValidateFields()
        {
            bool validEmail = IsEmailValid(txtSignInUsername.Text);
            string pwd = _isPasswordVisible ? txtVisiblePassword.Text : txtSignInPassword.Password;
            bool validPassword = HasPassword(pwd);
            btnSignIn.IsEnabled = validEmail && validPassword;
        }

        /// <summary>
        /// Both buttons stay disabled during the call, so a second sign-in or a Back cannot start
        /// mid-request. The finally block re-enables them on every path, including the early
        /// returns.
        /// </summary>
        private async void btnSignIn_Click(object sender, RoutedEventArgs e)
        {
            DisableButtons();
            HideError();
            ShowStatus("Signing you in, please wait...");
            try
            {
                // Only the username is trimmed; the password is sent exactly as typed, so leading
                // or trailing spaces stay part of it.
                string username = txtSignInUsername.Text.Trim();
                string password = _isPasswordVisible ? txtVisiblePassword.Text : txtSignInPassword.Password;

                // Make call to DashRestApi's AuthLogin
                var loginResult = await Task.Run(() =>
                {
                    var result = DashRestApi.AuthLogin(username, password, out string err);
                    return new { Response = result, Error = err };
                });

                HideStatus();
                // A null response means the login failed; if no error text came back, a generic
                // message is shown instead.
                if (loginResult.Response is null)
                {
                    ShowError(loginResult.Error ?? "Something went wrong while singing you in. Please try again.");
                    return;
                }

                // SAFETY CHECK: Ensure there's at least one practice
                if (loginResult.Response.data.practices == null || loginResult.Response.data.practices.Count == 0)
                {
                    ShowError("No practices found. Please contact your administrator or support.");
                    return;
                }

                // Success - Invoke event with login response
                OnSignInComplete?.Invoke(this, new SignInCompleteEventArgs(true, loginResult.Response));
            }
            catch (Exception ex)
            {
                // Exceptions from the background call resurface at the await and are shown here
                // using the exception message.
                HideStatus();
                ShowError($"An error occurred: {ex.Message}");
            }
            finally
            {
                EnableButtons();
            }
        }

        private void ShowError(string error)
        {
            txtErrorMessage.Text = error;
            txtErrorMessage.Foreground = new SolidColorBrush(Colors.Red);
            txtErrorMessage.Visibility = Visibility.Visible;
        }

        protected void HideError()
        {
            txtErrorMessage.Text = "";
            txtErrorMessage.Visibility = Visibility.Collapsed;
        }
        private void HideStatus()
        {
            statusBlock.Visibility = Visibility.Collapsed;
            statusBlock.Text = "";
        }

        private void ShowStatus(string status)
        {
            statusBlock.Text = status;
            statusBlock.Foreground = new SolidColorBrush(Colors.Black);
            statusBlock.Visibility = Visibility.Visible;
        }

        private void DisableButtons()
        {
            btnBack.IsEnabled = false;
            btnSignIn.IsEnabled = false;
        }

        private void EnableButtons()
        {
            btnBack.IsEnabled = true;
            // Sign-in is enabled again only if the fields still validate, so after a failure with
            // unchanged input the user can retry at once.
            btnSignIn.IsEnabled = HasEmailAndPassword();
        }

        /// <summary>
        /// Same check as ValidateFields, but returns the result instead of setting the button.
        /// </summary>
        private bool HasEmailAndPassword()
        {
            bool emailValid = IsEmailValid(txtSignInUsername.Text);
            string pwd = _isPasswordVisible ? txtVisiblePassword.Text : txtSignInPassword.Password;
            bool passwordValid = HasPassword(pwd);
            return emailValid && passwordValid;
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            HideStatus();
            HideError();
            // The panel is left in masked mode and with the normal, non-hover icon.
            if (_isPasswordVisible)
            {
                // Switch back to the masked password box.
                _isPasswordVisible = false;
                txtSignInPassword.Password = txtVisiblePassword.Text;
                txtVisiblePassword.Visibility = Visibility.Collapsed;
                txtSignInPassword.Visibility = Visibility.Visible;
                imgTogglePassword.Source = (BitmapImage)Application.Current.Resources["ShowPasswordImg"];
            }
            // Back always clears both password controls; the username text is kept.
            ClearPassword();
            OnBackButtonClicked?.Invoke(this, EventArgs.Empty);
        }

        public void ClearPassword()
        {
            txtSignInPassword.Clear();
            txtVisiblePassword.Clear();
        }

        private void btnTogglePasswordVisibility_Click(object sender, RoutedEventArgs e)
        {
            TogglePasswordVisibility(!_isPasswordVisible);
        }

        private void TogglePasswordVisibility(bool visible)
        {
            // The flag is set before the copies below, so the change handlers they trigger already
            // see the new mode and validate the right control.
            _isPasswordVisible = visible;
            if (visible)
            {
                txtVisiblePassword.Text = txtSignInPassword.Password;
                txtVisiblePassword.Visibility = Visibility.Visible;
                txtSignInPassword.Visibility = Visibility.Collapsed;
                // The hover variant is chosen when the pointer is still over the button after a
                // click, so the icon keeps its hover look.
                if (btnTogglePasswordVisibility.IsMouseOver)
                {
                    imgTogglePassword.Source = (BitmapImage)Application.Current.Resources["HidePasswordHoverImg"];
                }
                else
                {
                    imgTogglePassword.Source = (BitmapImage)Application.Current.Resources["HidePasswordImg"];
                }
            }
            else
            {
                txtSignInPassword.Password = txtVisiblePassword.Text;
                txtSignInPassword.Visibility = Visibility.Visible;
                txtVisiblePassword.Visibility = Visibility.Collapsed;
                if (btnTogglePasswordVisibility.IsMouseOver)
                {
                    imgTogglePassword.Source = (BitmapImage)Application.Current.Resources["ShowPasswordHoverImg"];
                }
                else
                {
                    imgTogglePassword.Source = (BitmapImage)Application.Current.Resources["ShowPasswordImg"];
                }
            }
            // Revalidates because the live password control has just changed.
            ValidateFields();
        }

        private void btnTogglePasswordVisibility_MouseEnter(object sender, RoutedEventArgs e)
        {
            // Hover icons follow the mode: the hide icon while the text is visible, the show icon
            // while it is masked.
            if (_isPasswordVisible)
            {
                imgTogglePassword.Source = (BitmapImage)Application.Current.Resources["HidePasswordHoverImg"];
            }
            else
            {
                imgTogglePassword.Source = (BitmapImage)Application.Current.Resources["ShowPasswordHoverImg"];
            }
        }

        private void btnTogglePasswordVisibility_MouseLeave(object sender, RoutedEventArgs e)
        {
            if (_isPasswordVisible)
            {
                imgTogglePassword.Source = (BitmapImage)Application.Current.Resources["HidePasswordImg"];
            }
            else
            {
                imgTogglePassword.Source = (BitmapImage)Application.Current.Resources["ShowPasswordImg"];
            }
        }

        private bool IsEmailValid(string email)
        {
            if (string.IsNullOrWhiteSpace(email)) return false;
            try
            {
                string pattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
                return Regex.IsMatch(email, pattern, RegexOptions.IgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool HasPassword(string password)
        {
            // A whitespace-only password counts as missing.
            return !string.IsNullOrWhiteSpace(password);
        }
    }
}
