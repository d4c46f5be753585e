using System;
using Microsoft.VisualBasic.CompilerServices;
using System.Diagnostics;

namespace LogMonitor
{
    [StandardModule()]
    sealed class LogMonitor
    {
        /// <summary>
        /// Matches EntryWrittenEventHandler, so it can subscribe to EventLog.EntryWritten.
        /// </summary>
        public static void OnEntryWritten(object source, EntryWrittenEventArgs e)
        {
            Console.WriteLine("Written: " + e.Entry.Message);
        }
    }
}
