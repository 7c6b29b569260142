// Stand-in for the WiX v3 Burn engine, which is a Windows host program and is not rebuilt here.
// Not the real engine: it answers the bundle version and records Detect, Plan, Apply and Quit, so
// that a bootstrapper application can be created and driven without Burn. Every other member is
// not called by this suite and throws.
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Collections.Generic;
using System.Text;

namespace BurnEngine
{
    public class BurnEngine : IBootstrapperEngine
    {
        private readonly Version _bundleVersion;
        private readonly List<string> _calls = new List<string>();

        public BurnEngine(Version bundleVersion)
        {
            _bundleVersion = bundleVersion;
        }

        /// <summary>
        /// The recorded calls in order, e.g. "Detect", "Plan Install", "Apply", "Quit 0".
        /// </summary>
        public List<string> Calls
        {
            get { lock (_calls) { return new List<string>(_calls); } }
        }

        public int GetVariableVersion(string wzVariable, out long pqwValue)
        {
            if (wzVariable != "WixBundleVersion")
            {
                pqwValue = 0;
                return unchecked((int)0x80070490); // E_NOTFOUND
            }
            pqwValue = Engine.VersionToLong(_bundleVersion);
            return 0;
        }

        public void Detect(IntPtr hwndParent) { Record("Detect"); }
        public void Plan(LaunchAction action) { Record("Plan " + action); }
        public void Apply(IntPtr hwndParent) { Record("Apply"); }
        public void Quit(int dwExitCode) { Record("Quit " + dwExitCode); }

        private void Record(string call)
        {
            lock (_calls)
            {
                _calls.Add(call);
            }
        }

        public void GetPackageCount(out int pcPackages) { throw new NotImplementedException(); }
        public int GetVariableNumeric(string wzVariable, out long pllValue) { throw new NotImplementedException(); }
        public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue) { throw new NotImplementedException(); }
        public void SetVariableNumeric(string wzVariable, long llValue) { throw new NotImplementedException(); }
        public void SetVariableString(string wzVariable, IntPtr wzValue) { throw new NotImplementedException(); }
        public void SetVariableVersion(string wzVariable, long qwValue) { throw new NotImplementedException(); }
        public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut) { throw new NotImplementedException(); }
        public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut) { throw new NotImplementedException(); }
        public void EvaluateCondition(string wzCondition, out bool pf) { throw new NotImplementedException(); }
        public void Log(LogLevel level, string wzMessage) { }
        public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult) { throw new NotImplementedException(); }
        public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult) { throw new NotImplementedException(); }
        public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash) { throw new NotImplementedException(); }
        public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath) { throw new NotImplementedException(); }
        public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword) { throw new NotImplementedException(); }
        public void CloseSplashScreen() { throw new NotImplementedException(); }
        public int Elevate(IntPtr hwndParent) { throw new NotImplementedException(); }
        public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout) { throw new NotImplementedException(); }
    }
}
