namespace Belvinia.Tools
{
    /// <summary>
    /// HTTP status codes the services tell apart among successful answers.
    /// </summary>
    public enum HTTPStatusCode
    {
        OK = 200,
        CREATED = 201,
        ACCEPTED = 202
    }
}
