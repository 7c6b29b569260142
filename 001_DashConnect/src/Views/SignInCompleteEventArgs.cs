using DashConnectShared;
using System;

namespace DashConnect.Views
{
    /// <summary>
    /// What DashSignInPanel hands to DashSettingsPanel when a sign-in ends.
    /// </summary>
    public class SignInCompleteEventArgs : EventArgs
    {
        public SignInCompleteEventArgs(bool isSuccess, RootLoginResponse loginResponse)
        {
            IsSuccess = isSuccess;
            LoginResponse = loginResponse;
        }

        public bool IsSuccess { get; }
        public RootLoginResponse LoginResponse { get; }
    }
}
