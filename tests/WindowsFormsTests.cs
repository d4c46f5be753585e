/*
 * Drives the Windows Forms samples inside the test process and reaches their private controls by
 * reflection through Field, which other test classes use as well. The tests set control values and
 * check what the form's handlers change, invoke a protected click, and close a message box from a
 * timer so the sample's Main can return.
 */
extern alias App021;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

/// <summary>Windows Forms under Xvfb (the tests run under xvfb-run).</summary>
public class WindowsFormsTests
{
    /// <summary>
    /// Finds a private instance field by its exact name. A wrong name makes GetField return null,
    /// and the GetValue call then throws.
    /// </summary>
    internal static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

    [Fact]
    public void HostApp031EndsInTheLicensedControlsLicenseException()
    {
        Assert.Throws<LicenseException>(() => new Microsoft.Samples.WinForms.Cs.HostApp.HostApp());
    }

    [Fact]
    public void Form1034ShowsTheUrlsIisPathAndSwitchesTheIpList()
    {
        using (var form = new WebIPSetting.Form1())
        {
            Field<TextBox>(form, "urlBox").Text = "http://localhost/QuickStart/";
            // Setting the URL text alone updates the status bar with the matching lower-case IIS
            // path.
            Assert.Equal("IIS://localhost/w3svc/1/root/quickstart", Field<StatusBar>(form, "statusBar").Text);

            var ipBox = Field<TextBox>(form, "ipBox");
            ipBox.Text = "127.0.0.1,255.255.255.255";
            // Choosing either radio button relabels the address list and clears the addresses
            // typed before it.
            Field<RadioButton>(form, "grantAll").Checked = true;
            Assert.Equal("Denied IP Addresses", Field<Label>(form, "ipLabel").Text);
            Assert.Equal("", ipBox.Text);
            ipBox.Text = "127.0.0.1,255.255.255.255";
            Field<RadioButton>(form, "denyAll").Checked = true;
            Assert.Equal("Granted IP Addresses", Field<Label>(form, "ipLabel").Text);
            Assert.Equal("", ipBox.Text);
        }
    }

    [Fact]
    public void Form1034Button1ClosesTheForm()
    {
        var form = new WebIPSetting.Form1();
        // OnClick is protected, so reflection calls it to raise the button's Click handler without
        // a mouse event.
        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(Field<Button>(form, "button1"), new object[] { EventArgs.Empty });
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void App021ShowsItsMessageBox()
    {
        string caption = null, text = null;
        // Main blocks while its message box is open, so a timer on the same UI thread finds the
        // box, records its caption and text, and closes it. Without the timer the test would never
        // return.
        var timer = new Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            foreach (Form box in Application.OpenForms)
            {
                caption = box.Text;
                // msgbox_text is the box's private field holding its message.
                text = Field<string>(box, "msgbox_text");
                timer.Stop();
                box.Close();
                return;
            }
        };
        timer.Start();
        RunningProgram.Capture(App021::App.Main);
        Assert.Equal("Custom Attributes", caption);
        Assert.Equal("Hi There!", text);
    }
}
