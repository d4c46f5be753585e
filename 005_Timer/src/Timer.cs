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

        public static void Main()
        {
            // System.Timers.Timer raises Elapsed on a pool thread once a second until Enter.
            System.Timers.Timer aTimer = new System.Timers.Timer(1000);
            aTimer.Elapsed += OnTimer;
            aTimer.Start();
            Console.WriteLine("Press Enter to quit the sample.");
            Console.ReadLine();
        }
    }
}
