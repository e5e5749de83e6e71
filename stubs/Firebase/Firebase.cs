// Stand-in for the mobile backend SDK: the app handle and the push-token event (never raised here).
using System;

namespace Firebase
{
    /// <summary>The SDK's app handle.</summary>
    public sealed class FirebaseApp : IDisposable
    {
        private static FirebaseApp instance;

        public static FirebaseApp DefaultInstance => instance ??= new FirebaseApp();

        public void Dispose() => instance = null;
    }
}

namespace Firebase.Messaging
{
    /// <summary>Carries a push token.</summary>
    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; }
    }

    /// <summary>Push messaging.</summary>
    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
    }
}

namespace Firebase.Analytics
{
    /// <summary>Analytics (the game imports the namespace only).</summary>
    public static class FirebaseAnalytics
    {
    }
}
