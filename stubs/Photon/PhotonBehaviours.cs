// Stand-ins for PUN classic's Photon.MonoBehaviour, Photon.PunBehaviour, PhotonView and RPC types.
// The Photon cloud is a game's server; this is a plain in-process stand-in: an RPC is delivered
// only to the [PunRPC] methods on the view's own object, since no other client exists.
using System;
using System.Reflection;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView _photonView;

        /// <summary>The PhotonView on this object, or null if it has none.</summary>
        public PhotonView photonView
        {
            get
            {
                if (_photonView == null) _photonView = GetComponent<PhotonView>();
                return _photonView;
            }
        }
    }

    /// <summary>
    /// PUN's callbacks, empty here; the room service sends them by name to every object of the scene.
    /// </summary>
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
    All
}

/// <summary>Only a type here: PUN serializes views only while others are in the room.</summary>
public class PhotonStream
{
}

public struct PhotonMessageInfo
{
}

public class PhotonView : Photon.MonoBehaviour
{
    public int viewID { get; set; }

    /// <summary>
    /// Runs the [PunRPC] methods named methodName on this object's components at once, converting
    /// the arguments to the parameter types (numbers and enums). Like PUN, it refuses while not
    /// connected.
    /// </summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!PhotonNetwork.connected)
        {
            UnityEngine.Debug.LogError("Cannot send RPC \"" + methodName + "\" when not connected.");
            return;
        }
        parameters = parameters ?? new object[0];
        bool found = false;
        foreach (var component in GetComponents<UnityEngine.MonoBehaviour>())
        {
            for (Type type = component.GetType(); type != null && type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType)
            {
                foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != methodName || !method.IsDefined(typeof(PunRPC), true)) continue;
                    object[] args = ConvertArguments(method.GetParameters(), parameters);
                    if (args == null) continue;
                    found = true;
                    method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
                }
            }
        }
        if (!found)
        {
            UnityEngine.Debug.LogError("PhotonView with ID " + viewID + ": no [PunRPC] method \"" + methodName + "\" takes " + parameters.Length + " argument(s).");
        }
    }

    private static object[] ConvertArguments(ParameterInfo[] parameterInfos, object[] values)
    {
        bool withInfo = parameterInfos.Length == values.Length + 1 && parameterInfos[values.Length].ParameterType == typeof(PhotonMessageInfo);
        if (parameterInfos.Length != values.Length && !withInfo) return null;
        var args = new object[parameterInfos.Length];
        for (int i = 0; i < values.Length; i++)
        {
            Type type = parameterInfos[i].ParameterType;
            object value = values[i];
            if (value == null || type.IsInstanceOfType(value))
            {
                args[i] = value;
            }
            else if (type.IsEnum)
            {
                args[i] = Enum.ToObject(type, Convert.ChangeType(value, Enum.GetUnderlyingType(type)));
            }
            else if (value is IConvertible)
            {
                args[i] = Convert.ChangeType(value, type);
            }
            else
            {
                return null;
            }
        }
        if (withInfo) args[values.Length] = new PhotonMessageInfo();
        return args;
    }
}
