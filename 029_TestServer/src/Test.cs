/*
 * Implements ITest by building a fresh three-element string array on each GetArray call.
 */
namespace TestServer
{
    public class Test : ITest
	{
		public Test()
		{

		}

        public string[] GetArray()
        {
	  string[] returnMe;
	  
	  returnMe = new string[3];
	  returnMe[0] = "one";
	  returnMe[1] = "two";
	  returnMe[2] = "three";
	    return returnMe;
        }
	}
}
