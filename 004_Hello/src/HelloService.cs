/*
 * Remotable service that builds, prints and returns a greeting for a name.
 */
using System;
namespace Hello{
	public class HelloService : MarshalByRefObject{
	
		public string ReturnGreeting(string name){
			string retStr="Hi there "+name+", you are using .NET Remoting";
			// When called through a remote proxy, this prints in the hosting process.
			Console.WriteLine(retStr);
			return retStr;
		}
	}

}
