namespace HowTo.Samples.Assemblies.StrongName
{
    /// <summary>
    /// This is a sample library class for testing the Strong Name Signed project.
    /// </summary>
    public class Tester
    {
    }
}
