using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;

namespace Bootstrapper.Models
{
    /// <summary>
    /// What the wizard asks of the Burn engine: the detected state, the bundle version, planning
    /// and closing.
    /// </summary>
    internal class Model
    {
        private readonly BootstrapperApplication _bootstrapper;

        public Model(BootstrapperApplication bootstrapper)
        {
            _bootstrapper = bootstrapper;
        }

        /// <summary>
        /// Set from DetectBegin before DetectComplete chooses the first step.
        /// </summary>
        public bool IsInstalled { get; set; }

        /// <summary>
        /// The action last planned; ApplyComplete uses it to choose the finish message.
        /// </summary>
        public LaunchAction PlannedAction { get; private set; }

        public string BundleVersion => _bootstrapper.Engine.VersionVariables["WixBundleVersion"].ToString();

        /// <summary>
        /// Raised by TriggerClose; the start class closes the wizard's window on it.
        /// </summary>
        public event EventHandler CloseRequested;

        public void PlanInstallOrUpdate()
        {
            Plan(LaunchAction.Install);
        }

        public void PlanUninstall()
        {
            Plan(LaunchAction.Uninstall);
        }

        public void TriggerClose()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void Plan(LaunchAction action)
        {
            PlannedAction = action;
            _bootstrapper.Engine.Plan(action);
        }
    }
}
