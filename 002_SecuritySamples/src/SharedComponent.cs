namespace SecuritySamples
{
    /// <summary>
    /// Holds no state, so callers use GetInfo without creating an instance.
    /// </summary>
    public class SharedComponent
    {
        public static string GetInfo()
        {
            // Return information that only trusted callers 
            // should get.
            return "Information only trusted callers should get.";
        }
    }
}
