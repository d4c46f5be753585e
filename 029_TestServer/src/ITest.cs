/*
 * Contract for any type that returns a string array on request.
 */
namespace TestServer
{
    public interface ITest
    {
        string[] GetArray();
    }
}
