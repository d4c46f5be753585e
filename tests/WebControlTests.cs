/*
 * Renders the sample web controls to strings and checks their HTML, and reads the per-request
 * UserState through the portal page and control classes. The request tests build an HttpContext by
 * hand and make it current, so the code under test finds a request as it would under a web host.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.UI;
using Personalization;
using Xunit;

public class WebControlTests
{
    /// <summary>
    /// Rendering into a StringWriter lets the markup be compared as plain text.
    /// </summary>
    static string Render(Control control)
    {
        var writer = new StringWriter();
        control.RenderControl(new HtmlTextWriter(writer));
        return writer.ToString();
    }

    [Fact]
    public void LabelVB003RendersItsFontSizeAndEncodedText()
    {
        // The text is HTML-encoded, so markup in Text shows as literal characters.
        Assert.Equal("<font size=4>&lt;b&gt;Hi&lt;/b&gt;</font>",
            Render(new ViewStateControlSamples.LabelVB { Text = "<b>Hi</b>", FontSize = 4 }));
        // With FontSize never set, the size renders as 0.
        Assert.Equal("<font size=0>x</font>", Render(new ViewStateControlSamples.LabelVB { Text = "x" }));
    }

    [Theory]
    [InlineData("fr", "Submit", "value=\"Envoyer\"")]
    [InlineData("de", "Submit", "value=\"Submit\"")]
    [InlineData("fr", "NoSuchKey", "value=\"\"")]
    public void LocalizedButton012RendersTheCaptionOfItsKey(string culture, string key, string caption)
    {
        // The UI culture picks the caption for the key, so the thread's old culture is restored
        // for later tests. An unknown key renders an empty value.
        CultureInfo old = Thread.CurrentThread.CurrentUICulture;
        Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
        try { Assert.Contains(caption, Render(new LocalizedControlsCS.LocalizedButton { Text = key })); }
        finally { Thread.CurrentThread.CurrentUICulture = old; }
    }

    /// <summary>A request's context; outside a web host System.Web is told where the application lives.</summary>
    static HttpContext Request()
    {
        AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
        AppDomain.CurrentDomain.SetData(".appVPath", "/");
        return HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
    }

    [Fact]
    public void PortalModulePage018AndControl020ReturnTheRequestsUserState()
    {
        var state = new UserState();
        // The page and control both read the state from the current request's Items under the
        // "UserState" key.
        Request().Items["UserState"] = state;
        Assert.Same(state, new PortalModulePage().UserState);
        Assert.Same(state, new PortalModuleControl().UserState);
    }

    [Fact]
    public void PortalModulePage018AndControl020ThrowWithoutUserState()
    {
        Request();
        // With no UserState in the request, both getters throw a plain Exception with this
        // message.
        Assert.Equal("No UserState Loaded!!!", Assert.Throws<Exception>(() => new PortalModulePage().UserState).Message);
        Assert.Equal("No UserState Loaded!!!", Assert.Throws<Exception>(() => new PortalModuleControl().UserState).Message);
    }
}
