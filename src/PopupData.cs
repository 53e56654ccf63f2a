using System;

/// <summary>
/// A message popup: header, body, an optional cancel button, and a callback that gets true on
/// confirm (may be null).
/// </summary>
public class PopupData
{
    public bool bCancel;
    public string headerText;
    public string bodyText;
    public Action<bool> callback;
}
