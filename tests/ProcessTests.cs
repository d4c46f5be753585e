/*
 * Starts each sample executable as its own process through RunningProgram and checks it from the
 * outside. The checks connect to the port it serves, read the message queues it writes to, watch
 * its printed output, or look for a process it was handed. Most asserts pass the program's Output
 * as their message, so a failed check shows what the program printed. Each using block disposes
 * the RunningProgram when its test ends.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Messaging;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

public class ProcessTests
{
    [Theory]
    [InlineData("010_part.exe")]
    [InlineData("DateTimeServer.exe")]
    public void DateTimeServer010AnswersPort13WithTheDateAndTime(string exe)
    {
        using (var server = new RunningProgram(exe))
        {
            // The client connects only after the server reports that it is waiting, so the
            // connection does not race the server's startup.
            Assert.True(server.WaitFor("Waiting for clients to connect"), server.Output);
            string answer;
            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, 13);
                // ReadToEnd returns when the server closes the stream, so the answer is the whole
                // reply: two-digit month and day, a four-digit year, then hh:mm:ss.
                answer = new StreamReader(client.GetStream(), Encoding.ASCII).ReadToEnd();
            }
            Assert.Matches(@"^\d\d/\d\d/\d{4} \d\d:\d\d:\d\d$", answer);
            // The server prints the exact text it sent, so its log line must match what the client
            // read.
            Assert.True(server.WaitFor("Sent " + answer));
        }
    }

    /// <summary>
    /// The formatter decides how Receive turns a message body back into an object, so it must match
    /// the one the program sent with.
    /// </summary>
    static MessageQueue Queue(string path, IMessageFormatter formatter)
    {
        return new MessageQueue(path) { Formatter = formatter };
    }

    [Fact]
    public void MQSend011SendsItsArgumentToTheNamedQueue()
    {
        // XmlMessageFormatter needs the target types listed up front to rebuild the body.
        var queue = Queue(@".\MQSendTest", new XmlMessageFormatter(new[] { typeof(string) }));
        using (var program = new RunningProgram("011_part.exe", "MQSendTest \"hello queue\""))
            Assert.Equal("hello queue", queue.Receive(TimeSpan.FromSeconds(30)).Body);
    }

    [Theory]
    [InlineData("011_part.exe", "<queue> <message>")]
    [InlineData("017_ProcessDemo.exe", "<executable>")]
    [InlineData("ProcessDemo.exe", "<executable>")]
    public void WrongArgumentCountPrintsTheUsageLine(string exe, string arguments)
    {
        // Started with no arguments, each program must print its usage line naming its own
        // executable and the arguments it expects.
        using (var program = new RunningProgram(exe))
            Assert.True(program.WaitFor("Usage: ") && program.WaitFor(exe + " " + arguments), program.Output);
    }

    [Fact]
    public void Formatters013SendsTheOrderAsXmlAndBinaryThenFailsOnActiveX()
    {
        // The program sends the same order twice, as XML first and then in binary, and the reads
        // below follow that order.
        var queue = Queue(@".\FormattersSample", new XmlMessageFormatter(new[] { typeof(Order) }));
        using (var program = new RunningProgram("013_part.exe"))
        {
            var order = (Order)queue.Receive(TimeSpan.FromSeconds(30)).Body;
            Assert.Equal(102, order.OrderId);
            Assert.Equal("MS Visual Studio 7", order.ItemDescription);
            // The second message was written by the binary formatter, so the queue's formatter is
            // swapped before it is read.
            queue.Formatter = new BinaryMessageFormatter();
            order = (Order)queue.Receive(TimeSpan.FromSeconds(30)).Body;
            Assert.Equal(102, order.OrderId);
            Assert.Equal("MS Visual Studio 7", order.ItemDescription);
            // After both sends, the program's last formatting step throws, and the test finds that
            // exception in its output.
            Assert.True(program.WaitFor("System.NotImplementedException"), program.Output);
        }
    }

    [Fact]
    public void SendObject024SendsTheCustomer()
    {
        var queue = Queue(@".\MQSendSample", new XmlMessageFormatter(new[] { typeof(Customer) }));
        using (var program = new RunningProgram("024_part.exe"))
        {
            var customer = (Customer)queue.Receive(TimeSpan.FromSeconds(30)).Body;
            Assert.Equal("NicolausCopernicus", customer.FullName);
        }
    }

    [Theory]
    [InlineData("017_ProcessDemo.exe")]
    [InlineData("ProcessDemo.exe")]
    public void ProcessDemo017EndsTheProgramItStarted(string exe)
    {
        // The script writes its own process id to pidFile and then execs sleep, so that id stays
        // the id of the sleeping process the demo starts.
        string pidFile = Path.GetTempFileName(), script = pidFile + ".sh";
        File.WriteAllText(script, "#!/bin/sh\necho $$ > " + pidFile + "\nexec sleep 60\n");
        // The demo runs the script directly, which needs the execute bit.
        Process.Start("chmod", "+x " + script).WaitForExit();
        using (var program = new RunningProgram(exe, script))
            Assert.True(program.WaitForExit(), program.Output);
        string pid = File.ReadAllText(pidFile).Trim();
        // Polls /proc for up to 50 × 100 ms = 5 seconds, since an ended process can take a moment
        // to disappear.
        for (int i = 0; i < 50 && Directory.Exists("/proc/" + pid); i++)
            Thread.Sleep(100);
        Assert.False(Directory.Exists("/proc/" + pid));
    }

    [Theory]
    [InlineData("022_LogMonitor.exe")]
    [InlineData("LogMonitor.exe")]
    public void LogMonitor022ShowsEachEntryWritten(string exe)
    {
        // The event log store goes in the temp folder and is set both here and for the started
        // program, so WriteEntry below and the monitor use the same store.
        string log = "local:" + Path.Combine(Path.GetTempPath(), "eventlog-tests");
        Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", log);
        using (var program = new RunningProgram(exe, "", "MONO_EVENTLOG_TYPE", log))
        {
            Assert.True(program.WaitFor("Press Enter"), program.Output);
            string message = "entry for " + exe;
            EventLog.WriteEntry("Application", message);
            Assert.True(program.WaitFor("Written: " + message), program.Output);
            // Enter is what ends the monitor, and the test then checks that it exits.
            program.PressEnter();
            Assert.True(program.WaitForExit());
        }
    }
}
