/*
 * Reads and changes the IP and domain grant and deny settings of an IIS web directory or virtual
 * directory, reached through an ADSI DirectoryEntry. The constructor fetches the entry's
 * IPSecurity COM object and binds it to a type resolved from a fixed CLSID. Each property then
 * reads or writes that in-memory object through late-bound InvokeMember calls. Changes reach IIS
 * only when SetInfo writes the object back and commits it.
 */
using System;
using System.Collections;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Samples
{
	public class IIsIPSecurity
	{
		#region Local Variables
		
		private DirectoryEntry entry;
		private object ipSecurity;
		private Type iisIPSecurity;

		#endregion
		#region Public Methods

		public IIsIPSecurity (DirectoryEntry Entry)
		{
			// A substring match on the lowercased schema class name, so any class containing
			// "iisweb" passes, not only the two named in the message.
			if (Entry.SchemaClassName.ToLower ().IndexOf ("iisweb") < 0)
				throw new ArgumentException ("DirectoryEntry must be of SchemaType " +
					"IIsWebVirtualDir or IIsWebDirectory");
			entry = Entry;
			// GetEx returns the property as a COM object; taking its IUnknown and rewrapping it
			// with the CLSID's type lets InvokeMember call its members by name.
			IntPtr ptr = Marshal.GetIUnknownForObject (entry.Invoke ("GetEx", 
				new object [1] {"IPSecurity"}));
			Guid CLSID_IIsIPSecurity = new Guid("{F3287520-BBA3-11D0-9BDC-00A0C922E703}");
			iisIPSecurity = Type.GetTypeFromCLSID (CLSID_IIsIPSecurity);
			ipSecurity = Marshal.GetTypedObjectForIUnknown (ptr, iisIPSecurity);
		}

		public void SetInfo ()
		{
			// Put must come before SetInfo, because Put stores the changed object in the entry's
			// property cache and SetInfo commits that cache.
			entry.Invoke ("Put", new object[2] { "IPSecurity", ipSecurity });
			entry.Invoke ("SetInfo", new object [0]);
		}

		#endregion

		#region Public Properties

		public bool GrantByDefault
		{
			get
			{
				return bool.Parse (iisIPSecurity.InvokeMember ("GrantByDefault", BindingFlags.GetProperty, 
					null, ipSecurity, new object [0]).ToString ());
			}
			set
			{
				object [] args = new object [1] {value};
				iisIPSecurity.InvokeMember ("GrantByDefault", BindingFlags.SetProperty, 
					null, ipSecurity, args);
			}
		}

		public ArrayList IPGrant
		{
			get
			{
				object val = iisIPSecurity.InvokeMember ("IPGrant", BindingFlags.GetProperty,
					null, ipSecurity, new object [0]);
				// Each getter returns a new ArrayList copy, so editing it changes nothing until it
				// is assigned back through the setter.
				return new ArrayList ((ICollection) (val));
			}
			set
			{
				// The list is copied into an object[] because an array is what the setter passes
				// to the COM property; a null value throws here on Count.
				object [] values = new object [value.Count];
				value.CopyTo (values);
				iisIPSecurity.InvokeMember ("IPGrant", BindingFlags.SetProperty,
					null, ipSecurity, new object [1] {values});
			}
		}

		public ArrayList IPDeny
		{
			get
			{
				object val = iisIPSecurity.InvokeMember ("IPDeny", BindingFlags.GetProperty,
					null, ipSecurity, new object [0]);
				return new ArrayList ((ICollection) (val));
			}
			set
			{
				object [] values = new object [value.Count];
				value.CopyTo (values);
				iisIPSecurity.InvokeMember ("IPDeny", BindingFlags.SetProperty,
					null, ipSecurity, new object [1] {values});
			}
		}
		public ArrayList DomainGrant
		{
			get
			{
				object val = iisIPSecurity.InvokeMember ("DomainGrant", BindingFlags.GetProperty,
					null, ipSecurity, new object [0]);
				return new ArrayList ((ICollection) (val));
			}
			set
			{
				object [] values = new object [value.Count];
				value.CopyTo (values);
				iisIPSecurity.InvokeMember ("DomainGrant", BindingFlags.SetProperty,
					null, ipSecurity, new object [1] {values});
			}
		}

		public ArrayList DomainDeny
		{
			get
			{
				object val = iisIPSecurity.InvokeMember ("DomainDeny", BindingFlags.GetProperty,
					null, ipSecurity, new object [0]);
				return new ArrayList ((ICollection) (val));
			}
			set
			{
				object [] values = new object [value.Count];
				value.CopyTo (values);
				iisIPSecurity.InvokeMember ("DomainDeny", BindingFlags.SetProperty,
					null, ipSecurity, new object [1] {values});
			}
		}

		#endregion
	}
}
