using System;
using System.Timers;
using Microsoft.VisualBasic.CompilerServices;

namespace Timer
{
    /// <summary>
    /// StandardModule makes members callable without qualification, like a VB Module.
    /// </summary>
    [StandardModule]
    sealed class Timer
    {
        // appropriate event handler
        public static void OnTimer(object source, EventArgs e)
        {
            // Runs on every tick; no state, so repeated calls are harmless.
            Console.WriteLine("Hello World!");
        }
    }
}
