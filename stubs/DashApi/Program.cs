// Starts the Dash web service stand-in (DashApiServer); see the README.
using System;
using System.IO;
using System.Threading;

namespace DashApi
{
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: DashApi <address, e.g. http://localhost:5080/> <received folder>");
                Environment.Exit(1);
            }
            string accounts = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accounts.json");
            new DashApiServer(args[0], accounts, args[1]).Start();
            Console.WriteLine($"Dash API stand-in listening on {args[0]}, saving to {args[1]}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
