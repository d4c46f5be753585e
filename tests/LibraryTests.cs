/*
 * Tests the sample class libraries in-process: plain calls, the strong-name signature of one
 * assembly, an Explorer event source, a native DBServer that reads the SQL Server instance list
 * from the registry, and two remoting services reached through a local TCP channel.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Text;
using Microsoft.Win32;
using Xunit;

public class LibraryTests
{
    [Fact]
    public void SharedComponent002GivesItsInformation()
    {
        Assert.Equal("Information only trusted callers should get.", SecuritySamples.SharedComponent.GetInfo());
    }

    [Fact]
    public void HelloObj009GreetsTheWorldUntilANameIsSet()
    {
        var hello = new HelloWorld.HelloObj();
        Assert.Equal("Hello World!", hello.SayHello());
        hello.FirstName = "Ann";
        Assert.Equal("Hello Ann!", hello.SayHello());
    }

    [Fact]
    public void HowTo014IsSignedWithHowToSnk()
    {
        AssemblyName name = typeof(StrongName.Tester).Assembly.GetName();
        var key = new StrongNameKeyPair(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "HowTo.snk")));
        // The public key in HowTo.snk must equal the one in the assembly's name, which holds only
        // if the assembly was signed with that key pair.
        Assert.Equal(key.PublicKey, name.GetPublicKey());
        Assert.NotEmpty(name.GetPublicKeyToken());
    }

    [Fact]
    public void Test029ReturnsItsArrayThroughITest()
    {
        TestServer.ITest test = new TestServer.Test();
        Assert.Equal(new[] { "one", "two", "three" }, test.GetArray());
    }

    [Fact]
    public void TestClient016ShowsEachTitleChange()
    {
        var browser = new ExplorerLib.Explorer();
        browser.TitleChange += TestClient.Test.OnTitleChange;
        string output = RunningProgram.Capture(() => { browser.Navigate("http://localhost/a"); browser.Navigate("http://localhost/b"); });
        Assert.Equal("Title changes to http://localhost/a" + Environment.NewLine + "Title changes to http://localhost/b" + Environment.NewLine, output);
    }

    static unsafe int IsValidName(string name)
    {
        // The array gets a trailing NUL because IsValidName takes a pointer to a C-style string,
        // and fixed pins the array so the pointer stays valid for the whole call.
        fixed (byte* bytes = Encoding.ASCII.GetBytes(name + "\0"))
            return new Samples.DBServer().IsValidName((sbyte*)bytes);
    }

    [Fact]
    public void DBServer030CountsAndChecksTheInstalledInstances()
    {
        // Writes under HKEY_LOCAL_MACHINE, so the test needs rights to create that key; it deletes
        // the value again before the last checks.
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server"))
        {
            key.SetValue("InstalledInstances", new[] { "NetSDK", "Other" }, RegistryValueKind.MultiString);
            Assert.Equal(2, new Samples.DBServer().NumInstances());
            // "netsdk" counts as valid against the stored "NetSDK", so the test expects the name
            // check to ignore case.
            Assert.Equal(1, IsValidName("netsdk"));
            Assert.Equal(0, IsValidName("Unknown"));
            key.DeleteValue("InstalledInstances");
            Assert.Equal(0, new Samples.DBServer().NumInstances());
            Assert.Equal(0, IsValidName("NetSDK"));
        }
    }

    static T Remote<T>(string name)
    {
        // The channel named tcp is registered on port 8085 only once per process, because a second
        // registration under the same name would throw, and both remoting tests go through here.
        if (ChannelServices.GetChannel("tcp") == null)
            ChannelServices.RegisterChannel(new TcpChannel(8085), false);
        // SingleCall makes a new server object for each call made through the proxy.
        RemotingConfiguration.RegisterWellKnownServiceType(typeof(T), name, WellKnownObjectMode.SingleCall);
        var proxy = (T)Activator.GetObject(typeof(T), "tcp://localhost:8085/" + name);
        Assert.True(RemotingServices.IsTransparentProxy(proxy));
        return proxy;
    }

    [Fact]
    public void HelloService004GreetsThroughARemotingProxy()
    {
        Assert.Equal("Hi there Ann, you are using .NET Remoting", Remote<Hello.HelloService>("HelloService").ReturnGreeting("Ann"));
    }

    [Fact]
    public void HelloServer027WorksOnItsOwnCopyOfForwardMe()
    {
        var mine = new RemotingSamples.ForwardMe();
        RemotingSamples.ForwardMe returned = Remote<RemotingSamples.HelloServer>("HelloServer").HelloMethod(mine);
        Assert.Equal(7, returned.getValue());
        // The test expects ForwardMe to be sent as a copy: the returned object reads 7 while the
        // caller's own object still reads 1.
        Assert.Equal(1, mine.getValue());
    }
}
