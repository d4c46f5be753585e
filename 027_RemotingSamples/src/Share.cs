/*
 * Defines a serializable counter object and a marshal-by-reference server whose method increments
 * a passed counter and hands it back.
 */
using System;


namespace RemotingSamples {
	
	[System.Serializable]
	public class ForwardMe {
		
		private int mValue;
		
		public ForwardMe() {
			mValue = 1;
		}
	
		public object CallMe() {
            mValue = checked(mValue + 1);
			return null;
		}
			
		public int getValue() {
			return mValue;
		}
	}
	
	
	
	public class HelloServer : MarshalByRefObject {
		
		public HelloServer() {
			
		}
	
		public void ReportActivation() {
			Console.WriteLine("HelloServer activated");
		}
		
		/// <summary>
		/// The loop runs for i from 0 to 5, six calls, so a fresh ForwardMe comes back with value
		/// 7.
		/// </summary>
		public ForwardMe HelloMethod(ForwardMe obj) {
            for (int i=0; i<=5; i++) {
			    obj.CallMe();
            }
			return obj;
		}
	}
	
}
