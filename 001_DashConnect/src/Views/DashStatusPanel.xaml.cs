/*
 * Shows the stored practice ID, practice name and masked API key read through RegistryManager, and
 * checks the connection with DashRestApi.CheckExactStatus on a background thread.
 * InitializeStatusPanel loads the values and then runs the check, both at construction and each
 * time the panel becomes visible; the check depends on the fields that the load fills. The outcome
 * sets an icon, a message and the action button's label. The click handler reads that label back
 * to choose between raising OnRequestSignIn and running the check again.
 */
using DashConnectShared;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DashConnect.Views
{
    public partial class DashStatusPanel : UserControl
    {
        /// <summary>
        /// Prefix joined to each icon file name; ShowStatus resolves the result as a relative URI.
        /// </summary>
        private const string _resources = "../Resources/";
        private const string _connectingIcon = "HexagonConnectingIcon.png";
        private const string _connectedIcon = "HexagonConnectedIcon.png";
        private const string _failedIcon = "HexagonFailedIcon.png";
        private const string _noInternetIcon = "HexagonNoInternetIcon.png";

        /// <summary>
        /// Filled by LoadRegistryValues and read by CheckConnectionStatus, so a load must come
        /// before each check.
        /// </summary>
        private string _practiceID;
        private string _practiceName;
        private string _apiKey;

        /// <summary>
        /// Raised when the action button reads Connect or Repair Connection.
        /// </summary>
        public event EventHandler OnRequestSignIn;
        public event EventHandler OnRequestRetry;

        public DashStatusPanel()
        {
            InitializeComponent();
            InitializeStatusPanel();
            this.IsVisibleChanged += DashStatusPanel_IsVisibleChanged;
        }

        private void DashStatusPanel_IsVisibleChanged(
            object sender,
            DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Control is being displayed. Refresh our status/UI.
                InitializeStatusPanel();
            }
        }

        public void InitializeStatusPanel()
        {
            // The order matters, because the check uses the values this load has just stored.
            LoadRegistryValues();
            CheckConnectionStatus();
        }

        private void LoadRegistryValues()
        {
            try
            {
                _practiceID = RegistryManager.GetPracticeID();
                _practiceName = RegistryManager.GetPracticeName();
                _apiKey = RegistryManager.GetAPIKey();

                // Blank values show as "Not set"; the API key is shown only in its masked form.
                txtPracticeID.Text = string.IsNullOrWhiteSpace(_practiceID)
                    ? "Not set"
                    : _practiceID;
                txtPracticeName.Text = string.IsNullOrWhiteSpace(_practiceName)
                    ? "Not set"
                    : _practiceName;
                txtAPIKey.Text = string.IsNullOrWhiteSpace(_apiKey)
                    ? "Not set"
                    : RegistryManager.MaskApiKey(_apiKey);
            }
            catch (Exception ex)
            {
                // After a failure, any fields set before the exception keep their new values and
                // the rest keep their old ones, and the check still runs with them.
                MessageBox.Show(
                    "Error loading registry values: " + ex.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private async void CheckConnectionStatus()
        {
            ShowConnectingStatus();
            // The action button stays hidden during the check; only non-connected outcomes show it
            // again, with a label that picks its action.
            btnStatusAction.Visibility = Visibility.Collapsed;

            // Without both an ID and a key, no call is made and the user is offered Connect.
            if (string.IsNullOrWhiteSpace(_practiceID) ||
                string.IsNullOrWhiteSpace(_apiKey))
            {
                btnStatusAction.Content = "Connect";
                btnStatusAction.Visibility = Visibility.Visible;
                ShowStatus(_resources + _failedIcon, "Not Connected", Colors.Red);
                return;
            }

            string error = null;
            bool isConnected = false;

            // The error is filled by out inside the closure and read only after the await, back on
            // the UI thread.
            await Task.Run(() =>
            {
                isConnected = DashRestApi.CheckExactStatus(
                    _practiceID,
                    _apiKey,
                    out error);
            });

            if (isConnected)
            {
                ShowStatus(_resources + _connectedIcon, "You are connected", Colors.Black);
            }
            else
            {
                // Error text from the call gives a Retry; not-connected with no error text gives
                // Repair Connection, which leads to sign-in.
                if (!string.IsNullOrEmpty(error))
                {
                    btnStatusAction.Content = "Retry";
                    btnStatusAction.Visibility = Visibility.Visible;

                    // Lowercasing makes the match case-insensitive, so "No Internet connection"
                    // gets the no-internet icon.
                    if (error.ToLower().Contains("internet"))
                    {
                        ShowStatus(_resources + _noInternetIcon, error, Colors.Black);
                    }
                    else
                    {
                        ShowStatus(_resources + _failedIcon, error, Colors.Black);
                    }
                }
                else
                {
                    btnStatusAction.Content = "Repair Connection";
                    btnStatusAction.Visibility = Visibility.Visible;
                    ShowStatus(_resources + _failedIcon, "Not Connected", Colors.Red);
                }
            }
        }

        private void btnStatusAction_Click(object sender, RoutedEventArgs e)
        {
            // Content that is null or not a string becomes "", which matches no action.
            string action = btnStatusAction.Content as string ?? "";
            if (action.Equals("Connect", StringComparison.OrdinalIgnoreCase) ||
                action.Equals("Repair Connection", StringComparison.OrdinalIgnoreCase))
            {
                OnRequestSignIn?.Invoke(this, EventArgs.Empty);
            }
            else if (action.Equals("Retry", StringComparison.OrdinalIgnoreCase))
            {
                // Retry reloads the registry values first, so the check uses whatever is stored
                // now.
                LoadRegistryValues();
                CheckConnectionStatus();
            }
        }

        private void ShowConnectingStatus()
        {
            HideStatus();
            statusBlock.Text = "Checking connection...";
            statusBlock.Visibility = Visibility.Visible;
        }

        private void HideConnectingStatus()
        {
            statusBlock.Text = "";
            statusBlock.Visibility = Visibility.Collapsed;
        }

        private void ShowStatus(string iconRelativePath, string status, Color color)
        {
            // Replaces the "Checking connection..." text with the result panel.
            HideConnectingStatus();
            statusPanel.Visibility = Visibility.Visible;
            txtStatus.Text = status;
            txtStatus.Foreground = new SolidColorBrush(color);

            // If building the image throws, only the icon is hidden; the status text still shows.
            try
            {
                imgStatusIcon.Source = new BitmapImage(new Uri(iconRelativePath, UriKind.Relative));
                imgStatusIcon.Visibility = Visibility.Visible;
            }
            catch
            {
                imgStatusIcon.Visibility = Visibility.Collapsed;
            }
        }

        private void HideStatus()
        {
            statusPanel.Visibility = Visibility.Collapsed;
            txtStatus.Text = "";
            // Restores the default black so the next status starts clean.
            txtStatus.Foreground = new SolidColorBrush(Colors.Black);
            imgStatusIcon.Visibility = Visibility.Collapsed;
        }
    }
}
