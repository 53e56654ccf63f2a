using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Server mail record; the times are JavaScript timestamps.
/// </summary>
public class MailEntity : ITitledMessage
{
    /// <summary>
    /// id in format:
    /// "_id": {
    ///    "$oid" : "..."
    /// }
    /// </summary>
    public IDictionary<string, object> _id
    {
        get;
        set;
    }

    /// <summary>
    /// Pulls the "$oid" string out of the nested id object; returns null if the key is missing or
    /// the value is not a string.
    /// </summary>
    public string GetID()
    {
        // need object otherwise this will be null
        object id = DictionaryExtensions.GetValueOrNull(this._id, "$oid");
        
        // The "as" cast yields null for non-string values instead of throwing.
        string idString = id as string;
        return idString;
    }

    /// <summary>
    /// registration date object
    /// </summary>
    public long registerTime { get; set; }

    /// <summary>
    /// Converts the JavaScript epoch value through JavaScriptDateConverter.
    /// </summary>
    public DateTime GetRegisterTime()
    {
        return JavaScriptDateConverter.Convert(registerTime);
    }

    public string GetTime()
    {
        // Returns the raw numeric timestamp as text, not a relative time as NewsItem.GetTime does.
        return registerTime.ToString();
    }

    /// <summary>
    /// literally just removes the message from the database not from the inbox, meant for deleting old mails
    /// </summary>
    public long expireTime { get; set; }

    public DateTime GetExpireTime()
    {
        return JavaScriptDateConverter.Convert(expireTime);
    }

    public string title { get; set; }

    public string GetTitle()
    {
        return this.title;
    }

    public string message { get; set; }

    public string GetMessageContent()
    {
        return this.message;
    }

    public string status { get; set; }

    public string mailType { get; set; }

    public bool read { get; set; }

    public bool claimed { get; set; }

    public bool deleted { get; set; }

    public string rewardID { get; set; }

    public string arenaLevel { get; set; }
}
