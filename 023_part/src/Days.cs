/*
 * Converts a day count into minutes at construction, then prints the hour and minute constants and
 * the minute total for five days, and waits for input before exiting.
 */
using Microsoft.VisualBasic;

internal class Days
{
#region Fields
    public const int minutesPerHour = 60;
    public const int hoursPerDay = 24;
    public readonly int minutesPerDays;
#endregion
    public Days(int days)
    {
        // Checked arithmetic throws OverflowException rather than wrapping for large counts; for 5
        // days, 5*60*24 gives 7200.
        minutesPerDays = checked(days * minutesPerHour * hoursPerDay);
    }
    [System.STAThread]
    public static void Main()
    {
        System.Console.WriteLine("Hours Per Day={0}, Minutes Per Hour={1}, Minutes Per Day={2}", hoursPerDay,
            minutesPerHour, minutesPerHour * hoursPerDay);
        var d = new Days(5);
        System.Console.WriteLine("Number of minutes in 5 days={0}", d.minutesPerDays);
        System.Console.Write("Press Enter to close window...");
        // Blocks until input arrives, keeping the console window open.
        System.Console.Read();
    }
}
