/*
 * Backs the sign-in step. Typing into Email or Password starts a background check that enables or
 * disables the sign-in button. Signing in calls DashRestApi.AuthLogin on a thread-pool thread. The
 * reply leads to an error status, a no-practices message, or handing the practice list and ID
 * token to ShellViewModel for the practice view. IsSigningIn both drives the busy state and stops
 * late validation results from re-enabling the button.
 */
using Bootstrapper.Models;
using Bootstrapper.ViewModels;
using Bootstrapper.ViewModels.Util;
using DashConnectShared;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Bootstrapper.ViewModels
{
    internal class SignInViewModel : INotifyPropertyChanged
    {
        private readonly ShellViewModel _shellVm;
        private readonly Model _model;

        private string _progressMessage;

        private string _email;
        private string _password;
        private string _statusText;
        private bool _canShowStatus;
        private bool _signInButtonEnabled;
        private bool _isSigningIn;


        public SignInViewModel(ShellViewModel shellVm, Model model)
        {
            _shellVm = shellVm;
            _model = model;

            CancelCommand = new RelayCommand(_ => _model.TriggerClose(), _ => true);
            SignInCommand = new RelayCommand(_ => SignIn(), _ => true);
        }

        public ICommand CancelCommand { get; }
        public ICommand SignInCommand { get; }

        public bool SignInButtonEnabled
        {
            get => _signInButtonEnabled;
            set
            {
                _signInButtonEnabled = value;
                OnPropertyChanged();
            }
        }
        public bool IsSigningIn
        {
            get => _isSigningIn;
            set
            {
                _isSigningIn = value;
                OnPropertyChanged();
            }
        }
        public bool CanShowStatus
        {
            get => _canShowStatus;
            set
            {
                _canShowStatus = value;
                OnPropertyChanged();
            }
        }
        public string StatusText
        {
            get => _statusText;
            set
            {
                _statusText = value;
                OnPropertyChanged();
            }
        }
        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                OnPropertyChanged();
                // The validation task is started and not awaited, so several checks can run at
                // once. Only one that still matches the current text is applied.
                _ = ValidateEmailAndPasswordAsync();
            }
        }
        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged();
                _ = ValidateEmailAndPasswordAsync();
            }
        }

        private async Task ValidateEmailAndPasswordAsync()
        {
            await Task.Run(() => ValidateEmailAndPassword());
        }

        private void ValidateEmailAndPassword()
        {
            // The values are copied first so the later comparison can tell whether they changed
            // while the check ran. Example: a 5-character email with a 1-character password passes
            // the length test and is sent to DashService; a 4-character email is not.
            string email = Email, password = Password;
            if (email != null && email.Length >= 5 && password != null && password.Length >= 1)
            {
                bool valid = DashService.AreEmailAndPasswordValid(email, password);
                // A result for text that has changed since, or one that comes in during sign-in,
                // is dropped.
                if (email == Email && password == Password && !IsSigningIn)
                {
                    SignInButtonEnabled = valid;
                }
            }
            else
            {
                // Text that is too short hides any status and disables the button without a
                // service call.
                CanShowStatus = false;
                SignInButtonEnabled = false;
            }
        }

        private void SignIn()
        {
            SignInAsync();
        }


        private async void SignInAsync()
        {
            SignInButtonEnabled = false;
            CanShowStatus = false;
            IsSigningIn = true;
            // The call runs off the caller's thread. The anonymous object carries both the
            // response and the out error back across the await.
            var result = await Task.Run(() =>
            {
                RootLoginResponse response = DashRestApi.AuthLogin(Email, Password, out string error);
                return new
                {
                    Response = response,
                    Error = error,
                };
            });
            CanShowStatus = false;
            if (result.Response == null)
            {
                // A null response shows the API's error, or a fixed message if there was none, and
                // lets the user try again.
                StatusText = result.Error ?? "Something went wrong while singing you in. Please try again.";
                IsSigningIn = false;
                CanShowStatus = true;
            }
            else if (result.Response.data.practices == null || result.Response.data.practices.Count == 0)
            {
                // The bar moves to 50 when login returns a response, whether or not practices came
                // back.
                _shellVm.SetPercentageComplete(50);
                StatusText = "No practices found. Please contact your administrator or support.";
                IsSigningIn = false;
                CanShowStatus = true;
            }
            else
            {
                _shellVm.SetPercentageComplete(50);
                List<PracticeInfo> practices = result.Response.data.practices;
                string idToken = result.Response.data.idToken;
                _shellVm.ShowPracticeView(practices, idToken);
                IsSigningIn = false;
                CanShowStatus = false;
                // Clearing the password runs validation again. With an empty password it takes the
                // short-text branch, so the button stays disabled when the user comes back to this
                // view.
                Password = "";
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
