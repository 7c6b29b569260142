/*
 * Shows and edits the stored Exact report folder path. The path is read from the registry through
 * RegistryManager when the control is created and each time it becomes visible, and that value
 * becomes the baseline. Apply is enabled only while the text box differs from the baseline. Apply
 * checks that the folder exists, writes it, and makes it the new baseline. Any failure is shown in
 * an inline message.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace DashConnect.Views
{
    public partial class ExactSettingsPanel : UserControl
    {
        /// <summary>
        /// Last loaded or saved path; null is stored as empty so an empty box compares equal.
        /// </summary>
        private string _originalFolderPath;

        public ExactSettingsPanel()
        {
            InitializeComponent();
            LoadRegistryValues();

            // Reloading on each show discards unsaved edits.
            this.IsVisibleChanged += ExactSettingsPanel_IsVisibleChanged;
        }

        private void ExactSettingsPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                LoadRegistryValues();
            }
        }

        private void LoadRegistryValues()
        {
            try
            {
                string folderPath = DashConnectShared.RegistryManager.GetExactReportFolderPath();
                _originalFolderPath = folderPath ?? string.Empty;
                txtFolderPath.Text = _originalFolderPath;
                btnApplyFolderPath.IsEnabled = false;
            }
            catch (Exception ex)
            {
                ShowError($"Error loading registry values: {ex.Message}");
            }
        }

        private void txtFolderPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            txtErrorMessage.Visibility = Visibility.Collapsed;
            txtErrorMessage.Text = string.Empty;
            // Exact, case-sensitive comparison: with baseline "C:\Reports", typing "C:\Reports2"
            // enables Apply, and editing back disables it.
            btnApplyFolderPath.IsEnabled = (txtFolderPath.Text != _originalFolderPath);
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = "Select the folder where Exact reports are saved.";
                dialog.ShowNewFolderButton = false;

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Assigning Text raises TextChanged, so a different folder enables Apply.
                    txtFolderPath.Text = dialog.SelectedPath;
                }
            }
        }

        private void btnApplyFolderPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtErrorMessage.Visibility = Visibility.Collapsed;
                txtErrorMessage.Text = string.Empty;

                var newPath = txtFolderPath.Text;

                // Blank or nonexistent paths are rejected before writing; the baseline is
                // unchanged, so Apply stays enabled.
                if (string.IsNullOrWhiteSpace(newPath) || !Directory.Exists(newPath))
                {
                    ShowError("The chosen folder is invalid. \nPlease ensure the folder exists and try again.");
                    return;
                }

                DashConnectShared.RegistryManager.SetFolderPath(newPath);

                // The baseline moves only after the write succeeds.
                _originalFolderPath = newPath;
                btnApplyFolderPath.IsEnabled = false;
            }
            catch (Exception ex)
            {
                ShowError($"Unexpected error saving folder path: {ex.Message}");
            }
        }

        private void ShowError(string msg)
        {
            txtErrorMessage.Text = msg;
            txtErrorMessage.Visibility = Visibility.Visible;
        }
    }
}
