/*
 * Starts a program as a child process with every standard stream redirected and gathers its
 * standard output and error into one buffer. A test can then poll that buffer, send Enter and wait
 * for the exit. Capture instead runs a Main inside this process by swapping Console's streams,
 * which are process-wide, so test parallelization is turned off.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A part's program started as its own process (Mono runs the .exe), with what it prints collected
/// and its standard input open; killed on Dispose if it still runs.
/// </summary>
public sealed class RunningProgram : IDisposable
{
    readonly StringBuilder output = new StringBuilder();
    public readonly Process Process;

    public RunningProgram(string exe, string arguments = "", string variable = null, string value = null)
    {
        var info = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe), arguments)
        {
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        if (variable != null)
            info.EnvironmentVariables[variable] = value;
        Process = new Process { StartInfo = info };
        // Both handlers run on reader threads, hence the lock, and lines from the two streams
        // interleave in the order they arrive.
        Process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        Process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        Process.Start();
        Process.BeginOutputReadLine();
        Process.BeginErrorReadLine();
    }

    public string Output { get { lock (output) return output.ToString(); } }

    public bool WaitFor(string text, int seconds = 30)
    {
        // Polls every 100 ms, so the default 30 seconds gives about 300 checks before it returns
        // false.
        for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(100))
            if (Output.Contains(text))
                return true;
        return false;
    }

    public void PressEnter() => Process.StandardInput.WriteLine();

    public bool WaitForExit(int seconds = 30) => Process.WaitForExit(seconds * 1000);

    public void Dispose()
    {
        // Kill on a process that exits right after the HasExited check throws
        // InvalidOperationException, which is ignored.
        try { if (!Process.HasExited) Process.Kill(); }
        catch (InvalidOperationException) { }
    }

    /// <summary>Runs an in-process Main with the given standard input and returns what it printed.</summary>
    public static string Capture(Action main, string input = "\n")
    {
        TextWriter oldOut = Console.Out;
        TextReader oldIn = Console.In;
        var writer = new StringWriter();
        Console.SetOut(writer);
        Console.SetIn(new StringReader(input));
        // The finally restores the console even when main throws.
        try { main(); }
        finally { Console.SetOut(oldOut); Console.SetIn(oldIn); }
        return writer.ToString();
    }
}
