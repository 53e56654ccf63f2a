/*
 * Counts of total and unread inbox items.
 */
using UnityEngine;

public class InboxStatus
{
    public int totalCount { get; set; }

    public int unreadCount { get; set; }
}
