/*
 * Base page giving derived pages the UserState stored earlier in the current request's
 * Context.Items.
 */
using System;
using System.Web;
using Personalization;

public class PortalModulePage : System.Web.UI.Page
{
    public PortalModulePage() : base()
    {
    }

    public UserState UserState
    {
        get
        {
            UserState state = (UserState)Context.Items["UserState"];

            // Throws instead of returning null when no UserState was stored.
            if (state == null)
                throw new Exception("No UserState Loaded!!!");

            return state;
        }
    }
}
