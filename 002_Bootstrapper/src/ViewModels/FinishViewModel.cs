using Bootstrapper.Models;
using Bootstrapper.ViewModels.Util;
using System.Windows.Input;

namespace Bootstrapper.ViewModels
{
    /// <summary>
    /// Last step: says whether the install or the uninstall finished and closes the wizard.
    /// </summary>
    internal class FinishViewModel
    {
        private readonly Model _model;

        public FinishViewModel(Model model, bool isInstallMode)
        {
            _model = model;
            Message = isInstallMode
                ? "Dash Connect has been installed."
                : "Dash Connect has been uninstalled.";
            CloseCommand = new RelayCommand(_ => _model.TriggerClose(), _ => true);
        }

        public string Message { get; }
        public ICommand CloseCommand { get; }
    }
}
