using DashConnectShared;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace DashConnect.Tests
{
    [Collection("Dash API")]
    public class DashRestApiTests
    {
        private readonly DashApiFixture _dash;

        public DashRestApiTests(DashApiFixture dash)
        {
            _dash = dash;
        }

        [Fact]
        public void SignInCreateKeyAndCheck_IsConnected()
        {
            RootLoginResponse login = DashRestApi.AuthLogin("anna@example.com", "anna-secret", out string error);
            Assert.Null(error);
            Assert.Equal("Anna", login.data.firstName);
            Assert.Equal("p-100", Assert.Single(login.data.practices).practiceId);

            ExactKeyResponse key = DashRestApi.PutExactKey("p-100", login.data.idToken, out error);
            Assert.Null(error);
            Assert.Equal("p-100", key.data.practiceId);
            Assert.True(DashRestApi.CheckExactStatus("p-100", key.data.apiKey, out error));

            RegistryManager.SetPracticeID("p-100");
            RegistryManager.SetAPIKey(key.data.apiKey);
            Assert.Equal(ConnectionStatus.Connected, DashService.CheckConnectionStatus());
        }

        [Fact]
        public void SignInWithAWrongPassword_GivesNullAndTheMessage()
        {
            Assert.Null(DashRestApi.AuthLogin("anna@example.com", "wrong", out string error));
            Assert.Equal("Incorrect email or password. Try again.", error);
        }

        [Fact]
        public void PutExactKeyWithATokenNeverIssued_GivesNullAndTheMessage()
        {
            Assert.Null(DashRestApi.PutExactKey("p-100", "never-issued", out string error));
            Assert.Equal("Failed to create new API Key. StatusCode=Unauthorized", error);
        }

        [Fact]
        public void AWrongKey_IsRefusedWithoutAMessage_AndTheStatusIsFailed()
        {
            _dash.Connect("anna@example.com", "anna-secret", "p-100");
            Assert.False(DashRestApi.CheckExactStatus("p-100", "wrong-key", out string error));
            Assert.Null(error);

            RegistryManager.SetAPIKey("wrong-key");
            Assert.Equal(ConnectionStatus.Failed, DashService.CheckConnectionStatus());
        }

        [Fact]
        public void WithNoServerListening_TheStatusIsNoInternet()
        {
            string apiKey = _dash.Connect("anna@example.com", "anna-secret", "p-100");
            _dash.Server.Stop();
            try
            {
                Assert.False(DashRestApi.CheckExactStatus("p-100", apiKey, out string error));
                Assert.Equal("No internet connection", error);
                Assert.Equal(ConnectionStatus.NoInternet, DashService.CheckConnectionStatus());
            }
            finally
            {
                _dash.Server.Start();
            }
        }

        [Fact]
        public void UploadExactReports_SendsEveryFileAndTheStandInHoldsEach()
        {
            string apiKey = _dash.Connect("bram@example.com", "bram-secret", "p-300");
            string folder = DashApiFixture.NewFolder();
            var files = new List<string>();
            foreach (string name in new[] { "sales.csv", "costs.csv", "hours.csv" })
            {
                files.Add(Path.Combine(folder, name));
                File.WriteAllText(files[files.Count - 1], "report " + name);
            }

            Assert.True(DashRestApi.UploadExactReports("p-300", apiKey, files));
            foreach (string name in new[] { "sales.csv", "costs.csv", "hours.csv" })
            {
                Assert.Equal("report " + name, File.ReadAllText(Path.Combine(_dash.Received, "p-300", name)));
            }
        }

        [Fact]
        public void RemoteLog_DeliversItsMessage()
        {
            string apiKey = _dash.Connect("bram@example.com", "bram-secret", "p-200");
            Assert.True(DashRestApi.RemoteLog("p-200", apiKey, "a \"quoted\"\n\tmulti-line message"));
            Assert.Contains("a \"quoted\"\n\tmulti-line message", File.ReadAllText(Path.Combine(_dash.Received, "p-200.log")));
        }
    }
}
