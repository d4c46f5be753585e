using System;
using System.Threading;

internal class App
{
    public App()
    {
    }

    /// <summary>
    /// Matches the TimerCallback signature; the state argument is never read.
    /// </summary>
    public static void CheckStatus(object state)
    {
        Console.WriteLine("Checking Status.");
    }

    public static void Main()
    {
        // The callback runs at once, then every two seconds until Enter.
        Timer timer = new Timer(new TimerCallback(CheckStatus), null, 0, 2000);
        Console.WriteLine("Press Enter to quit.");
        Console.ReadLine();
        timer.Dispose();
    }
}
