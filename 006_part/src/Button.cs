internal class Button
{
    // The event publishing object
    private System.EventHandler ClickEvent;

    public Button()
    {
    }

    // The event:
    public virtual event System.EventHandler Click
    {
        // add and remove:
        add
        {
            // Adding the same handler twice means it runs twice on each click.
            ClickEvent += value;
        }
        remove
        {
            ClickEvent -= value;
        }
    }

    // This function simulates a Button Click.
    // It normally would be called because of some
    // user action.
    public void SimulateClick()
    {
        // Copying the delegate to a local first would stop another thread's remove from nulling it
        // between check and call.
        if (ClickEvent != null)
            ClickEvent(this, null);
    }
}
