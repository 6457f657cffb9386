/*
 * Lists four message status values with fixed integers zero to three.
 */
namespace Belvinia.Entities
{
    public enum MessageStatus
    {
        New = 0,
        Delivered = 1,
        Seen = 2,
        Read = 3
    }
}
