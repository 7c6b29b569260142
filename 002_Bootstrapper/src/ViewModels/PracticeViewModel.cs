/*
 * Backs the practice step of the installer. It is built from the practice list and ID token that
 * sign-in returned, and shows either a single practice to confirm or a dropdown to choose from. On
 * confirmation it asks DashRestApi.PutExactKey for a key for the chosen practice. A successful
 * reply is written through RegistryManager and the shell moves to the Exact view. A failed reply,
 * or a write that throws, leaves the user here with a status message. Back returns to the sign-in
 * view cached in ShellViewModel.
 */
using Bootstrapper.Models;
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
    internal class PracticeViewModel : INotifyPropertyChanged
    {
        private readonly ShellViewModel _shellVm;
        private readonly Model _model;

        private readonly List<PracticeInfo> _practices;
        private readonly string _idToken;

        private string _practiceId;
        private string _selectedPracticeName;
        private readonly string _practiceTitle;

        private bool _showPracticeDropdown;
        private bool _showPracticeName;

        private bool _isConnecting;

        private bool _canShowStatus;
        private string _statusText;

        public PracticeViewModel(ShellViewModel shellVm, Model model, List<PracticeInfo> practices, string idToken)
        {
            _shellVm = shellVm;
            _model = model;

            _practices = practices;
            _idToken = idToken;
            // With exactly one practice the fields are set directly and the name is shown. With
            // more, the SelectedPracticeId setter picks the first entry and looks up its name.
            // With an empty list neither branch runs, so the title, ID and name stay null and
            // neither the name nor the dropdown is shown.
            if (practices.Count == 1)
            {
                _practiceTitle = "Confirm Your Practice";
                _showPracticeName = true;
                _practiceId = practices[0].practiceId;
                _selectedPracticeName = practices[0].name;
                OnPropertyChanged(nameof(SelectedPracticeId));
                OnPropertyChanged(nameof(SelectedPracticeName));
            }
            else if (practices.Count > 1)
            {
                _practiceTitle = "Select Your Practice";
                _showPracticeDropdown = true;
                SelectedPracticeId = practices[0].practiceId;
            }

            BackCommand = new RelayCommand(_ => BackExecute(), _ => true);
            CancelCommand = new RelayCommand(_ => CancelExecute(), _ => true);
            ConfirmCommand = new RelayCommand(_ => ConfirmExecute(), _ => true);
        }

        public string PracticeTitle => _practiceTitle;
        public bool CanShowPracticeDropdown
        {
            get => _showPracticeDropdown;
            set
            {
                _showPracticeDropdown = value;
                OnPropertyChanged();
            }
        }

        public bool CanShowPracticeName
        {
            get => _showPracticeName;
            set
            {
                _showPracticeName = value;
                OnPropertyChanged();
            }
        }

        public bool IsConnecting
        {
            get => _isConnecting;
            set
            {
                _isConnecting = value;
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

        public IEnumerable<PracticeInfo> Practices => _practices;
        public string SelectedPracticeId
        {
            get => _practiceId;
            set
            {
                if (_practiceId != value)
                {
                    _practiceId = value;
                    OnPropertyChanged();

                    // If no practice matches, the name becomes null. Example: with practices a and
                    // b, choosing b's ID copies b's name into SelectedPracticeName, which raises
                    // its own change.
                    PracticeInfo selectedPractice = _practices.Find(p => p.practiceId == _practiceId);
                    SelectedPracticeName = selectedPractice?.name;
                }
            }
        }

        public string SelectedPracticeName
        {
            get => _selectedPracticeName;
            set
            {
                if (_selectedPracticeName != value)
                {
                    _selectedPracticeName = value;
                    OnPropertyChanged();
                }
            }
        }
        public ICommand BackCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand ConfirmCommand { get; }
        private void BackExecute()
        {
            _shellVm.ShowSignInView();
        }
        private void CancelExecute()
        {
            _model.TriggerClose();
        }
        private void ConfirmExecute()
        {

            // The whole confirm flow, property updates included, runs on a thread-pool thread, so
            // the command returns at once.
            Task.Run(() => { ConfirmExecuteAsync(); });
        }

        private async void ConfirmExecuteAsync()
        {
            // Both selection views are hidden and any old status is cleared before the request, so
            // only the connecting state shows while it runs.
            CanShowPracticeName = false;
            CanShowPracticeDropdown = false;
            IsConnecting = true;
            CanShowStatus = false;

            string error = null;
            ExactKeyResponse response = await Task.Run(() => DashRestApi.PutExactKey(_practiceId, _idToken, out error));
            if (response == null)
            {
                // With no response, the API's error text is shown, or a fixed message when it gave
                // none.
                StatusText = error ?? "Failed to create new API Key.";
                IsConnecting = false;
                CanShowStatus = true;
                return;
            }

            // A blank practiceId in the reply falls back to the ID that was sent.
            string practiceId = String.IsNullOrWhiteSpace(response.data.practiceId) ? _practiceId : response.data.practiceId;
            try
            {
                // The three values are written one after another. If a later write throws, the
                // earlier ones are not undone, and the exception text becomes the status.
                RegistryManager.SetPracticeID(practiceId);
                RegistryManager.SetPracticeName(SelectedPracticeName);
                RegistryManager.SetAPIKey(response.data.apiKey);

                _shellVm.ShowExactView();
                IsConnecting = false;
                CanShowStatus = false;
                StatusText = "";
            }
            catch (Exception e)
            {
                StatusText = e.Message;
                IsConnecting = false;
                CanShowStatus = true;
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
