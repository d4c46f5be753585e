/*
 * Writes a console line reporting the new title whenever OnTitleChange is called.
 */
using System;
using ExplorerLib;

namespace TestClient
{
	public class Test
	{
		public Test()
		{}
		
		public static void OnTitleChange(string txt)
		{
			Console.WriteLine("Title changes to {0}",txt);
		}
	}
}
