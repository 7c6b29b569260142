/*
 * Blocking HTTP calls to two hosts: the API domain for login and key creation, and the webhook
 * domain for status checks, remote logging and report upload. Each method creates and disposes its
 * own HttpClient and waits on .Result. Failures never escape as exceptions: they become an enum
 * value, false, or null plus an error message. Webhook calls use a bearer API key and put the
 * practice id into the path. Only AuthLogin and PutExactKey read response bodies, parsing them
 * into the DTO types.
 */
using DashConnectShared.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;

namespace DashConnectShared {
    public static class DashRestApi {
        /// <summary>
        /// Environment variables are read once, when the class is first used, so changing one later
        /// has no effect in the running process.
        /// </summary>
        private static readonly string BASE_API_DOMAIN = Environment.GetEnvironmentVariable("DASH_API_DOMAIN") ?? "https://api.service.example";
        private static readonly string BASE_WEBHOOK_DOMAIN = Environment.GetEnvironmentVariable("DASH_WEBHOOK_DOMAIN") ?? "https://webhook.service.example";
        private static readonly string AUTH_LOGIN_PATH = "/v1/auth/login";
        /// <summary>
        /// {0} takes the practice id: "p1" gives "/p1/v1/auth/keys/exact".
        /// </summary>
        private static readonly string EXACT_KEYS_PATH_FORMAT = "/{0}/v1/auth/keys/exact";
        private static readonly string EXACT_PATH_FORMAT = "/{0}/v1/exact";
        private static readonly string EXACT_STATUS_PATH_FORMAT = "/{0}/v1/exact/status";
        private static readonly string EXACT_LOG_PATH_FORMAT = "/{0}/v1/exact/log";

        /// <summary>
        /// Success status gives Connected and any other status gives Failed. Any exception gives
        /// NoInternet, whatever its cause, including a null config.
        /// </summary>
        public static ConnectionStatus CheckConnectionStatus(DashConfiguration config) {
            try {
                using (HttpClient httpClient = new HttpClient()) {
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", config.ApiKey);

                    string exactPath = string.Format(EXACT_STATUS_PATH_FORMAT, config.PracticeId);
                    string url = BASE_WEBHOOK_DOMAIN + exactPath;

                    // ServicePointManager is static, so this protocol setting applies process-wide
                    // rather than to this client alone.
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    // .Result blocks the caller; a failed task throws an AggregateException, which
                    // the catch below still handles.
                    HttpResponseMessage response = httpClient.GetAsync(url).Result;
                    if (response.IsSuccessStatusCode) {
                        return ConnectionStatus.Connected;
                    }
                    else {
                        return ConnectionStatus.Failed;
                    }
                }
            }
            catch (Exception) {
                return ConnectionStatus.NoInternet;
            }
        }

        /// <summary>
        /// Uses the same status endpoint as CheckConnectionStatus. A non-success status returns
        /// false but leaves errorMessage null; only an exception sets it.
        /// </summary>
        public static bool CheckExactStatus(string practiceId, string apiKey, out string errorMessage) {
            errorMessage = null;
            try {
                using (HttpClient httpClient = new HttpClient()) {
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);

                    string exactPath = string.Format(EXACT_STATUS_PATH_FORMAT, practiceId);
                    string url = BASE_WEBHOOK_DOMAIN + exactPath;

                    HttpResponseMessage response = httpClient.GetAsync(url).Result;
                    if (response.IsSuccessStatusCode) {
                        return true;
                    }
                    else {
                        return false;
                    }
                }
            }
            catch (Exception) {
                errorMessage = "No internet connection";
                return false;
            }
        }

        /// <summary>
        /// Posts {"message": ...} to the log endpoint. Returns false on a non-success status or any
        /// exception, including a null message, because escaping null throws.
        /// </summary>
        public static bool RemoteLog(string practiceId, string apiKey, string message) {
            try {
                using (HttpClient httpClient = new HttpClient()) {
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);

                    string exactLogPath = string.Format(EXACT_LOG_PATH_FORMAT, practiceId);
                    string url = BASE_WEBHOOK_DOMAIN + exactLogPath;

                    // Build a minimal JSON body with the message
                    StringContent minimalJson = new StringContent("{ \"message\": \"" + EscapeForJson(message) + "\" }", Encoding.UTF8, "application/json");

                    // Send the POST request
                    HttpResponseMessage response = httpClient.PostAsync(url, minimalJson).Result;
                    if (response.IsSuccessStatusCode) {
                        return true;
                    }
                    else {
                        return false;
                    }
                }
            }
            catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Each path becomes one text/csv multipart part. A file that can't be read throws before
        /// any request is sent and lands in the outer catch. An empty list posts an empty form.
        /// </summary>
        public static bool UploadExactReports(string practiceId, string apiKey, List<string> filePaths) {
            try {
                using (HttpClient httpClient = new HttpClient()) {
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);

                    string apiUploadPath = string.Format(EXACT_PATH_FORMAT, practiceId);
                    string url = BASE_WEBHOOK_DOMAIN + apiUploadPath;

                    // Build a form with CSV files
                    using (var form = new MultipartFormDataContent()) {
                        int index = 0;
                        foreach (string filePath in filePaths) {
                            // Read file contents and set appropriate content type
                            ByteArrayContent fileContent = new ByteArrayContent(File.ReadAllBytes(filePath));
                            fileContent.Headers.ContentType = new MediaTypeHeaderValue("text/csv");
                            // Postfix increment: parts are named file0, file1, and so on, each
                            // carrying the file's own name.
                            form.Add(fileContent, "file" + index++, Path.GetFileName(filePath));
                        }

                        // Send the POST request
                        try {
                            HttpResponseMessage response = httpClient.PostAsync(url, form).Result;
                            if (response.IsSuccessStatusCode) {
                                return true;
                            }
                            else {
                                return false;
                            }
                        }
                        catch (Exception) {
                            return false;
                        }
                    }
                }
            }
            catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// On success returns the parsed response with errorMessage null. Otherwise returns null
        /// with errorMessage set. Null credentials are sent as empty strings.
        /// </summary>
        public static RootLoginResponse AuthLogin(string username, string password, out string errorMessage) {
            errorMessage = null;
            try {
                using (HttpClient httpClient = new HttpClient()) {
                    string url = BASE_API_DOMAIN + AUTH_LOGIN_PATH;
                    // In the verbatim string, doubled quotes produce single quotes. The escaped
                    // values keep a quote or backslash in a password from breaking the JSON.
                    StringContent content = new StringContent(@"{
                        ""email"": """ + EscapeForJson(username ?? string.Empty) + @""",
                        ""password"": """ + EscapeForJson(password ?? string.Empty) + @"""
                    }", Encoding.UTF8, "application/json");
                    HttpResponseMessage response = httpClient.PostAsync(url, content).Result;
                    if (response.IsSuccessStatusCode) {
                        string responseAsJson = response.Content.ReadAsStringAsync().Result;
                        return DeserializeRootLogin(responseAsJson);
                    }
                    else {
                        // Every non-success status, server errors included, is reported as wrong
                        // credentials.
                        errorMessage = "Incorrect email or password. Try again.";
                    }
                }
            }
            catch (Exception e) {
                // Covers network failures and JSON that DeserializeRootLogin cannot parse.
                errorMessage = "Error: " + e.Message;
            }
            return null;
        }

        /// <summary>
        /// Sends a PUT to the practice's key path and parses the reply into ExactKeyResponse. On a
        /// non-success status or exception it returns null, and the message includes the status
        /// code when one was received.
        /// </summary>
        public static ExactKeyResponse PutExactKey(string practiceId, string idToken, out string errorMessage) {
            errorMessage = null;
            try {
                string securedPath = string.Format(EXACT_KEYS_PATH_FORMAT, practiceId);
                string url = BASE_API_DOMAIN + securedPath;

                using (HttpClient httpClient = new HttpClient()) {
                    // Attach Authorization: Bearer IDTOKEN
                    if (!string.IsNullOrEmpty(idToken)) {
                        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", idToken);
                    }

                    // Build a PUT request
                    var request = new HttpRequestMessage(new HttpMethod("PUT"), url) {
                        Content = new StringContent("", Encoding.UTF8, "application/json")
                    };

                    // Send PUT request
                    HttpResponseMessage response = httpClient.SendAsync(request).Result;
                    if (response.IsSuccessStatusCode) {
                        string responseAsJson = response.Content.ReadAsStringAsync().Result;
                        return DeserializeExactKeyResponse(responseAsJson);
                    }
                    else {
                        errorMessage = $"Failed to create new API Key. StatusCode={response.StatusCode}";
                    }
                }
            }
            catch (Exception e) {
                errorMessage = "Error creating new API key: " + e.Message;
            }
            return null;
        }

        /// <summary>
        /// Order matters: backslashes are doubled first so the backslashes added for quotes are not
        /// doubled again; control characters, such as newlines and tabs, become \u escapes.
        /// </summary>
        private static string EscapeForJson(string s) {
            return Regex.Replace(s.Replace("\\", "\\\\").Replace("\"", "\\\""), @"[\x00-\x1f]", m => "\\u" + ((int)m.Value[0]).ToString("x4"));
        }

        /// <summary>
        /// Matches JSON keys to property names case-sensitively; absent keys leave properties null.
        /// Malformed JSON throws into the caller's catch.
        /// </summary>
        private static RootLoginResponse DeserializeRootLogin(string json) {
            var serializer = new DataContractJsonSerializer(typeof(RootLoginResponse));
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json))) {
                return (RootLoginResponse)serializer.ReadObject(ms);
            }
        }

        /// <summary>
        /// Same as DeserializeRootLogin, for the key response shape.
        /// </summary>
        private static ExactKeyResponse DeserializeExactKeyResponse(string json) {
            var serializer = new DataContractJsonSerializer(typeof(ExactKeyResponse));
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json))) {
                return (ExactKeyResponse)serializer.ReadObject(ms);
            }
        }
    }
}
