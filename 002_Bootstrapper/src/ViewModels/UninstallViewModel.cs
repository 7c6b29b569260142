/*
 * Backs the view shown when the model reports an existing install. It offers repair, uninstall and
 * cancel, each passed straight to the shared Model.
 */
using Bootstrapper.Models;
using Bootstrapper.ViewModels.Util;
using DashConnectShared;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Bootstrapper.ViewModels
{
    internal class UninstallViewModel : INotifyPropertyChanged
    {
        private readonly Model _model;

        private bool _uninstallButtonEnabled;

        public UninstallViewModel(Model model)
        {
            _model = model;
            // Starts enabled so uninstall can be chosen at once.
            _uninstallButtonEnabled = true;
            RepairCommand = new RelayCommand(_ => RepairExecute(), _ => true);
            UninstallCommand = new RelayCommand(_ => UninstallExecute(), _ => true);
            CancelCommand = new RelayCommand(_ => CancelExecute(), _ => true);
        }

        public ICommand RepairCommand { get; }
        public ICommand UninstallCommand { get; }
        public ICommand CancelCommand { get; }

        public bool UninstallButtonEnabled
        {
            get => _uninstallButtonEnabled;
            set
            {
                _uninstallButtonEnabled = value;
                OnPropertyChanged();
            }
        }

        private void RepairExecute()
        {
            // Repair leaves the uninstall button as it is.
            _model.PlanInstallOrUpdate();
        }
        private void UninstallExecute()
        {
            // The button is disabled before the uninstall is planned, and nothing in this class
            // enables it again.
            UninstallButtonEnabled = false;
            _model.PlanUninstall();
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
