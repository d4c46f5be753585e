/// <summary>
/// Subscribes an App instance's handler to a Button's Click event, then simulates one click, so the
/// handler prints a single message.
/// </summary>
internal class App
{
    public App()
    {
    }

    public void OnClick(object sender, System.EventArgs args)
    {
        System.Console.WriteLine("App object received the Click notification from the Button object.");
    }

    public static void Main()
    {
        Button button = new Button();
        App app = new App();
        // Subscribing before SimulateClick matters, because with no handlers the click is silently
        // skipped.
        button.Click += new System.EventHandler(app.OnClick);
        button.SimulateClick();
    }
}
