using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;

internal unsafe class Module {
	/// <summary>
	/// Unmanaged means the body is native code, and PreserveSig returns the int unchanged.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurityAttribute()]
	public static extern int NumInstalledInstances();
	[MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurityAttribute()]
	public static unsafe extern int IsInstanceNameValid(System.SByte* p0);
}
