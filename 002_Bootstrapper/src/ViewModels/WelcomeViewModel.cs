/*
 * Backs the first install step. On creation it runs RegistryManager.GetDashConfiguration and
 * DashRestApi.CheckConnectionStatus off the caller's thread, moving the shell's progress bar in
 * small steps. The result sets one of three states (no internet, unsuccessful or successful) along
 * with the Next button's text. NextExecute then retries the check, goes to the install view, or
 * goes to sign-in. The flag setters also raise the derived NotRetrying and IsVerificationComplete.
 */
using Bootstrapper.Models;
using Bootstrapper.ViewModels.Util;
using DashConnectShared;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Bootstrapper.ViewModels
{
    internal class WelcomeViewModel : INotifyPropertyChanged
    {
        private readonly ShellViewModel _shellVm;
        private readonly Model _model;
        private string _nextButtonText;
        private bool _nextButtonEnabled;

        /// <summary>
        /// Starts true so the view shows the verifying state before VerifyAsync has run its first
        /// line.
        /// </summary>
        private bool _isVerifying = true;
        private bool _isVerificationUnsuccessful;
        private bool _isVerificationSuccessful;

        private bool _noInternet;

        public WelcomeViewModel(ShellViewModel shellVm, Model model)
        {
            _shellVm = shellVm;
            _model = model;
            CancelCommand = new RelayCommand(_ => CancelExecute(), _ => true);
            NextCommand = new RelayCommand(_ => NextExecute(), _ => true);
            NextButtonText = "Next";
            NextButtonEnabled = false;
            // The verification task is not awaited, so the constructor returns while it runs.
            _ = VerifyAsync();
        }

        public ICommand CancelCommand { get; }
        public ICommand NextCommand { get; }


        public string NextButtonText
        {
            get => _nextButtonText;
            set
            {
                _nextButtonText = value;
                OnPropertyChanged();
            }
        }

        public bool NextButtonEnabled
        {
            get => _nextButtonEnabled;
            set
            {
                _nextButtonEnabled = value;
                OnPropertyChanged();
            }
        }


        public bool IsVerifying
        {
            get => _isVerifying;
            set
            {
                _isVerifying = value;
                OnPropertyChanged();
            }
        }

        public bool NoInternet
        {
            get => _noInternet;
            set
            {
                _noInternet = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(NotRetrying));
            }
        }

        public bool NotRetrying => !_noInternet;

        public bool IsVerificationSuccessful
        {
            get => _isVerificationSuccessful;
            set
            {
                _isVerificationSuccessful = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsVerificationComplete));
            }
        }
        public bool IsVerificationUnsuccessful
        {
            get => _isVerificationUnsuccessful;
            set
            {
                _isVerificationUnsuccessful = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsVerificationComplete));
            }
        }

        public bool IsVerificationComplete => IsVerificationSuccessful || IsVerificationUnsuccessful;

        private async Task VerifyAsync()
        {
            // The status defaults to Failed. If reading the configuration or the
            // check throws, the finally block still takes the sign-in path.
            ConnectionStatus status = ConnectionStatus.Failed;
            try
            {
                // All flags are reset so that a retry starts from a clean state, with Next disabled.
                IsVerifying = true;
                NextButtonEnabled = false;
                NoInternet = false;
                IsVerificationUnsuccessful = false;
                IsVerificationSuccessful = false; 
                // Progress goes through SetPercentageComplete, which never lowers the bar. A retry
                // after a no-internet result (15) therefore stays at 15 through steps 3 to 12,
                // until the outcome reports more.
                _shellVm.SetPercentageComplete(3);

                await Task.Delay(250);
                _shellVm.SetPercentageComplete(6);

                DashConfiguration config = await Task.Run(() => RegistryManager.GetDashConfiguration());

                _shellVm.SetPercentageComplete(9);

                status = await Task.Run(() => DashRestApi.CheckConnectionStatus(config));

                _shellVm.SetPercentageComplete(12);
            }
            finally
            {
                IsVerifying = false;
                // Any status other than NoInternet and Failed counts as success here. Failed leads
                // to sign-in with the bar at 28; success offers Install with the bar at 50.
                if (status == ConnectionStatus.NoInternet)
                {
                    NoInternet = true;
                    NextButtonText = "Retry";
                    _shellVm.SetPercentageComplete(15);
                }
                else if (status == ConnectionStatus.Failed)
                {
                    IsVerificationUnsuccessful = true;
                    NextButtonText = "Next";
                    _shellVm.SetPercentageComplete(28);
                }
                else
                {
                    IsVerificationSuccessful = true;
                    _shellVm.SetPercentageComplete(50);
                    NextButtonText = "Install";
                }
                // Next is enabled in every outcome, since each one gives it something to do.
                NextButtonEnabled = true;
            }
        }

        private void NextExecute()
        {
            // NoInternet is checked first, so that state retries. The other two flags never hold
            // together, because VerifyAsync clears both before setting one. If none is set, as
            // while verifying, the press does nothing.
            if (NoInternet)
            {
                _ = VerifyAsync();
            }
            else if (IsVerificationSuccessful)
            {
                _shellVm.ShowInstallView();
            }
            else if (IsVerificationUnsuccessful)
            {
                _shellVm.ShowSignInView();
            }
        }

        private void CancelExecute()
        {
            _model.TriggerClose();
        }



        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
