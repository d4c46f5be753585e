/*
 * Runs the QuickStart setup steps against a throwaway folder tree that the registry names as the
 * SDK install root, so the steps resolve their SDK, Samples and QuickStart folders from it. The
 * constructor builds the tree and the key before every test, and Dispose removes both afterwards,
 * so each test starts from the same state. Each test checks both the value a step returns and what
 * it changed on disk, in the registry or in the environment. Capture collects what a step logs, so
 * failure messages can be checked too.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Samples;
using Xunit;

/// <summary>001's setup steps against a .NET SDK folder of the test's own, named in the registry as an install would.</summary>
public class SetupTests : IDisposable
{
    const string FrameworkKey = @"SOFTWARE\Microsoft\.NETFramework";
    /// <summary>
    /// xUnit makes a new instance for every test, so each test gets its own GUID-named folder and
    /// none of them share files.
    /// </summary>
    readonly string sdk = Path.Combine(Path.GetTempPath(), "sdk-" + Guid.NewGuid().ToString("N"));

    public SetupTests()
    {
        Directory.CreateDirectory(Path.Combine(sdk, "Samples", "QuickStart"));
        Directory.CreateDirectory(Path.Combine(sdk, "Samples", "Setup"));
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(FrameworkKey))
            key.SetValue("sdkInstallRoot", sdk);
    }

    public void Dispose()
    {
        // The false argument lets Dispose succeed when a test has already deleted the key itself.
        Registry.LocalMachine.DeleteSubKeyTree(FrameworkKey, false);
        Directory.Delete(sdk, true);
    }

    [Fact]
    public void SwitchesRegKeyIsWrittenThenRemoved()
    {
        Assert.True(QuickStart.AddSwitchesRegKey());
        using (RegistryKey switches = Registry.LocalMachine.OpenSubKey(FrameworkKey + @"\Switches"))
        {
            // The four switch values are read in a fixed order and compared as boxed ints,
            // expected to be 1, 4, 1, 4.
            Assert.Equal(new object[] { 1, 4, 1, 4 }, new[] { "ABooleanSwitch", "ATraceSwitch", "TraceMethods", "Arithmetic" }
                .Select(name => switches.GetValue(name)));
        }
        Assert.True(QuickStart.DeleteSwitchesRegKey());
        Assert.Null(Registry.LocalMachine.OpenSubKey(FrameworkKey + @"\Switches"));

        // Once the whole framework key is gone, AddSwitchesRegKey must report failure instead of
        // succeeding.
        Registry.LocalMachine.DeleteSubKeyTree(FrameworkKey);
        Assert.False(QuickStart.AddSwitchesRegKey());
    }

    [Fact]
    public void SourceViewPointsTheWebConfigAtTheQuickStartDirectory()
    {
        string config = Path.Combine(sdk, "Samples", "QuickStart", "web.config");
        // The root value starts as a placeholder, and the step must replace it with the QuickStart
        // directory inside the existing sourceview section.
        File.WriteAllText(config, "<configuration><system.web><sourceview><add key=\"root\" value=\"x\" /></sourceview></system.web></configuration>");
        Assert.True(QuickStart.SourceView());
        Assert.Contains("value=\"" + QuickStart.QuickStartDirectory + "\"", File.ReadAllText(config));

        // A config with no sourceview section gives the step nothing to rewrite, and it returns
        // false.
        File.WriteAllText(config, "<configuration><system.web /></configuration>");
        Assert.False(QuickStart.SourceView());
    }

    [Fact]
    public void NetSamplePathIsSetMachineWideThenDeleted()
    {
        const string environment = @"SYSTEM\CurrentControlSet\Control\Session Manager\Environment";
        Assert.True(QuickStart.AddNetSamplePath());
        // The variable is set in this process as well as under the machine's environment key, and
        // both are checked.
        Assert.Equal(QuickStart.ShortSamplesDirectory, Environment.GetEnvironmentVariable("NetSamplePath"));
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(environment))
            Assert.Equal(QuickStart.ShortSamplesDirectory, key.GetValue("NetSamplePath"));

        Assert.True(QuickStart.DeleteNetSamplePath());
        // Deleting clears it in both places too.
        Assert.Null(Environment.GetEnvironmentVariable("NetSamplePath"));
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(environment))
            Assert.Null(key.GetValue("NetSamplePath"));
    }

    [Fact]
    public void SwapScaffoldingPageCopiesOverTheDestination()
    {
        string samples = Path.Combine(sdk, "Samples");
        File.WriteAllText(Path.Combine(samples, "new.htm"), "new");
        File.WriteAllText(Path.Combine(samples, "default.htm"), "old");
        Assert.True(QuickStart.SwapScaffoldingPage("new.htm", "default.htm"));
        Assert.Equal("new", File.ReadAllText(Path.Combine(samples, "default.htm")));
        // A missing source page makes the step return false rather than throw.
        Assert.False(QuickStart.SwapScaffoldingPage("missing.htm", "default.htm"));
    }

    [Fact]
    public void RunRegisterBatchRunsItWithTheSamplesDirectory()
    {
        string output = Path.Combine(sdk, "argument.txt");
        string batch = Path.Combine(sdk, "Samples", "Setup", "RegQS.bat");
        // The batch file is a shell script that records its first argument, so the test can see
        // which directory RunRegisterBatch passed to it.
        File.WriteAllText(batch, "#!/bin/sh\necho \"$1\" > " + output + "\n");
        System.Diagnostics.Process.Start("chmod", "+x " + batch).WaitForExit();
        Assert.Contains("QS_Register_Bat_Pass", RunningProgram.Capture(QuickStart.RunRegisterBatch));
        Assert.Equal(QuickStart.ShortSamplesDirectory, File.ReadAllText(output).Trim());
    }

    [Fact]
    public void SQLExistsLooksForTheNetSDKSetupKey()
    {
        const string setup = @"SOFTWARE\Microsoft\Microsoft SQL Server\NetSDK\Setup";
        // Deleted with false so the check starts with the key absent, whether or not it existed.
        Registry.LocalMachine.DeleteSubKeyTree(setup, false);
        // The message is compared exactly, including the trailing newline.
        Assert.Equal("SQL_Detect_Fail_0" + Environment.NewLine, RunningProgram.Capture(() => Assert.False(new DataBase("(local)").SQLExists())));
        Registry.LocalMachine.CreateSubKey(setup).Close();
        Assert.Equal("SQL_Detect_Pass" + Environment.NewLine, RunningProgram.Capture(() => Assert.True(new DataBase("(local)").SQLExists())));
        Registry.LocalMachine.DeleteSubKeyTree(setup);
    }

    [Fact]
    public void ShortDirectoriesThrowWithoutTheSdkKey()
    {
        // With the SDK key gone, none of the short-path getters has a root to resolve, so each one
        // throws.
        Registry.LocalMachine.DeleteSubKeyTree(FrameworkKey);
        string log = RunningProgram.Capture(() =>
        {
            Assert.ThrowsAny<Exception>(() => QuickStart.ShortSDKDirectory);
            Assert.ThrowsAny<Exception>(() => QuickStart.ShortSamplesDirectory);
            Assert.ThrowsAny<Exception>(() => QuickStart.ShortQuickStartDirectory);
            Assert.ThrowsAny<Exception>(() => QuickStart.ShortSetupDirectory);
        });
        // Only the last getter's log line is checked, and it names the failing property.
        Assert.Contains("SDK_Directory_Fail: ShortSetupDirectory", log);
    }
}
