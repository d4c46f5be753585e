/*
 * Runs console samples either as child processes driven through RunningProgram or by calling their
 * Main methods in-process and capturing what they print, then checks the printed lines and a few
 * types the samples define; the extern aliases tell apart sample assemblies that each declare a
 * class named App.
 */
extern alias App006;
extern alias App026;
extern alias App032;
using System;
using Xunit;

public class ConsoleProgramTests
{
    [Theory]
    [InlineData("005_Timer.exe", "Hello World!")]
    [InlineData("007_part.exe", "Checking Status.")]
    public void TimersTickUntilEnter(string exe, string tick)
    {
        using (var program = new RunningProgram(exe))
        {
            // Passing Output as the message shows what the program printed if the expected line
            // never appeared.
            Assert.True(program.WaitFor(tick), program.Output);
            program.PressEnter();
            Assert.True(program.WaitForExit());
        }
    }

    [Fact]
    public void App006ReceivesTheButtonsClick()
    {
        Assert.Equal("App object received the Click notification from the Button object." + Environment.NewLine,
            RunningProgram.Capture(App006::App.Main));
    }

    [Fact]
    public void Days023CountsMinutesAndOverflowsPastAnInt()
    {
        Assert.Contains("Number of minutes in 5 days=7200", RunningProgram.Capture(Days.Main));
        // 1491308 days times 1440 is 2,147,483,520, just under int.MaxValue of 2,147,483,647; one
        // more day gives 2,147,484,960, which the test expects to throw OverflowException.
        Assert.Equal(1491308 * 1440, new Days(1491308).minutesPerDays);
        Assert.Throws<OverflowException>(() => new Days(1491309));
    }

    [Fact]
    public void App026WaitsForTheWorkItemsSignal()
    {
        string output = RunningProgram.Capture(App026::App.Main);
        Assert.Contains("WorkItem thread: Performing aynchronous operation.", output);
        Assert.EndsWith("Main thread: Asynchronous operation has completed." + Environment.NewLine, output);
    }

    [Fact]
    public void App032TurnsBitsZeroToSixOnAndTheRestOff()
    {
        string output = RunningProgram.Capture(App032::App.Main);
        for (int bit = 0; bit <= 13; bit++)
            Assert.Contains(string.Format("Bit {0} is {1}" + Environment.NewLine, bit, bit < 7 ? "On" : "Off"), output);
    }

    [Fact]
    public void BitArray032RejectsBitsOutsideItsRange()
    {
        var bits = new App032::BitArray(14);
        // A BitArray of 14 accepts only indexes 0 to 13, so -1 on a read and 14 on a write must
        // both throw.
        Assert.Throws<ArgumentOutOfRangeException>(() => bits[-1]);
        Assert.Throws<ArgumentOutOfRangeException>(() => bits[14] = true);
    }
}
