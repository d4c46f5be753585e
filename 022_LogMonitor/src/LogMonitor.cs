/*
 * Watches the local Application event log and prints each new entry's message to the console until
 * Enter is pressed.
 */
using System;
using System.Diagnostics;

public class LogMonitor {
    public static void OnEntryWritten(object source, EntryWrittenEventArgs e) => Console.WriteLine("Written: " + e.Entry.Message);
    public LogMonitor() { }

    public static void Main() {
        EventLog myLog = new EventLog("Application");
        myLog.EntryWritten += new EntryWrittenEventHandler(OnEntryWritten);
        // Without this, EntryWritten never fires.
        myLog.EnableRaisingEvents = true;
        Console.WriteLine("Press Enter to quit.");
        // Keeps the process alive so callbacks can arrive.
        Console.ReadLine();
    }
}
