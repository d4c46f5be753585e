/// <summary>
/// Samples.DBServer forwards each call to Module, while the global DBServer has no members.
/// </summary>
public class DBServer {
	public DBServer() {
	}
}

namespace Samples {
	// Wrapper class
	public unsafe class DBServer {
		// methods and wrapper
		public int NumInstances() {
			return Module.NumInstalledInstances();
		}

		public int IsValidName(sbyte* InstanceName) {
			return Module.IsInstanceNameValid(InstanceName);
		}
	}
}
