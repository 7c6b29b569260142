/*
 * Backs the install step. Building it asks the model to plan an install or update straight away,
 * and Cancel asks the model to close. The three flags decide which stage is available, each stage
 * waiting on the ones before it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Bootstrapper.Models;
using Bootstrapper.ViewModels.Util;
using DashConnectShared;

namespace Bootstrapper.ViewModels
{
    class InstallViewModel : INotifyPropertyChanged
    {
        private readonly ShellViewModel _shellVm;
        private readonly Model _model;

        private bool _verified;
        private bool _installed;
        private bool _configured;

        /// <summary>
        /// The flags form a chain: install needs verify, and configure needs both.
        /// </summary>
        public bool CanVerify => !_verified;
        public bool CanInstall => _verified && !_installed;
        public bool CanConfigure => _verified && _installed && !_configured;
        public bool Done => _verified && _installed && _configured;

        public event PropertyChangedEventHandler PropertyChanged;

        public InstallViewModel(Model model)
        {
            _model = model;
            CancelCommand = new RelayCommand(_ => CancelExecute(), _ => true);
            // Planning begins at construction, before any user action.
            InstallExecute();
        }

        public ICommand CancelCommand { get; }


        private void InstallExecute()
        {
            _model.PlanInstallOrUpdate();
        }
        
        private void CancelExecute()
        {
            _model.TriggerClose();
        }

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
