/*
 * Groups small enums for account roles, application member roles, push providers and server
 * instance types, each with explicit integer values.
 */
namespace Belvinia
{
    public enum AccountRoles
    {
        standard = 0,
        platform_admin = 1
    }

    public enum AppicationMemberRoles
    {
        developer = 0,
        application_admin = 1
    }

    public enum PushProvider
    {
        GCM = 0,
        ADM = 1,
        C2DM = 2,
        APNS = 3
    }

    public enum ServerInstanceTypes
    {
        test = 0,
        staging = 1,
        production = 2
    }
}
