namespace ZENMETRA.Common.Types.Trace
{
    /// <summary>
    /// Ascending verbosity: a level traces its own messages and those of every lower level.
    /// </summary>
    internal enum NTraceLevel
    {
        Fatal,
        Error,
        Warning,
        Info,
        Verbose
    }
}
