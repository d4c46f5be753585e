using System;
using System.Diagnostics;
using System.Threading;

public class ProcessDemo {
    public static void Main(string[] args) {
        string programName = Environment.GetCommandLineArgs()[0];
        if (args.Length != 1) {
            Console.WriteLine("Usage: " + programName + " <executable>");
            return;
        }
        string exe = args[0];
        Process p = new Process();
        p.StartInfo.FileName = exe;
        p.Start();
        // Throws if the process has no graphical interface or message loop, so console targets
        // skip the wait and are ended below.
        try { p.WaitForInputIdle(); }
        catch (InvalidOperationException) { }
        Thread.Sleep(1000);
        // CloseMainWindow returns false when there is no main window or its message loop is not
        // running; only then is Kill used.
        if (!p.CloseMainWindow())
            p.Kill();
    }
}
