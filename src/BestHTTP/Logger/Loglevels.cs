namespace BestHTTP.Logger
{
    /// <summary>
    /// Enumeration to control the plugin's log level. Every log has a level, and if its lower than the active
    /// level then the message will not logged (plugin log only, your logs will always be passed to the callbacks).
    /// 
    /// The higher the level, the less detailed will be the log, and the higher chance are to be logged. E.g. if Loglevels is set to All, than everything will be logged
    /// to the active logging method (like console). But if its set to Error, than only Error and Exception levels will be logged.
    /// </summary>
    public enum Loglevels
    {
        /// <summary>
        /// Every log will be logged out.
        /// 
        /// <remarks>Note that this is a meta value, please use any of the other values beside None to control the Verbosity.</remarks>
        /// </summary>
        All = 0, 
        
        /// <summary>
        /// Informational logs contains detailed log messages about the internal state of the plugin. It is the most detailed log and the most chance to be logged.
        /// </summary>
        Information, 
        
        /// <summary>
        /// Warnings are less detailed than Informational logs, but it's not considered as an error, internaly but could lead to unwanted behavior.
        /// </summary>
        Warning, 
        
        /// <summary>
        /// Error logs point to problems during the plugin's internal state or any other error that could happen. These logs indicate the occurance of an error that has to be handled.
        /// </summary>
        Error, 
        
        /// <summary>
        /// Exceptions are the least detailed logs, these logs indicate the occurance of an Error or an unwanted state.
        /// </summary>
        Exception,
        
        /// <summary>
        /// Every log will be ignored.
        /// 
        /// <remarks>Note that this is a meta value, please use any of the other values beside None to control the Verbosity.</remarks>
        /// </summary>
        None
    }
}
