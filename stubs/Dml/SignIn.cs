// Stands in for the maker's sign-in libraries (Dml.AppleId, Dml.LineLogin, Dml.Login): Apple and Line
// sign-in are unsupported here, and every sign-in answers that no account is available here.
using System;

namespace Dml
{
    public static class AppleId
    {
        public static bool IsSupport() => false;
    }

    public static class LineLogin
    {
        public static bool IsSupport() => false;
    }
}

namespace Dml.Login
{
    public enum AuthenticatorType { AppleID, Line, GameIndy, GooleID }

    public static class Authenticator
    {
        public const string NoAccount = "no account is available here";

        /// <summary>Signs in with the service: onSuccess(userId, token), onCancel, or onError(message).</summary>
        public static void Login(AuthenticatorType type, Action<string, string> onSuccess, Action onCancel, Action<string> onError)
        {
            onError?.Invoke(NoAccount);
        }
    }
}
