namespace BestHTTP.SocketIO.Transports
{
    /// <summary>
    /// The internal states of the transport (IConnection) objects.
    /// </summary>
    public enum TransportStates
    {
        /// <summary>
        /// Values are explicit, so reordering members keeps their numbers.
        /// </summary>
        Connecting  = 0,
        Opening     = 1,
        Open        = 2,
        Closed      = 3,
        Paused      = 4
    }
}
