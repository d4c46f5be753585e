/*
 * Starts the program named by the single command-line argument, waits for it to idle plus one
 * second, then asks its main window to close, killing it if that request fails.
 */
using System;

namespace ProcessDemo
{
    [Microsoft.VisualBasic.CompilerServices.StandardModuleAttribute]
    internal sealed class ProcessDemo
    {
        [STAThread]
        public static void Main()
        {
            string sProcessFilename, sExecutable;
            var commandLineArgs = Environment.GetCommandLineArgs();
            sProcessFilename = commandLineArgs[0];
            // Index 0 is this program's own path, so exactly one user argument is needed;
            // otherwise only the usage line prints.
            if (commandLineArgs.Length != 2)
                Console.WriteLine("Usage: " + sProcessFilename + " <executable>");
            else
            {
                sExecutable = commandLineArgs[1];
                var oProcess = new System.Diagnostics.Process();
                oProcess.StartInfo.FileName = sExecutable;
                oProcess.Start();
                // WaitForInputIdle throws for a process without a message loop, such as a
                // console program, which then skips the wait and is ended below.
                try
                {
                    oProcess.WaitForInputIdle();
                }
                catch (InvalidOperationException)
                {
                }
                System.Threading.Thread.Sleep(1000);
                // False means no close message went out, as for a process without a main window,
                // so it is killed.
                if (!oProcess.CloseMainWindow())
                    oProcess.Kill();
            }
        }
    }
}
