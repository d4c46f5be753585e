extern alias App006;
extern alias App026;
extern alias App032;
using System;
using Xunit;

public class ConsoleProgramTests
{
    [Fact]
    public void Timer005PrintsHelloWorldOnEachTickUntilEnter()
    {
        using (var program = new RunningProgram("005_Timer.exe"))
        {
            Assert.True(program.WaitFor("Hello World!"), program.Output);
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
    public void App007ChecksStatusOnTheTimerUntilEnter()
    {
        using (var program = new RunningProgram("007_part.exe"))
        {
            Assert.True(program.WaitFor("Checking Status."), program.Output);
            program.PressEnter();
            Assert.True(program.WaitForExit());
        }
    }

    [Fact]
    public void Days023CountsMinutesAndOverflowsPastAnInt()
    {
        Assert.Contains("Number of minutes in 5 days=7200", RunningProgram.Capture(Days.Main));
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
        Assert.Throws<ArgumentOutOfRangeException>(() => bits[-1]);
        Assert.Throws<ArgumentOutOfRangeException>(() => bits[14] = true);
    }
}
