using DashApi;
using DashConnectShared;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DashConnect.Tests
{
    [CollectionDefinition("Dash API")]
    public class DashApiCollection : ICollectionFixture<DashApiFixture> { }

    /// <summary>
    /// Starts the Dash API stand-in on a free port and points DashRestApi at it, before any test
    /// of the collection touches DashRestApi.
    /// </summary>
    public class DashApiFixture : IDisposable
    {
        public DashApiServer Server { get; }
        public string Received { get; }

        public DashApiFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string address = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable("DASH_API_DOMAIN", address);
            Environment.SetEnvironmentVariable("DASH_WEBHOOK_DOMAIN", address);
            Received = NewFolder();
            Server = new DashApiServer(address + "/", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accounts.json"), Received);
            Server.Start();
        }

        /// <summary>
        /// Signs in, creates a key for the practice and stores practice and key as the programs do.
        /// </summary>
        public string Connect(string email, string password, string practiceId)
        {
            RootLoginResponse login = DashRestApi.AuthLogin(email, password, out _);
            string apiKey = DashRestApi.PutExactKey(practiceId, login.data.idToken, out _).data.apiKey;
            RegistryManager.SetPracticeID(practiceId);
            RegistryManager.SetPracticeName(login.data.practices.Find(p => p.practiceId == practiceId).name);
            RegistryManager.SetAPIKey(apiKey);
            return apiKey;
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "dash-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static bool WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(10))
                {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }
}
