using Bootstrapper;
using Bootstrapper.ViewModels;
using DashConnectShared;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using Xunit;

namespace DashConnect.Tests
{
    [Collection("Dash API")]
    public class BootstrapperTests
    {
        private readonly DashApiFixture _dash;
        private readonly BurnEngine.BurnEngine _engine = new BurnEngine.BurnEngine(new Version(1, 2, 3, 4));
        private readonly BootstrapperApp _app;

        public BootstrapperTests(DashApiFixture dash)
        {
            _dash = dash;
            var command = new Command();
            _app = (BootstrapperApp)new BootstrapperApplicationFactory().Create(_engine, ref command);
            _app.Join();
        }

        private void Detect(bool installed)
        {
            var burn = (IBootstrapperApplication)_app;
            burn.OnDetectBegin(installed, 1);
            burn.OnDetectComplete(0);
        }

        private T Step<T>() where T : class
        {
            Assert.True(DashApiFixture.WaitFor(() => _app.Shell.CurrentPanelViewModel is T), "no " + typeof(T).Name);
            return (T)_app.Shell.CurrentPanelViewModel;
        }

        private WelcomeViewModel VerifiedWelcome()
        {
            Detect(false);
            var welcome = Step<WelcomeViewModel>();
            Assert.True(DashApiFixture.WaitFor(() => welcome.NextButtonEnabled));
            return welcome;
        }

        [Fact]
        public void Detect_LeadsToWelcomeWhenNotInstalledAndToUninstallWhenInstalled()
        {
            Detect(false);
            Step<WelcomeViewModel>();
            Assert.Equal("v1.2.3.4", _app.Shell.VersionNumber);
            Detect(true);
            Step<UninstallViewModel>();
        }

        [Fact]
        public void Welcome_WithAnAcceptedKey_InstallsAndApplyCompleteFinishesTheInstall()
        {
            _dash.Connect("anna@example.com", "anna-secret", "p-100");
            WelcomeViewModel welcome = VerifiedWelcome();
            Assert.Equal("Install", welcome.NextButtonText);
            Assert.Equal(50, _app.Shell.ProgressPercent);

            welcome.NextCommand.Execute(null);
            Step<InstallViewModel>();
            var burn = (IBootstrapperApplication)_app;
            burn.OnPlanComplete(0);
            burn.OnApplyComplete(0, ApplyRestart.None);
            Assert.Equal("Dash Connect has been installed.", Step<FinishViewModel>().Message);
            Assert.Equal(new[] { "Plan Install", "Apply" }, _engine.Calls);
        }

        [Fact]
        public void Welcome_WithARefusedKey_LeadsToSignIn()
        {
            _dash.Connect("anna@example.com", "anna-secret", "p-100");
            RegistryManager.SetAPIKey("refused");
            WelcomeViewModel welcome = VerifiedWelcome();
            Assert.Equal("Next", welcome.NextButtonText);
            Assert.Equal(28, _app.Shell.ProgressPercent);
            welcome.NextCommand.Execute(null);
            Step<SignInViewModel>();
        }

        [Fact]
        public void Welcome_WithNoServer_OffersRetry()
        {
            _dash.Server.Stop();
            try
            {
                WelcomeViewModel welcome = VerifiedWelcome();
                Assert.Equal("Retry", welcome.NextButtonText);
                Assert.Equal(15, _app.Shell.ProgressPercent);
            }
            finally
            {
                _dash.Server.Start();
            }
        }

        [Fact]
        public void SignInThenConfirmPractice_StoresANewKeyAndLeadsToTheExactStep()
        {
            _app.Shell.ShowSignInView();
            var signIn = Step<SignInViewModel>();
            signIn.Email = "bram@example.com";
            signIn.Password = "bram-secret";
            signIn.SignInCommand.Execute(null);

            var practice = Step<PracticeViewModel>();
            Assert.Equal(new[] { "p-200", "p-300" }, System.Linq.Enumerable.Select(practice.Practices, p => p.practiceId));
            practice.SelectedPracticeId = "p-300";
            practice.ConfirmCommand.Execute(null);

            Step<ExactViewModel>();
            Assert.Equal("p-300", RegistryManager.GetPracticeID());
            Assert.Equal("De Vries Care South", RegistryManager.GetPracticeName());
            Assert.True(DashRestApi.CheckExactStatus("p-300", RegistryManager.GetAPIKey(), out _));
        }

        [Fact]
        public void Exact_RefusesAMissingFolderAndStoresAnExistingOneBeforeInstalling()
        {
            _app.Shell.ShowExactView();
            var exact = Step<ExactViewModel>();
            exact.ReportsFolderPath = "/no/such/folder";
            exact.ContinueCommand.Execute(null);
            Assert.True(DashApiFixture.WaitFor(() => exact.CanShowError));
            Assert.False(exact.CanContinue);

            string folder = DashApiFixture.NewFolder();
            exact.ReportsFolderPath = folder;
            exact.ContinueCommand.Execute(null);
            Step<InstallViewModel>();
            Assert.Equal(folder, RegistryManager.GetExactReportFolderPath());
            Assert.Equal(new[] { "Plan Install" }, _engine.Calls);
        }

        [Fact]
        public void Uninstall_PlansUninstallAndApplyCompleteFinishesTheUninstall()
        {
            Detect(true);
            var uninstall = Step<UninstallViewModel>();
            uninstall.UninstallCommand.Execute(null);
            Assert.False(uninstall.UninstallButtonEnabled);

            var burn = (IBootstrapperApplication)_app;
            burn.OnPlanComplete(0);
            burn.OnApplyComplete(0, ApplyRestart.None);
            Assert.Equal("Dash Connect has been uninstalled.", Step<FinishViewModel>().Message);
            Assert.Equal(new[] { "Plan Uninstall", "Apply" }, _engine.Calls);
        }
    }
}
