using DashConnectShared;
using System;

namespace ConnectExample
{
    /// <summary>
    /// Does from the command line what the settings program does: signs in, creates a key for the
    /// first practice, stores it and checks the connection.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: ConnectExample <email> <password> [reportsFolder]");
                return 1;
            }
            if (!DashService.AreEmailAndPasswordValid(args[0], args[1]))
            {
                Console.WriteLine("The email or password is not valid.");
                return 1;
            }

            RootLoginResponse login = DashRestApi.AuthLogin(args[0], args[1], out string error);
            if (login == null)
            {
                Console.WriteLine(error);
                return 1;
            }
            Console.WriteLine($"Signed in as {login.data.firstName} {login.data.lastName}. Practices:");
            foreach (PracticeInfo practice in login.data.practices)
            {
                Console.WriteLine($"  {practice.practiceId}  {practice.name}  ({practice.role})");
            }

            PracticeInfo first = login.data.practices[0];
            ExactKeyResponse key = DashRestApi.PutExactKey(first.practiceId, login.data.idToken, out error);
            if (key == null)
            {
                Console.WriteLine(error);
                return 1;
            }
            RegistryManager.SetPracticeID(key.data.practiceId);
            RegistryManager.SetPracticeName(first.name);
            RegistryManager.SetAPIKey(key.data.apiKey);
            if (args.Length > 2)
            {
                RegistryManager.SetFolderPath(args[2]);
            }

            Console.WriteLine($"API key for {first.name}: {RegistryManager.MaskApiKey(key.data.apiKey)}");
            Console.WriteLine($"Connection status: {DashService.CheckConnectionStatus()}");
            return 0;
        }
    }
}
