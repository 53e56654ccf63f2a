// Stand-in for the Unity GCM (Google Cloud Messaging) plugin, global class GCM. Push service: the
// callbacks are kept, Register registers nothing, so no registration id or message ever arrives.
using System;
using System.Collections.Generic;

public static class GCM
{
    static Action<string> errorCallback;
    static Action<Dictionary<string, object>> messageCallback;
    static Action<string> registeredCallback;
    static Action<string> unregisteredCallback;
    static Action<int> deleteMessagesCallback;

    public static bool IsInitialized { get; private set; }

    public static void Initialize() { IsInitialized = true; }

    public static void SetErrorCallback(Action<string> callback) { errorCallback = callback; }
    public static void SetMessageCallback(Action<Dictionary<string, object>> callback) { messageCallback = callback; }
    public static void SetRegisteredCallback(Action<string> callback) { registeredCallback = callback; }
    public static void SetUnregisteredCallback(Action<string> callback) { unregisteredCallback = callback; }
    public static void SetDeleteMessagesCallback(Action<int> callback) { deleteMessagesCallback = callback; }

    /// <summary>No push service is reached; nothing is registered and no callback runs.</summary>
    public static void Register(string[] senderIds) { }
}
