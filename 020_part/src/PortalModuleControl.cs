/*
 * Gives derived user controls the per-request UserState kept in the HTTP context, throwing when
 * none is present.
 */
using Personalization;
using System;
using System.Web.UI;

public class PortalModuleControl : UserControl
{
    public PortalModuleControl()
    {
    }

    public UserState UserState
    {
        get
        {
            // Something earlier in the same request must store it under the "UserState" key, or
            // this getter throws.
            UserState state = (UserState)base.Context.Items["UserState"];
            if (state == null)
            {
                throw new Exception("No UserState Loaded!!!");
            }
            return state;
        }
    }
}
