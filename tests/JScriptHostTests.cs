/*
 * Checks compiled JScript and VB samples. A fixture runs the host start script once, after which
 * tests fetch handler pages over HTTP and call the compiled service and HelloObj classes directly.
 * Other tests exercise the JScript engine's import scopes and the engine cache kept by types that
 * implement INeedEngine.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;
using Xunit;

/// <summary>Starts the ASP.NET host once, with the README's command.</summary>
public class Host
{
    public Host()
    {
        string root = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "Samples.slnx")))
            root = Path.GetDirectoryName(root.TrimEnd('/'));
        Process start = Process.Start("bash", Path.Combine(root, "host/start"));
        start.WaitForExit();
        Assert.Equal(0, start.ExitCode);
    }
}

/// <summary>
/// xUnit builds one Host before the first test of this class and shares it, so the start script
/// runs once for all of these tests.
/// </summary>
public class JScriptHostTests : IClassFixture<Host>
{
    [Theory]
    [InlineData("acme008/SimpleHandlerJS.aspx")]
    [InlineData("acme028/SimpleHandlerVB.aspx")]
    public void HandlersAnswerHelloWorld(string path)
    {
        Assert.Equal("Hello World!", new WebClient().DownloadString("http://localhost/" + path));
    }

    [Fact]
    public void MathService025CallsTheServedService()
    {
        var math = new MathServiceJS.MathService();
        Assert.Equal(9f, math.Add(6, 3));
        Assert.Equal(3f, math.Subtract(6, 3));
        Assert.Equal(18f, math.Multiply(6, 3));
        Assert.Equal(0.25f, math.Divide(1, 4));
        // The asynchronous BeginDivide and EndDivide pair must give the same 0.25 as the
        // synchronous Divide.
        Assert.Equal(0.25f, math.EndDivide(math.BeginDivide(1, 4, null, null)));
    }

    [Fact]
    public void HelloObj019GreetsWorldUnlessNamed()
    {
        var hello = new HelloWorldJS.HelloObj();
        Assert.Equal("Hello World!", hello.SayHello());
        hello.FirstName = "Ann";
        Assert.Equal("Hello Ann!", hello.SayHello());
        hello.FirstName = "";
        // An empty FirstName is not treated as unset: the greeting becomes "Hello !" rather than
        // falling back to World.
        Assert.Equal("Hello !", hello.SayHello());
    }

    [Fact]
    public void ImportScopesKnowTheirNamespacesAndRestoreTheStack()
    {
        VsaEngine engine = VsaEngine.CreateEngine();
        ScriptObject top = engine.ScriptObjectStackTop();
        var parent = (GlobalScope)top;

        var system = new JScriptImportScope(parent);
        Assert.Null(system.ImportSystemNamespaces());
        Assert.Equal(new[] { "System", "System.Text" }, system.importedNamespaces);
        Assert.Same(top, engine.ScriptObjectStackTop());

        var imported = new ImportedNamespaceScope(parent);
        Assert.Null(imported.ImportNamespaces());
        Assert.Equal(new[] { "System.Diagnostics", "System.Xml.Serialization", "System", "System.Web.Services.Protocols", "System.Web.Services" },
            imported.importedNamespaces);
        Assert.Same(top, engine.ScriptObjectStackTop());
        // Each import scope records its own list, so the GlobalScope parent keeps none, and the
        // engine's stack top is the same object after each import.
        Assert.Empty(parent.importedNamespaces);
    }

    [Theory]
    [InlineData(typeof(Acme.SimpleHandlerJS))]
    [InlineData(typeof(HelloWorldJS.HelloObj))]
    [InlineData(typeof(MathServiceJS.MathService))]
    public void GetEngineCreatesOneEngineUnlessOneIsSet(Type type)
    {
        // Each type must have a public parameterless constructor for Activator and must implement
        // INeedEngine, or the cast throws.
        var owner = (INeedEngine)Activator.CreateInstance(type);
        VsaEngine created = owner.GetEngine();
        Assert.NotNull(created);
        Assert.Same(created, owner.GetEngine());
        VsaEngine given = VsaEngine.CreateEngine();
        owner.SetEngine(given);
        Assert.Same(given, owner.GetEngine());
    }
}
