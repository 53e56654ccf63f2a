// Stand-in for Firebase Cloud Messaging (Firebase.Messaging). No push service is reached: no token
// and no message is ever raised, so handlers attached by the game are simply kept.
using System;
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
        public FirebaseMessage Message { get; }
    }

    public class FirebaseMessage
    {
        public IDictionary<string, string> Data { get; set; }
        public byte[] RawData { get; set; }
        public FirebaseNotification Notification { get; set; }
    }

    public class FirebaseNotification
    {
        public string Title { get; set; }
    }
}
