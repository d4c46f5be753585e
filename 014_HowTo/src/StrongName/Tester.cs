/*
 * Declares an empty public class in the StrongName namespace, with no members.
 */
namespace StrongName
{
    public class Tester
    {
    }
}
