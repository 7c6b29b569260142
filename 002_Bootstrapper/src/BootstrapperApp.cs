using Bootstrapper.Models;
using Bootstrapper.ViewModels;
using Bootstrapper.Views;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Interop;
using System.Windows.Threading;

[assembly: BootstrapperApplication(typeof(Bootstrapper.BootstrapperApp))]
[assembly: InternalsVisibleTo("DashConnect.Tests")]

namespace Bootstrapper
{
    /// <summary>
    /// The class Burn loads: it joins the engine's events to the wizard and shows the wizard's
    /// window until it closes.
    /// </summary>
    public class BootstrapperApp : BootstrapperApplication
    {
        private IntPtr _windowHandle;

        internal Model Model { get; private set; }
        internal ShellViewModel Shell { get; private set; }

        /// <summary>
        /// Creates the model and the shell and joins the engine's events to them. It touches no
        /// window, so that it also runs where WPF does not.
        /// </summary>
        internal void Join()
        {
            Model = new Model(this);
            Shell = new ShellViewModel(Model);

            DetectBegin += (sender, e) => Model.IsInstalled = e.Installed;
            DetectComplete += (sender, e) => Shell.AfterDetect();
            PlanComplete += (sender, e) => Engine.Apply(_windowHandle);
            ApplyComplete += (sender, e) =>
            {
                if (Model.PlannedAction == LaunchAction.Uninstall)
                {
                    Shell.ShowUninstallFinishedView();
                }
                else
                {
                    Shell.ShowInstallFinishedView();
                }
            };
        }

        protected override void Run()
        {
            Join();
            var window = new ShellView { DataContext = Shell };
            _windowHandle = new WindowInteropHelper(window).EnsureHandle();
            Model.CloseRequested += (sender, e) => window.Dispatcher.Invoke(window.Close);
            window.Closed += (sender, e) => window.Dispatcher.InvokeShutdown();

            Engine.Detect();
            window.Show();
            Dispatcher.Run();
            Engine.Quit(0);
        }
    }
}
