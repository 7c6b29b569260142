using DashConnectShared;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DashConnect.Views
{
    public partial class DashPracticeSelectionPanel : UserControl
    {
        private string _idToken;
        private List<PracticeInfo> _practices;

        public event EventHandler OnPracticeDone;
        public event EventHandler OnBackButtonClicked;

        public DashPracticeSelectionPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null or empty list leaves nothing selected, so Next only reports the missing
        /// selection.
        /// </summary>
        public void SetPractices(List<PracticeInfo> practices, string idToken)
        {
            _practices = practices;
            _idToken = idToken;

            cmbPractices.ItemsSource = _practices;
            if (_practices != null && _practices.Count > 0)
            {
                // Preselect the first practice so Next works without opening the list.
                cmbPractices.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Earlier messages are cleared first; Next and Back stay disabled while the key request
        /// runs. After the await the code resumes on the UI thread, so controls are updated directly.
        /// </summary>
        private async void btnNext_Click(object sender, RoutedEventArgs e)
        {
            txtErrorMessage.Visibility = Visibility.Collapsed;
            txtErrorMessage.Text = "";
            statusBlock.Text = "Connecting, please wait...";
            statusBlock.Visibility = Visibility.Visible;

            var selected = cmbPractices.SelectedItem as PracticeInfo;
            if (selected == null)
            {
                statusBlock.Visibility = Visibility.Collapsed;
                txtErrorMessage.Text = "Please select a practice.";
                txtErrorMessage.Visibility = Visibility.Visible;
                return;
            }

            btnNext.IsEnabled = btnBack.IsEnabled = false;
            try
            {
                string error = null;
                // The call runs off the UI thread and fills the captured error, which is read
                // after the await.
                var response = await Task.Run(() => DashRestApi.PutExactKey(selected.practiceId, _idToken, out error));
                if (response == null)
                {
                    statusBlock.Visibility = Visibility.Collapsed;
                    txtErrorMessage.Text = error ?? "Failed to create new API Key.";
                    txtErrorMessage.Visibility = Visibility.Visible;
                    return;
                }

                // store API key and selected practice info
                RegistryManager.SetPracticeID(string.IsNullOrWhiteSpace(response.data.practiceId) ? selected.practiceId : response.data.practiceId);
                RegistryManager.SetPracticeName(selected.name);
                RegistryManager.SetAPIKey(response.data.apiKey);

                // final UI state and notify parent that practice creation/selection is done
                statusBlock.Visibility = Visibility.Collapsed;
                statusBlock.Text = "";

                OnPracticeDone?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception )
            {
                statusBlock.Visibility = Visibility.Collapsed;
                txtErrorMessage.Text = "An unexpected error occurred. Please try again.";
                txtErrorMessage.Visibility = Visibility.Visible;
            }
            finally
            {
                btnNext.IsEnabled = btnBack.IsEnabled = true;
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // clear state and raise event
            txtErrorMessage.Visibility = Visibility.Collapsed;
            txtErrorMessage.Text = "";
            statusBlock.Visibility = Visibility.Collapsed;
            statusBlock.Text = "";
            OnBackButtonClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
