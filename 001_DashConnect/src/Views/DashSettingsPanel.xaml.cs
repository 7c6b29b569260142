using DashConnectShared;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DashConnect.Views
{
    /// <summary>
    /// Interaction logic for DashSettingsPanel.xaml
    /// </summary>
    public partial class DashSettingsPanel : UserControl
    {
        /// <summary>
        /// Token from the last successful sign-in, handed to the practice panel along with the
        /// practice list.
        /// </summary>
        private string _idToken;
        private List<PracticeInfo> _availablePractices;

        public DashSettingsPanel()
        {
            InitializeComponent();
            StatusPanelUc.OnRequestSignIn += StatusPanelUc_OnRequestSignIn;
            StatusPanelUc.OnRequestRetry += StatusPanelUc_OnRequestRetry;

            SignInPanelUc.OnSignInComplete += SignInPanelUc_OnSignInComplete;
            SignInPanelUc.OnBackButtonClicked += SignInPanelUc_OnBackButtonClicked;

            PracticePanelUc.OnPracticeDone += PracticePanelUc_OnPracticeDone;
            PracticePanelUc.OnBackButtonClicked += PracticePanelUc_OnBackButtonClicked;

            // initialize status panel UI
            StatusPanelUc.InitializeStatusPanel();

            // Each time this panel is shown again it returns to the status view, so a
            // half-finished sign-in or practice choice is dropped.
            this.IsVisibleChanged += DashSettingsPanel_IsVisibleChanged;
        }

        private void DashSettingsPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is the boxed IsVisible value; hiding the panel does nothing here.
            if( (bool) e.NewValue == true)
            {
                StatusPanelUc.InitializeStatusPanel();
                this.ShowStatusPanel();
            }

        }

        private void StatusPanelUc_OnRequestSignIn(object sender, EventArgs e)
        {
            ShowSignInPanel();
        }

        private void StatusPanelUc_OnRequestRetry(object sender, EventArgs e)
        {
           StatusPanelUc.InitializeStatusPanel();
        }

        private void SignInPanelUc_OnSignInComplete(object sender, SignInCompleteEventArgs e)
        {
            if (!e.IsSuccess)
            {
                // back to status panel on failure
                ShowStatusPanel();
                return;
            }

            // Save token and practices, populate practice panel, show practice panel
            _idToken = e.LoginResponse.data.idToken;
            _availablePractices = e.LoginResponse.data.practices;

            // The practice panel keeps its own copies; a later sign-in replaces both.
            PracticePanelUc.SetPractices(_availablePractices, _idToken);
            ShowPracticePanel();
        }

        private void SignInPanelUc_OnBackButtonClicked(object sender, EventArgs e)
        {
            ShowStatusPanel();
        }

        private void PracticePanelUc_OnBackButtonClicked(object sender, EventArgs e)
        {
            ShowSignInPanel();
        }

        private void PracticePanelUc_OnPracticeDone(object sender, EventArgs e)
        {
            // after practice creation, show status and refresh
            ShowStatusPanel();
            StatusPanelUc.InitializeStatusPanel();
        }

        /// <summary>
        /// Only this view change clears the password, so it survives moving between the sign-in and
        /// practice views but not a return to status by Back, failure, completion or reshowing.
        /// </summary>
        private void ShowStatusPanel()
        {
            StatusPanelUc.Visibility = System.Windows.Visibility.Visible;
            SignInPanelUc.Visibility = System.Windows.Visibility.Collapsed;
            PracticePanelUc.Visibility = System.Windows.Visibility.Collapsed;
            SignInPanelUc.ClearPassword();
        }

        /// <summary>
        /// Each Show method sets all three panels so exactly one is visible at a time.
        /// </summary>
        private void ShowSignInPanel()
        {
            StatusPanelUc.Visibility = System.Windows.Visibility.Collapsed;
            SignInPanelUc.Visibility = System.Windows.Visibility.Visible;
            PracticePanelUc.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void ShowPracticePanel()
        {
            StatusPanelUc.Visibility = System.Windows.Visibility.Collapsed;
            SignInPanelUc.Visibility = System.Windows.Visibility.Collapsed;
            PracticePanelUc.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
