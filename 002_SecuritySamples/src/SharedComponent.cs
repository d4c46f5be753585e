using System.Security.Permissions;

namespace SecuritySamples
{
    /// <summary>
    /// Holds no state, so callers use GetInfo without creating an instance.
    /// </summary>
    public class SharedComponent
    {
        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        public static string GetInfo()
        {
            // Return information that only trusted callers 
            // should get.
            return "Information only trusted callers should get.";
        }
    }
}
