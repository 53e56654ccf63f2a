using UnityEngine;

/// <summary>
/// quick solution wrapper for non unit specific values of player that need to be saved on the server
/// but do not get persistent on the client e.g. handID
/// </summary>
class ServerUserData
{
    /// <summary>
    /// Saved on the server only.
    /// </summary>
    public int handID { get; set; }
}
