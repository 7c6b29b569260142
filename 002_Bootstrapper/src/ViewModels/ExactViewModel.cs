/*
 * Holds the folder-selection step of the bootstrapper. The constructor loads any stored path
 * through RegistryManager, and the user can change it by typing or by picking it in a folder
 * dialog. Continue checks that the folder exists: if it does, the path is saved and the shell
 * moves on to the install view; if not, an error flag is raised. Back and Cancel hand control to
 * the shell and the model.
 */
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Input;
using Bootstrapper.Models;
using Bootstrapper.ViewModels.Util;
using DashConnectShared;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

namespace Bootstrapper.ViewModels
{
    class ExactViewModel : INotifyPropertyChanged
    {
        private readonly ShellViewModel _shellVm;
        private readonly Model _model;

        /// <summary>
        /// Set only after Continue finds the folder missing, and cleared by any path change; while
        /// true it keeps CanContinue false.
        /// </summary>
        private bool _canShowError = false;
        private string _reportsFolderPath;


        public event PropertyChangedEventHandler PropertyChanged;

        public ExactViewModel(ShellViewModel shellVm, Model model)
        {
            _shellVm = shellVm;
            _model = model;
            BrowseCommand = new RelayCommand(_ => BrowseFolderExecute(), _ => true);
            BackCommand = new RelayCommand(_ => BackExecute(), _ => true);
            CancelCommand = new RelayCommand(_ => CancelExecute(), _ => true);
            ContinueCommand = new RelayCommand(_ => ContinueExecute(), _ => true);
            // Runs after the commands exist, and the stored path goes through the setter so that
            // CanContinue is derived from it.
            RetrieveReportsFolderPathFromRegistry();
        }

        public ICommand BrowseCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand ContinueCommand { get; }

        public string ReportsFolderPath
        {
            get => _reportsFolderPath;
            set
            {
                // An unchanged value is skipped, so re-setting the same path neither clears the
                // error nor raises events.
                if (_reportsFolderPath != value)
                {
                    _reportsFolderPath = value;
                    // A new path hides the error left over from the previous folder.
                    CanShowError = false;
                    OnPropertyChanged(nameof(ReportsFolderPath));
                    // CanContinue depends on the path, so bindings must re-read it too.
                    OnPropertyChanged(nameof(CanContinue));
                }
            }
        }

        /// <summary>
        /// For example, "C:\Reports" with no error gives true, while "   " or a missing-folder
        /// error gives false.
        /// </summary>
        public bool CanContinue => ! string.IsNullOrWhiteSpace(ReportsFolderPath) && ! CanShowError;

        public bool CanShowError
        {
            get { return _canShowError; }
            // Raises both notifications on every set, even when the value is the same.
            set { _canShowError = value; OnPropertyChanged(nameof(CanShowError)); OnPropertyChanged(nameof(CanContinue)); }
        }

        private void BrowseFolderExecute()
        {
            using (var folderDlg = new FolderBrowserDialog())
            {
                // The dialog is pre-selected only when the current path still exists.
                if (!string.IsNullOrEmpty(ReportsFolderPath) && Directory.Exists(ReportsFolderPath))
                {
                    folderDlg.SelectedPath = ReportsFolderPath;
                }

                // Cancelling the dialog or picking nothing leaves the current path unchanged.
                if (folderDlg.ShowDialog() == DialogResult.OK && !string.IsNullOrWhiteSpace(folderDlg.SelectedPath))
                {
                    ReportsFolderPath = folderDlg.SelectedPath;
                }
            }
        }

        private void RetrieveReportsFolderPathFromRegistry()
        {
            var folderPath = RegistryManager.GetExactReportFolderPath();
            // A null result leaves the path null, so Continue stays disabled until the user picks
            // a folder.
            if (folderPath != null)
                ReportsFolderPath = folderPath;
        }

        private void BackExecute()
        {
            _shellVm.ShowPracticeView();
        }

        private void CancelExecute()
        {
            _model.TriggerClose();
        }

        private void ContinueExecute()
        {
            // The check and navigation run on a thread-pool thread, and the command returns at
            // once.
            Task.Run(() => ContinueExecuteAsync());
        }

        private async void ContinueExecuteAsync ()
        {
            // A missing folder sets the error, which also turns CanContinue false until the path
            // changes.
            if (!Directory.Exists(ReportsFolderPath))
            {
                CanShowError = true;
            }
            else
            {
                CanShowError = false;
                // The path is stored before the progress is set to 75 and the install view is
                // shown.
                RegistryManager.SetFolderPath(ReportsFolderPath);
                _shellVm.ProgressPercent = 75;
                _shellVm.ShowInstallView();
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            // With no subscribers, nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
