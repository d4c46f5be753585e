using System;
using System.Diagnostics;

public class LogMonitor {
    /// <summary>
    /// Matches EntryWrittenEventHandler, so it can be attached to EventLog.EntryWritten.
    /// </summary>
    public static void OnEntryWritten(object source, EntryWrittenEventArgs e) => Console.WriteLine("Written: " + e.Entry.Message);
    public LogMonitor() { }
}
