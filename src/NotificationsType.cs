/*
 * Notification categories, including a test entry, numbered 0 to 6.
 */
using UnityEngine;

public enum NotificationsType
{
    energy,
    pvpeenergy,
    newplayer,
    tournew,
    tourround,
    tourfinal,
    test
}
