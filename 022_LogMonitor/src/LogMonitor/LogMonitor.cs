/*
 * Watches the Application event log and prints each newly written entry's message to the console
 * until Enter is pressed.
 */
using System;
using Microsoft.VisualBasic.CompilerServices;
using System.Diagnostics;

namespace LogMonitor
{
    [StandardModule()]
    sealed class LogMonitor
    {
        public static void OnEntryWritten(object source, EntryWrittenEventArgs e)
        {
            Console.WriteLine("Written: " + e.Entry.Message);
        }

        public static void Main()
        {
            EventLog myLog = new EventLog("Application");
            myLog.EntryWritten += OnEntryWritten;
            // EntryWritten fires only while this is true.
            myLog.EnableRaisingEvents = true;
            Console.WriteLine("Press Enter to quit.");
            // Blocking here keeps the process alive to receive entries.
            Console.ReadLine();
        }
    }
}
