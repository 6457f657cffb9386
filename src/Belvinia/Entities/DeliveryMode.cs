/*
 * Lists three delivery modes with fixed integer values zero to two.
 */
namespace Belvinia.Entities
{
    public enum DeliveryMode
    {
        Message = 0,
        PushNotification = 1,
        Both = 2
    }
}
