/*
 * Runs a five-second task on a thread-pool thread while the main thread keeps working, then blocks
 * until the task signals the event passed as its state.
 */
using System;
using System.Threading;

internal class App
{
    public static void MyAsyncOperation(Object state)
    {
        Console.WriteLine("WorkItem thread: Performing aynchronous operation.");
        Thread.Sleep(5000);
        ((AutoResetEvent)state).Set();
    }

    public static void Main()
    {
        // Starts unsignaled, so WaitOne blocks until the work item calls Set.
        AutoResetEvent asyncOpIsDone = new AutoResetEvent(false);
        ThreadPool.QueueUserWorkItem(new WaitCallback(MyAsyncOperation), asyncOpIsDone);
        Console.WriteLine("Main thread: Performing other operations.");
        asyncOpIsDone.WaitOne();
        Console.WriteLine("Main thread: Asynchronous operation has completed.");
    }


}
