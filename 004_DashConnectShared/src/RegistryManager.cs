/*
 * Reads and writes the practice settings as string values under one HKEY_LOCAL_MACHINE subkey.
 * Reads never throw: a missing subkey or value gives an empty string. Writes create the subkey if
 * needed and rethrow failures wrapped with the value name. MaskApiKey turns a key into a
 * fixed-shape string for display.
 */
using Microsoft.Win32;
using System;

namespace DashConnectShared {
    public static class RegistryManager {
        private const string RegistryBasePath = @"Software\FenvoMex\Dash Connect";
        private const string PracticeIDKey = "DashPracticeID";
        private const string PracticeNameKey = "DashPracticeName";
        private const string APIKeyKey = "DashAPIKey";
        private const string ExactReportsPathKey = "ExactReportsPath";

        /// <summary>
        /// Missing values come back as empty strings inside a non-null configuration rather than
        /// making the result null.
        /// </summary>
        public static DashConfiguration GetDashConfiguration() {
            try {
                return new DashConfiguration {
                    PracticeId = GetPracticeID(),
                    PracticeName = GetPracticeName(),
                    ApiKey = GetAPIKey()
                };
            }
            catch (Exception) {
                return null;
            }
        }

        public static string GetExactReportFolderPath() {
            return GetRegistryString(ExactReportsPathKey);
        }

        public static void SetFolderPath(string path) {
            SetRegistryString(ExactReportsPathKey, path);
        }

        public static string GetPracticeID() {
            return GetRegistryString(PracticeIDKey);
        }

        public static void SetPracticeID(string practiceId) {
            SetRegistryString(PracticeIDKey, practiceId);
        }

        public static string GetPracticeName() {
            return GetRegistryString(PracticeNameKey);
        }

        public static void SetPracticeName(string practiceName) {
            SetRegistryString(PracticeNameKey, practiceName);
        }

        public static string GetAPIKey() {
            return GetRegistryString(APIKeyKey);
        }

        public static void SetAPIKey(string apiKey) {
            SetRegistryString(APIKeyKey, apiKey);
        }

        /// <summary>
        /// Opens the subkey read-only. A value stored as a non-string type, such as a DWORD, yields
        /// null through the as cast instead of an empty string.
        /// </summary>
        public static string GetRegistryString(string key) {
            try {
                using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(RegistryBasePath))
                {
                    if (registryKey == null)
                    {
                        return string.Empty;
                    }
                    return registryKey.GetValue(key, string.Empty) as string;
                }
            }
            catch {
                return string.Empty;
            }
        }

        private static void SetRegistryString(string key, string value) {
            try {
                // CreateSubKey opens the subkey or creates it. Writing under HKLM needs write
                // access to it, and any failure surfaces through the wrapped exception.
                using (RegistryKey registryKey = Registry.LocalMachine.CreateSubKey(RegistryBasePath)) {
                    if (registryKey != null) {
                        registryKey.SetValue(key, value, RegistryValueKind.String);
                    }
                }
            }
            catch (Exception e) {
                throw new Exception($"Failed to set {key} in registry.", e);
            }
        }

        /// <summary>
        /// Keys of 8 characters or fewer, or empty, become eight asterisks. Longer keys always give
        /// 32 characters: "abcd1234efgh" becomes "abcd" plus 24 asterisks plus "efgh", hiding the
        /// true length.
        /// </summary>
        public static string MaskApiKey(string apiKey) {
            if (string.IsNullOrEmpty(apiKey) || apiKey.Length <= 8) {
                return "********";
            }
            string firstFour = apiKey.Substring(0, 4);
            string lastFour = apiKey.Substring(apiKey.Length - 4, 4);
            string middle = new string('*', 24);
            return firstFour + middle + lastFour;
        }
    }
}
