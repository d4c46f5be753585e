using System;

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
}
