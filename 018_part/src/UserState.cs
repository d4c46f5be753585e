namespace Personalization
{
    /// <summary>
    /// The state a request carries in HttpContext.Items["UserState"]; nothing reads a member of it yet.
    /// </summary>
    public class UserState
    {
    }
}
