using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;

namespace DashConnectShared {
    public enum ConnectionStatus {
        Connected,
        Failed,
        NoInternet
    }
    public static class DashService {
        /// <summary>
        /// Same check as the overload below, for callers that do not need the loaded settings.
        /// </summary>
        public static ConnectionStatus CheckConnectionStatus() {
            DashConfiguration config;
            return CheckConnectionStatus(out config);
        }

        /// <summary>
        /// Returns Failed without any network call when the settings cannot be read; otherwise the
        /// result of the status request.
        /// </summary>
        public static ConnectionStatus CheckConnectionStatus(out DashConfiguration config) {
            config = RegistryManager.GetDashConfiguration();
            if (config == null) {
                return ConnectionStatus.Failed;
            }
            return DashRestApi.CheckConnectionStatus(config);
        }

        public static bool AreEmailAndPasswordValid(string email, string password) {
            return IsEmailValid(email) && IsPasswordValid(password);
        }

        private static bool IsEmailValid(string email) {
            // Check if the email is null or empty
            if (string.IsNullOrWhiteSpace(email)) {
                return false;
            }

            try {
                // Define the pattern for a valid email
                string pattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";

                // Use Regex.IsMatch to check if the email matches the pattern
                return Regex.IsMatch(email, pattern, RegexOptions.IgnoreCase);
            }
            catch (Exception) {
                return false;
            }
        }
        /// <summary>
        /// Any non-blank password is accepted; the service decides whether it is correct.
        /// </summary>
        private static bool IsPasswordValid(string password) {
            // Check if the password is null or empty
            if (string.IsNullOrWhiteSpace(password)) {
                return false;
            }
            return true;
        }
    }
}
