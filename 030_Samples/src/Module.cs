/*
 * Reads the SQL Server instance names listed in the local machine registry and answers count and
 * name checks against them, re-reading the registry on every call.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using Microsoft.Win32;

internal unsafe class Module {
	/// <summary>
	/// The SQL Server instances installed on this machine, as the registry lists them.
	/// </summary>
	[SuppressUnmanagedCodeSecurityAttribute()]
	public static int NumInstalledInstances() => InstalledInstances().Length;
	[SuppressUnmanagedCodeSecurityAttribute()]
	public static unsafe int IsInstanceNameValid(System.SByte* instanceName) {
		// Reads the null-terminated byte string at the pointer.
		string name = new string(instanceName);
		// Matches ignoring case, so "mssqlserver" matches "MSSQLSERVER" and gives 1.
		return Array.Exists(InstalledInstances(), i => string.Equals(i, name, StringComparison.OrdinalIgnoreCase)) ? 1 : 0;
	}
	static string[] InstalledInstances() {
		using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server"))
			return (key == null ? null : key.GetValue("InstalledInstances") as string[]) ?? new string[0];
	}
}
