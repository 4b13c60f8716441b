namespace JalviLia
{
    /// <summary>
    /// Severity of SessionData.logMsg.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error
    }
}
