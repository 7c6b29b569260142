/*
 * Acts as the installer shell. CurrentPanelViewModel holds the view model of the step on screen,
 * and each Show method swaps it and, for most steps, moves the shared progress bar. The step view
 * models receive this instance and call back into it to navigate. The flow runs welcome or
 * uninstall first, then sign-in, practice, the Exact view and install.
 */
using Bootstrapper.Models;
using Bootstrapper.ViewModels;
using DashConnectShared;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Bootstrapper.ViewModels
{
    internal class ShellViewModel : INotifyPropertyChanged
    {
        private readonly Model _model;

        private int _progressPercent;

        public ShellViewModel(Model model)
        {
            _model = model;
        }

        private object _currentPanelViewModel;
        public object CurrentPanelViewModel
        {
            get => _currentPanelViewModel;
            set
            {
                _currentPanelViewModel = value;
                OnPropertyChanged();
            }
        }

        public string VersionNumber => "v" + _model.BundleVersion;

        public int ProgressPercent
        {
            get => _progressPercent;
            set
            {
                _progressPercent = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only ever raises the bar: with ProgressPercent at 28, a call with 12 does nothing and
        /// one with 50 sets 50. ResetPercentageComplete is the way to lower it.
        /// </summary>
        public void SetPercentageComplete(int percent)
        {
            if (percent > _progressPercent)
            {
                ProgressPercent = percent;
            }
        }
        public void ResetPercentageComplete(int percent)
        {
            ProgressPercent = percent;
        }

        private bool _showPostInstallWizard = false;
        public bool ShowPostInstallWizard
        {
            get => _showPostInstallWizard;
            set
            {
                _showPostInstallWizard = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Chooses the first step from the model: the welcome view when nothing is installed, the
        /// uninstall view otherwise.
        /// </summary>
        public void AfterDetect()
        {
            if (!_model.IsInstalled)
            {
                CurrentPanelViewModel = new WelcomeViewModel(this, _model); 
            }
            else
            {
                CurrentPanelViewModel = new UninstallViewModel(_model);
            }
        }

        private SignInViewModel _signInViewModel;
        /// <summary>
        /// The sign-in view model is created once and reused, so its fields survive going back from
        /// the practice view. The bar is set straight to 28, even if it was higher.
        /// </summary>
        public void ShowSignInView()
        {
            if (_signInViewModel == null)
            {
                _signInViewModel = new SignInViewModel(this, _model);
            }
            ProgressPercent = 28;
            CurrentPanelViewModel = _signInViewModel;
        }
        private PracticeViewModel _practiceViewModel;
        /// <summary>
        /// Returns to the last practice view if one exists. Otherwise it goes to the cached sign-in
        /// view without touching the bar, or, failing that, creates sign-in through ShowSignInView.
        /// </summary>
        public void ShowPracticeView()
        {
            if(_practiceViewModel != null)
            {
                ProgressPercent = 45;
                CurrentPanelViewModel = _practiceViewModel;
            }
            else if (_signInViewModel != null)
            {
                CurrentPanelViewModel = _signInViewModel;
            }
            else
            {
                ShowSignInView();
            }
        }

        public void ShowPracticeView(List<PracticeInfo> practices, string idToken)
        {
            ProgressPercent = 45;
            // Each call replaces the cached practice view model, so a new sign-in starts with a
            // fresh selection.
            _practiceViewModel = new PracticeViewModel(this, _model, practices, idToken);
            CurrentPanelViewModel = _practiceViewModel;
        }

        public void ShowExactView()
        {
            ProgressPercent = 60;
            CurrentPanelViewModel = new ExactViewModel(this, _model);
        }

        public void ShowInstallView()
        {
            CurrentPanelViewModel = new InstallViewModel(_model);
        }

        public void ShowInstallFinishedView()
        {
            CurrentPanelViewModel = new FinishViewModel(_model, isInstallMode: true);
        }
        public void ShowUninstallFinishedView()
        {
            CurrentPanelViewModel = new FinishViewModel(_model, isInstallMode: false);
        }

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
